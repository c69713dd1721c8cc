using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace CYLEBEX.Core.UI.Controls
{
	/// <summary>
	/// Panel that draws a sunken border along the chosen edges.
	/// </summary>
	public class CustomBorderControl : System.Windows.Forms.Panel
	{

		/// <summary>
		/// Edge flags taken from AnchorStyles. None draws no border.
		/// </summary>
		private AnchorStyles borderPlacements;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CustomBorderControl()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
		}

		public AnchorStyles BorderPlacements
		{
			get{return borderPlacements;}
			set{borderPlacements = value; Invalidate();}
		}

		/// <summary>
		/// The border is drawn during the background pass, after the base fills it, so anything
		/// painted later lies on top.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground (e);
			// Both pens derive from BackColor, so the border follows the panel colour. Top and
			// left put the dark line outermost and right and bottom the light one, which gives the
			// sunken look.
			using (Pen lightPen = new Pen(ControlPaint.LightLight(this.BackColor)))
			using (Pen darkPen = new Pen(ControlPaint.Light(ControlPaint.Dark(this.BackColor))))
			{
				if ((borderPlacements & AnchorStyles.Top) == AnchorStyles.Top)
				{
					e.Graphics.DrawLine(darkPen, 0,0, this.Width, 0);
					e.Graphics.DrawLine(lightPen, 0,1, this.Width,1);
				}

				if ((borderPlacements & AnchorStyles.Right) == AnchorStyles.Right)
				{
					e.Graphics.DrawLine(darkPen, this.Width-2, 0, this.Width-2, this.Height);
					e.Graphics.DrawLine(lightPen, this.Width-1, 0, this.Width-1, this.Height);
				}

				if ((borderPlacements & AnchorStyles.Left) == AnchorStyles.Left)
				{
					e.Graphics.DrawLine(darkPen, 0, 0, 0, this.Height);
                    e.Graphics.DrawLine(lightPen, 1, 1, 1, this.Height - 1);
				}

				if ((borderPlacements & AnchorStyles.Bottom) == AnchorStyles.Bottom)
				{
					e.Graphics.DrawLine(lightPen, 0, this.Height-1, this.Width-1, this.Height -1);
					e.Graphics.DrawLine(darkPen, 0, this.Height-2, this.Width-2, this.Height-2);
				}
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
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
