using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace CYLEBEX.Core.UI.Controls
{
	/// <summary>
	/// List view that suppresses background erasing to reduce flicker.
	/// </summary>
	public class FlickerFreeListView : ListView
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;


		public FlickerFreeListView():base()
		{
			InitializeComponent();
			// EnableNotifyMessage is what makes OnNotifyMessage get called at all.
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.CacheText | ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.EnableNotifyMessage, true);
		}

		protected override void OnNotifyMessage(Message m)
		{
			//Filter out the WM_ERASEBKGND message
			if(m.Msg != 0x14)
			{
				base.OnNotifyMessage(m);
			}
		}

		//Member variables specific for addItem method.
		private int maxItems;
		public bool LimitBuffer
		{
			get{return useLimit;}
			set{useLimit = value;}
		}

		public int MaxItems
		{
			get{return maxItems;}
			set{maxItems = value;}
		}

		private bool useLimit;

		//Add a new list view item, and remove any past our limit if required.
		public ListViewItem AddItem(ListViewItem lvi)
		{
			// Batches the removals and the add into a single redraw.
			BeginUpdate();
			// Trimming happens before the add and removes the oldest items first. The list
			// therefore settles at MaxItems + 1. Example: MaxItems 100 with 105 items drops 5,
			// then the add brings it to 101.
			if (useLimit && Items.Count > maxItems) 
			{
				int itemsToClear = Items.Count - maxItems;
				for (int i = 0; i < itemsToClear;i++)
				{
					Items.RemoveAt(0);
				}
			}
			Items.Add(lvi);
			EndUpdate();
			return lvi;
		}

		//Add a new item, and ensure the control it is shown.
		public ListViewItem AddItemAndFocus(ListViewItem lvi)
		{
			lvi = AddItem(lvi);
			// Uses the index the item received when it was added to Items.
			EnsureVisible(lvi.Index);
			return lvi;
		}

		/// <summary>
		/// Left empty so the background is never erased, which would flicker.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pea)
		{
		}

		protected override void OnPaint(PaintEventArgs pea)
		{
			base.OnPaint (pea);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
