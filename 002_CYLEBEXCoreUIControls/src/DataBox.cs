/*
 * Holds a 64-bit value as eight two-digit hex text boxes, with byte0 the most significant byte and
 * byte7 the least. CalculateValue parses all eight boxes into the cached value field, and
 * UpdateDisplay writes that field back out and sets which boxes are enabled (from DLC) and visible
 * (from HardDlc). The Value getter, the indexer setter and the DLC and HardDlc setters read the
 * boxes into the field, while the Value setter goes the other way and overwrites the boxes. Key
 * presses are filtered to hex digits and control keys, and validating a box fills an empty one
 * with 00 and raises ValueChanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace CYLEBEX.Core.UI.Controls
{
	/// <summary>
	/// The cached value starts at zero and both dlc and hardDlc start at 8, which matches the eight
	/// designer boxes that each start as 00 and are enabled and visible.
	/// </summary>
	public class DataBox : UserControl
	{
		/// <summary>
        /// The value
		/// </summary>
        private ulong value = 0x0000000000000000;
        /// <summary>
        /// The value changed event.
        /// </summary>
        public event EventHandler ValueChanged;
        /// <summary>
        /// The components
        /// </summary>
        private IContainer components;
        /// <summary>
        /// The byte0
        /// </summary>
        private TextBox byte0;
        /// <summary>
        /// The byte1
        /// </summary>
        private TextBox byte1;
        /// <summary>
        /// The byte2
        /// </summary>
        private TextBox byte2;
        /// <summary>
        /// The byte3
        /// </summary>
        private TextBox byte3;
        /// <summary>
        /// The byte4
        /// </summary>
        private TextBox byte4;
        /// <summary>
        /// The byte5
        /// </summary>
        private TextBox byte5;
        /// <summary>
        /// The byte6
        /// </summary>
        private TextBox byte6;
        /// <summary>
        /// The byte7
        /// </summary>
        private TextBox byte7;
        /// <summary>
        /// The DLC
        /// </summary>
        private uint dlc = 8;
        /// <summary>
        /// Every box starts with the text 00, so the properties and the indexer can be read right
        /// after construction without a parse failure.
        /// </summary>
        public DataBox()
        {
            InitializeComponent();
            this.byte0.Focus();
        }

        /// <summary>
        /// Gets or sets the DLC.
        /// </summary>
        /// <value>
        /// The DLC.
        /// </value>
        [System.ComponentModel.DefaultValue(8)]
        public uint DLC
        {
            get { return dlc; }

            set 
            {
                // The check uses the current hardDlc, so to raise both limits, set HardDlc first.
                // For example, with hardDlc at 8, setting DLC to 9 throws, while 0 to 8 are
                // accepted.
                if (value > hardDlc)
                {
                    throw new Exception("DLC cannot be greater than the Hard DLC");
                }

                dlc = value;
                // UpdateDisplay rewrites all eight boxes from the cached field, so the boxes are
                // read into it first to keep typed edits.
                this.value = CalculateValue();
                UpdateDisplay();
            }
        }

        /// <summary>
        /// The hard DLC
        /// </summary>
        private uint hardDlc = 8;
        /// <summary>
        /// Gets or sets the hard DLC.
        /// </summary>
        /// <value>
        /// The hard DLC.
        /// </value>
        public uint HardDlc
        {
            get { return hardDlc; }
            set 
            { 
                // HardDlc is not checked against dlc, so a smaller HardDlc leaves a larger DLC in
                // place.
                hardDlc = value;
                // This follows the same read-then-redraw order as the DLC setter, for the same
                // reason.
                this.value = CalculateValue();
                UpdateDisplay();
            }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public ulong Value
        {
            get 
            {
                // Reading refreshes the cache from the boxes, so this throws FormatException if
                // any box is empty, for example while the user has cleared a box that has not yet
                // been validated.
                value = CalculateValue();
                return value;
            }

            set 
            {
                // The field is written without reading the boxes first, so UpdateDisplay discards
                // any typed edits. Setting Value does not raise ValueChanged.
                this.value = value;
                UpdateDisplay();
            }
        }

        /// <summary>
        /// Calculates the value.
        /// </summary>
        /// <returns></returns>
        private ulong CalculateValue()
        {
            ulong value = 0;
            // The designer sets MaxLength to 2, so each parse is at most 0xFF and the shifts
            // cannot overlap. For example, byte0 "12" gives 0x1200000000000000.
            value |= (ulong.Parse(this.byte0.Text, System.Globalization.NumberStyles.HexNumber) << 56);
            value |= (ulong.Parse(this.byte1.Text, System.Globalization.NumberStyles.HexNumber) << 48);
            value |= (ulong.Parse(this.byte2.Text, System.Globalization.NumberStyles.HexNumber) << 40);
            value |= (ulong.Parse(this.byte3.Text, System.Globalization.NumberStyles.HexNumber) << 32);
            value |= (ulong.Parse(this.byte4.Text, System.Globalization.NumberStyles.HexNumber) << 24);
            value |= (ulong.Parse(this.byte5.Text, System.Globalization.NumberStyles.HexNumber) << 16);
            value |= (ulong.Parse(this.byte6.Text, System.Globalization.NumberStyles.HexNumber) << 8);
            // All eight boxes are read regardless of DLC or HardDlc, so disabled or hidden boxes
            // still contribute their bytes.
            value |= ulong.Parse(this.byte7.Text, System.Globalization.NumberStyles.HexNumber);
            return value;
        }

        /// <summary>
        /// Gets or sets the <see cref="System.Byte"/> at the specified index.
        /// </summary>
        /// <value>
        /// The <see cref="System.Byte"/>.
        /// </value>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public byte this[int index]
        {
            get 
            {
                // This reads the box text directly, not the cached field. Index 0 is the most
                // significant byte, matching CalculateValue, and an empty box throws
                // FormatException.
                switch (index)
                {
                    case 0:
                        return byte.Parse(this.byte0.Text, System.Globalization.NumberStyles.HexNumber);
                    case 1:
                        return byte.Parse(this.byte1.Text, System.Globalization.NumberStyles.HexNumber);
                    case 2:
                        return byte.Parse(this.byte2.Text, System.Globalization.NumberStyles.HexNumber);
                    case 3:
                        return byte.Parse(this.byte3.Text, System.Globalization.NumberStyles.HexNumber);
                    case 4:
                        return byte.Parse(this.byte4.Text, System.Globalization.NumberStyles.HexNumber);
                    case 5:
                        return byte.Parse(this.byte5.Text, System.Globalization.NumberStyles.HexNumber);
                    case 6:
                        return byte.Parse(this.byte6.Text, System.Globalization.NumberStyles.HexNumber);
                    case 7:
                        return byte.Parse(this.byte7.Text, System.Globalization.NumberStyles.HexNumber);
                    default:
                        // Any index outside 0 to 7, negatives included, throws here, and the same
                        // applies in the setter.
                        throw new IndexOutOfRangeException("Please specify an index between 0 and 7");
                }
            }

            set 
            {
                switch (index)
                {
                    case 0:
                        // X2 always writes two uppercase digits, for example 10 becomes "0A".
                        this.byte0.Text = value.ToString("X2");
                        break;
                    case 1:
                        this.byte1.Text = value.ToString("X2");
                        break;
                    case 2:
                        this.byte2.Text = value.ToString("X2");
                        break;
                    case 3:
                        this.byte3.Text = value.ToString("X2");
                        break;
                    case 4:
                        this.byte4.Text = value.ToString("X2");
                        break;
                    case 5:
                        this.byte5.Text = value.ToString("X2");
                        break;
                    case 6:
                        this.byte6.Text = value.ToString("X2");
                        break;
                    case 7:
                        this.byte7.Text = value.ToString("X2");
                        break;
                    default:
                        throw new IndexOutOfRangeException("Please specify an index between 0 and 7");
                }

                // The cache is refreshed after the box is written, so a later UpdateDisplay keeps
                // this byte. No other box is rewritten, and Enabled and Visible are left as they
                // were.
                this.value = CalculateValue();
            }
        }

        /// <summary>
        /// Updates the display.
        /// </summary>
        private void UpdateDisplay()
        {
            // The boxes are rewritten from the cached field, which follows typed edits only after
            // Value is read or an indexer, DLC or HardDlc setter runs. For example,
            // 0x1122334455667788 shows 11 in byte0 and 88 in byte7.
            this.byte0.Text = ((value & 0xFF00000000000000) >> 56).ToString("X2");
            this.byte1.Text = ((value & 0xFF000000000000) >> 48).ToString("X2");
            this.byte2.Text = ((value & 0xFF0000000000) >> 40).ToString("X2");
            this.byte3.Text = ((value & 0xFF00000000) >> 32).ToString("X2");
            this.byte4.Text = ((value & 0xFF000000) >> 24).ToString("X2");
            this.byte5.Text = ((value & 0xFF0000) >> 16).ToString("X2");
            this.byte6.Text = ((value & 0xFF00) >> 8).ToString("X2");
            this.byte7.Text = (value & 0xFF).ToString("X2");

            // With dlc 3, byte0 to byte2 stay editable, while byte3 to byte7 are greyed out but
            // keep their text and still count in CalculateValue.
            this.byte0.Enabled = dlc >= 1;
            this.byte1.Enabled = dlc >= 2;
            this.byte2.Enabled = dlc >= 3;
            this.byte3.Enabled = dlc >= 4;
            this.byte4.Enabled = dlc >= 5;
            this.byte5.Enabled = dlc >= 6;
            this.byte6.Enabled = dlc >= 7;
            this.byte7.Enabled = dlc >= 8;

            // Visibility depends only on hardDlc. For example, hardDlc 5 hides byte5 to byte7.
            this.byte0.Visible = hardDlc >= 1;
            this.byte1.Visible = hardDlc >= 2;
            this.byte2.Visible = hardDlc >= 3;
            this.byte3.Visible = hardDlc >= 4;
            this.byte4.Visible = hardDlc >= 5;
            this.byte5.Visible = hardDlc >= 6;
            this.byte6.Visible = hardDlc >= 7;
            this.byte7.Visible = hardDlc >= 8;
        }

		#region Control Events
        /// <summary>
        /// Handles the KeyDown event of the byteField control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.KeyEventArgs"/> instance containing the event data.</param>
        private void byteField_KeyDown(object sender, KeyEventArgs e)
		{
			// The filter works on key codes. Digit keys and the A to F letter keys share their
			// codes with the characters '0' to '9' and 'A' to 'F', and codes below 0x20, such as
			// Back, Tab and Enter, count as control characters. With Shift held, a digit key types
			// a symbol, so it is let through only without Shift.
			if(char.IsNumber((char)e.KeyValue) && !e.Shift)
			{
				e.SuppressKeyPress = false;
                return;
			}
			if(char.ToUpper((char)e.KeyValue) >= 'A' && char.ToUpper((char)e.KeyValue) <= 'F')
			{
				// Letter keys A to F pass with or without Shift, and the upper character casing
				// makes "a" show as "A". HexNumber parsing accepts either case anyway.
				e.SuppressKeyPress = false;
                return;
			}
			if(char.IsControl((char)e.KeyValue))
			{
				e.SuppressKeyPress = false;
                return;
			}
		    // Any other key has its KeyPress suppressed, so no character is inserted into the box.
		    e.SuppressKeyPress = true;
		}

        /// <summary>
        /// Handles the Validating event of the byteField control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
        private void byteField_Validating(object sender, CancelEventArgs e)
		{
			TextBox box = (TextBox)sender;
			// Only an empty box is repaired. A single digit such as "5" stays as typed and parses
			// to 5.
			if(box.Text == "")
			{
				box.Text = "00";
			}
			if(ValueChanged != null) 
			{
				// The sender is the DataBox rather than the box, the args are null, and the event
				// fires on every validation even when nothing changed. Cancel is never set, so
				// focus always leaves.
				ValueChanged(this, null);
			}
		}
		#endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The eight boxes are children in Controls, and base.Dispose disposes them.
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.byte0 = new System.Windows.Forms.TextBox();
            this.byte1 = new System.Windows.Forms.TextBox();
            this.byte2 = new System.Windows.Forms.TextBox();
            this.byte3 = new System.Windows.Forms.TextBox();
            this.byte4 = new System.Windows.Forms.TextBox();
            this.byte5 = new System.Windows.Forms.TextBox();
            this.byte6 = new System.Windows.Forms.TextBox();
            this.byte7 = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // byte0
            // 
            this.byte0.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.byte0.Location = new System.Drawing.Point(0, 0);
            this.byte0.MaxLength = 2;
            this.byte0.Name = "byte0";
            this.byte0.Size = new System.Drawing.Size(32, 20);
            this.byte0.TabIndex = 0;
            this.byte0.Text = "00";
            this.byte0.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.byte0.Validating += new System.ComponentModel.CancelEventHandler(this.byteField_Validating);
            this.byte0.KeyDown += new System.Windows.Forms.KeyEventHandler(this.byteField_KeyDown);
            // 
            // byte1
            // 
            this.byte1.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.byte1.Location = new System.Drawing.Point(38, 0);
            this.byte1.MaxLength = 2;
            this.byte1.Name = "byte1";
            this.byte1.Size = new System.Drawing.Size(32, 20);
            this.byte1.TabIndex = 0;
            this.byte1.Text = "00";
            this.byte1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.byte1.Validating += new System.ComponentModel.CancelEventHandler(this.byteField_Validating);
            this.byte1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.byteField_KeyDown);
            // 
            // byte2
            // 
            this.byte2.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.byte2.Location = new System.Drawing.Point(76, 0);
            this.byte2.MaxLength = 2;
            this.byte2.Name = "byte2";
            this.byte2.Size = new System.Drawing.Size(32, 20);
            this.byte2.TabIndex = 0;
            this.byte2.Text = "00";
            this.byte2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.byte2.Validating += new System.ComponentModel.CancelEventHandler(this.byteField_Validating);
            this.byte2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.byteField_KeyDown);
            // 
            // byte3
            // 
            this.byte3.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.byte3.Location = new System.Drawing.Point(114, 0);
            this.byte3.MaxLength = 2;
            this.byte3.Name = "byte3";
            this.byte3.Size = new System.Drawing.Size(32, 20);
            this.byte3.TabIndex = 0;
            this.byte3.Text = "00";
            this.byte3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.byte3.Validating += new System.ComponentModel.CancelEventHandler(this.byteField_Validating);
            this.byte3.KeyDown += new System.Windows.Forms.KeyEventHandler(this.byteField_KeyDown);
            // 
            // byte4
            // 
            this.byte4.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.byte4.Location = new System.Drawing.Point(152, 0);
            this.byte4.MaxLength = 2;
            this.byte4.Name = "byte4";
            this.byte4.Size = new System.Drawing.Size(32, 20);
            this.byte4.TabIndex = 0;
            this.byte4.Text = "00";
            this.byte4.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.byte4.Validating += new System.ComponentModel.CancelEventHandler(this.byteField_Validating);
            this.byte4.KeyDown += new System.Windows.Forms.KeyEventHandler(this.byteField_KeyDown);
            // 
            // byte5
            // 
            this.byte5.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.byte5.Location = new System.Drawing.Point(190, 0);
            this.byte5.MaxLength = 2;
            this.byte5.Name = "byte5";
            this.byte5.Size = new System.Drawing.Size(32, 20);
            this.byte5.TabIndex = 0;
            this.byte5.Text = "00";
            this.byte5.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.byte5.Validating += new System.ComponentModel.CancelEventHandler(this.byteField_Validating);
            this.byte5.KeyDown += new System.Windows.Forms.KeyEventHandler(this.byteField_KeyDown);
            // 
            // byte6
            // 
            this.byte6.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.byte6.Location = new System.Drawing.Point(228, 0);
            this.byte6.MaxLength = 2;
            this.byte6.Name = "byte6";
            this.byte6.Size = new System.Drawing.Size(32, 20);
            this.byte6.TabIndex = 0;
            this.byte6.Text = "00";
            this.byte6.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.byte6.Validating += new System.ComponentModel.CancelEventHandler(this.byteField_Validating);
            this.byte6.KeyDown += new System.Windows.Forms.KeyEventHandler(this.byteField_KeyDown);
            // 
            // byte7
            // 
            this.byte7.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.byte7.Location = new System.Drawing.Point(266, 0);
            this.byte7.MaxLength = 2;
            this.byte7.Name = "byte7";
            this.byte7.Size = new System.Drawing.Size(32, 20);
            this.byte7.TabIndex = 0;
            this.byte7.Text = "00";
            this.byte7.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.byte7.Validating += new System.ComponentModel.CancelEventHandler(this.byteField_Validating);
            this.byte7.KeyDown += new System.Windows.Forms.KeyEventHandler(this.byteField_KeyDown);
            // 
            // DataBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.byte7);
            this.Controls.Add(this.byte6);
            this.Controls.Add(this.byte5);
            this.Controls.Add(this.byte4);
            this.Controls.Add(this.byte3);
            this.Controls.Add(this.byte2);
            this.Controls.Add(this.byte1);
            this.Controls.Add(this.byte0);
            this.Name = "DataBox";
            this.Size = new System.Drawing.Size(306, 25);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
	}
}
