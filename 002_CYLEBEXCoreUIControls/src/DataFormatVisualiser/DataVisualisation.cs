/*
 * Draws one data frame as a grid of FrameLength byte columns, each split into 8 bit cells, and
 * overlays the bit cells of every added Signal in colour. It can also draw a centred watermark and
 * export the picture as a JPEG. AddSignal keeps each signal together with a mask brush and a value
 * brush, looked up by that signal, and ClearSignals disposes them. OnResize works out byteWidth
 * and bitWidth from Width and _frameLength, and both OnPaint and RenderBits place everything with
 * these values. Painting clears to white, fills the signal cells, draws dividers and labels over
 * them, and draws the watermark last.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace CYLEBEX.Core.UI.Controls.DataFormatVisualiser
{
    /// <summary>
    /// Changes only the bit-number labels under each byte, not where signal cells are placed.
    /// </summary>
    public enum BitFormat { Intel, MotorolaB, MotorolaF };
    public class DataVisualisation : UserControl
    {
        /// <summary>
        /// Number of bytes in the frame; it sets how many byte columns are drawn.
        /// </summary>
        private uint _frameLength = 8;
        //Signals represented by this viewer
        private readonly List<Signal> _signals = new List<Signal>();
        //Constants controlling the rendering
        private const float INNERPADDING_TOP = 35f;
        private const float INNERPADDING_BOTTOM = 20f;
        private const float INNERPADDING_SIDE = 5f;
        private const float FONTSIZE_REDUCTION = 1.0f;
        private Signal _selectedSignal;
        private int _watermarkAlpha = 100;
        private Color _watermarkColour = Color.Gray;
        /// <summary>
        /// Both maps are keyed by the signal itself, so a signal can be added only once; a second
        /// Add of the same key makes Dictionary.Add throw.
        /// </summary>
        private Dictionary<Signal, Brush> _valueBrushes = new Dictionary<Signal, Brush>();
        private Dictionary<Signal, Brush> _maskBrushes = new Dictionary<Signal, Brush>();
        private Pen thickPen;
        private Pen thinPen;
        private Font smallerFont;
        private Font watermarkBaseFont;
        /// <summary>
        /// One shared pen whose caps RenderBits resets before each arrow segment.
        /// </summary>
        private Pen _arrowPen = new Pen(Color.Black, 1.0f);

        private float byteWidth;
        private float bitWidth;
        private BitFormat bitFormatting;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public DataVisualisation()
        {
            InitializeComponent();
            // ResizeRedraw makes every size change repaint, which also picks up the widths
            // OnResize has just worked out.
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
            this.DoubleBuffered = true;
            // The fonts are built from Font as it is at construction, so a later Font change does
            // not reach smallerFont or watermarkBaseFont.
            InitialisePens();
        }

        public uint FrameLength
        {
            get { return _frameLength; }
            set
            {
                _frameLength = value;
                // Works out the byte and bit widths again for the new length before the repaint is
                // queued.
                OnResize(null);
                UpdateValue();
            }
        }

        public void AddSignal(Signal s)
        {
            _signals.Add(s);
            _maskBrushes.Add(s, new SolidBrush(s.MaskColour));
            _valueBrushes.Add(s, new SolidBrush(s.ValueColour));
            UpdateValue();
        }

        /// <summary>
        /// Disposes the brushes before clearing the maps; SelectedSignal is left as it was.
        /// </summary>
        public void ClearSignals()
        {
            foreach (Brush brush in _maskBrushes.Values) brush.Dispose();
            foreach (Brush brush in _valueBrushes.Values) brush.Dispose();
            _signals.Clear();
            _maskBrushes.Clear();
            _valueBrushes.Clear();
            UpdateValue();
        }

        /// <summary>
        /// Only queues a repaint, so drawing happens on the next paint message.
        /// </summary>
        private void UpdateValue()
        {
            Invalidate();
        }

        public Signal SelectedSignal
        {
            get { return _selectedSignal; }
            set
            {
                _selectedSignal = value;
                UpdateValue();
            }
        }

        protected override void OnPaddingChanged(EventArgs e)
        {
            Invalidate();
            base.OnPaddingChanged(e);
        }

        private void InitialisePens()
        {
            //Create Pens
            thickPen = new Pen(Brushes.Gray, 2.0f);
            thinPen = new Pen(Color.Gray, 1.0f);
            thinPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            thinPen.DashPattern = new float[] { 1.0f, 3.0f };
            smallerFont = new Font(Font.FontFamily, Font.Size - FONTSIZE_REDUCTION);
            watermarkBaseFont = new System.Drawing.Font(Font.FontFamily, Font.Size + 5f, FontStyle.Bold);
        }

        protected override void OnResize(EventArgs e)
        {
            //Tweakable padding amount
            byteWidth = (Width - 2 * INNERPADDING_SIDE) / _frameLength;
            // With the default 494-pixel width and 8 bytes, byteWidth = (494 - 10) / 8 = 60.5 and
            // bitWidth = 484 / 64 = 7.5625.
            bitWidth = (Width - 2 * INNERPADDING_SIDE) / (_frameLength * 8);
            base.OnResize(e);
        }

        /// <summary>
        /// Resizes the control to the image size so OnResize works out the widths for it, paints
        /// straight into the bitmap's Graphics, then restores the old bounds. The file is always
        /// written as JPEG, whatever its extension.
        /// </summary>
        public void SaveToFile(string filePath, int imageWidth, int imageHeight)
        {
            // Save original size
            Rectangle originalBounds = Bounds;

            using (Bitmap b = new Bitmap(imageWidth, imageHeight))
            {
                using (Graphics g = Graphics.FromImage(b))
                {
                    // set new width and height)
                    Width = imageWidth;
                    Height = imageHeight;

                    //Draw the control, and all signals, exporting to a bitmap
                    PaintEventArgs e = new PaintEventArgs(g, Bounds);
                    UpdateValue();
                    OnPaint(e);

                    // Restore to original settings.
                    this.Bounds = originalBounds;
                    UpdateValue();
                }
                b.Save(filePath, ImageFormat.Jpeg);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Called here and not left to the framework so that the bitmap painted by SaveToFile
            // also gets the white background.
            OnPaintBackground(e);
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            RenderBits(e.Graphics);
            for (int i = 0; i < _frameLength; i++)
            {
                //Draw Byte Level Dividers
                float x = i * byteWidth + INNERPADDING_SIDE;
                // The offset matches the left margin taken off in OnResize.
                e.Graphics.DrawLine(thickPen, x, 0, x, Height);

                //Draw Byte Level Labels
                SizeF dims = e.Graphics.MeasureString(i.ToString(), this.Font);
                // Centres the byte number in its column at y = 5, inside the 35-pixel top padding
                // that signal cells leave clear.
                PointF textPos = new PointF(x + byteWidth / 2 - dims.Width / 2, 5);
                e.Graphics.DrawString(i.ToString(), this.Font, Brushes.Black, textPos);

                //Find the bits we are to label
                string highBitLabel = "";
                string lowBitLabel = "";
                switch(bitFormatting)
                {
                    case BitFormat.Intel:
                    case BitFormat.MotorolaF:
                        // Byte 2 is labelled 23 and 16.
                        highBitLabel = (i * 8 + 7).ToString();
                        lowBitLabel = (i * 8).ToString();
                        break;
                    case BitFormat.MotorolaB:
                        // Byte numbers run in reverse: with 8 bytes, byte 2 is labelled
                        // (8-1-2)*8+7 = 47 and 40.
                        highBitLabel = ((_frameLength-1-i) * 8 + 7).ToString();
                        lowBitLabel = ((_frameLength-1-i) * 8).ToString();
                        break;
                }

                //Draw the bit labels at both ends of the byte
                SizeF highBitLabelSize = e.Graphics.MeasureString(highBitLabel, smallerFont);
                SizeF lowBitLabelSize = e.Graphics.MeasureString(lowBitLabel, smallerFont);
                // The high label goes at the left edge and the low label at the right, so bit
                // numbers fall from left to right within a byte.
                e.Graphics.DrawString(highBitLabel, smallerFont, Brushes.Black, new PointF(x + 5, Height - (highBitLabelSize.Height + 5)));
                e.Graphics.DrawString(lowBitLabel, smallerFont, Brushes.Black, new PointF(x + byteWidth - lowBitLabelSize.Width - 5, Height - (lowBitLabelSize.Height + 5)));

                //Draw Inner Bit Divders
                for (int j = 1; j < 8; j++)
                {
                    // Draws seven dotted lines per byte, between the top and bottom padding.
                    float dividerX = x + j * bitWidth;
                    e.Graphics.DrawLine(thinPen, dividerX, INNERPADDING_TOP, dividerX, Height - INNERPADDING_BOTTOM);
                }
            }

            if (Watermark)
            {
                using (Brush brush = new SolidBrush(Color.FromArgb(WatermarkAlpha, WatermarkColour)))
                {
                    SizeF extent = SizeF.Empty;
                    StringFormat format = new StringFormat();
                    format.FormatFlags = StringFormatFlags.NoWrap;
                    // Fits the text to the whole control, between 8 and 200 points, and returns a
                    // new font that the using below disposes.
                    Font watermarkFont = AppropriateFont(e.Graphics, 8, 200, Bounds.Size, WatermarkText, watermarkBaseFont, format, out extent);
                    using (watermarkFont)
                        e.Graphics.DrawString(WatermarkText, watermarkFont, brush, (Width - extent.Width) / 2, (Height - extent.Height) / 2, format);
                    format.Dispose();
                }
            }
        }

        /// <summary>
        /// Scales f by the smaller of the layout-to-text height and width ratios, then clamps the
        /// size to the given range. For example, text measuring 200x20 at 13 pt in a 494x129 area
        /// gives ratios 6.45 and 2.47, so the new size is 13 * 2.47 ≈ 32.1. When the two limits are
        /// equal, a font of that size is made and measured. When the maximum is below the minimum,
        /// the passed font itself is returned.
        /// </summary>
        public static Font AppropriateFont(Graphics g, float minFontSize, float maxFontSize, Size layoutSize, string s, Font f, StringFormat sf, out SizeF extent)
        {
            if (maxFontSize == minFontSize)
            {
                f = new Font(f.FontFamily, minFontSize, f.Style);
            }
            extent = g.MeasureString(s, f, layoutSize.Width, sf);
            if (maxFontSize <= minFontSize)
                return f;
            float hRatio = layoutSize.Height / extent.Height;
            float wRatio = layoutSize.Width / extent.Width;
            float ratio = (hRatio < wRatio) ? hRatio : wRatio;
            float newSize = f.Size * ratio;
            if (newSize < minFontSize)
                newSize = minFontSize;
            else if (newSize > maxFontSize)
                newSize = maxFontSize;
            f = new Font(f.FontFamily, newSize, f.Style);
            // Measured again with no layout width, so extent is the single-line size that the
            // caller uses for centring.
            extent = g.MeasureString(s, f, PointF.Empty, sf);
            return f;
        }

        public bool Watermark
        {
            get;
            set;
        }

        public string WatermarkText
        {
            get;
            set;
        }

        public int WatermarkAlpha
        {
            get { return _watermarkAlpha; }
            set { _watermarkAlpha = value; Invalidate(); }
        }

        public Color WatermarkColour
        {
            get { return _watermarkColour; }
            set { _watermarkColour = value; Invalidate(); }
        }

        /// <summary>
        /// Signals are drawn in the order they were added, so a later signal paints over any cells
        /// an earlier one shares, which shows overlaps.
        /// </summary>
        private void RenderBits(Graphics g)
        {
            //Render each signal in our set, overlaying the previous to show 'conflicts'
            foreach (Signal s in _signals)
            {
                bool[] mask, bits;
                //Get bits that are set and that are relavent to signal
                s.GetMasks(out mask, out bits);
                // Always indexes 64 entries, so GetMasks must return arrays at least that long.
                // Cell i is drawn at bitWidth * i from the left margin.
                for (int i = 0; i < 64; i++)
                {
                    //If signal is active at this index
                    if (mask[i] || bits[i])
                    {
                        //Calculate rendering position
                        RectangleF pos = new RectangleF();
                        // Bit index i maps to cell i from the left, clear of the top and bottom
                        // padding.
                        pos.X = bitWidth * i + INNERPADDING_SIDE;
                        // Cells span the full height between the top and bottom padding.
                        pos.Width = bitWidth;
                        pos.Height = Height - INNERPADDING_TOP - INNERPADDING_BOTTOM;
                        pos.Y = INNERPADDING_TOP;
                        //Render colour
                        if (bits[i])
                            g.FillRectangle(_valueBrushes[s], pos);
                        else
                            g.FillRectangle(_maskBrushes[s], pos);
                        // Outlining the selected signal's cells in black picks it out from
                        // overlapping signals.
                        if (s == _selectedSignal)
                            g.DrawRectangle(Pens.Black, pos.X, pos.Y, pos.Width, pos.Height);
                        //Draw direction arrow
                        if (s.GetSignalIndex((uint)i) == 0)
                        {
                            // In the cell at signal index 0, the line runs from the left edge to
                            // the centre and ends in a square anchor.
                            _arrowPen.StartCap = System.Drawing.Drawing2D.LineCap.NoAnchor;
                            _arrowPen.EndCap = System.Drawing.Drawing2D.LineCap.SquareAnchor;
                            g.DrawLine(_arrowPen, pos.Left, pos.Y + pos.Height / 2, pos.Right - pos.Width / 2, pos.Y + pos.Height / 2);
                        }
                        else if (s.GetSignalIndex((uint)i) == s.BitLength - 1)
                        {
                            // In the cell at the last signal index, the line runs from the centre
                            // to the right edge with an arrowhead at its start.
                            _arrowPen.StartCap = System.Drawing.Drawing2D.LineCap.ArrowAnchor;
                            _arrowPen.EndCap = System.Drawing.Drawing2D.LineCap.NoAnchor;
                            g.DrawLine(_arrowPen, pos.Left + pos.Width / 2, pos.Y + pos.Height / 2, pos.Right, pos.Y + pos.Height / 2);
                        }
                        else
                        {
                            // In the cells between, the line spans the full cell, so the segments
                            // join into one line across the signal.
                            _arrowPen.StartCap = System.Drawing.Drawing2D.LineCap.NoAnchor;
                            _arrowPen.EndCap = System.Drawing.Drawing2D.LineCap.NoAnchor;
                            g.DrawLine(_arrowPen, pos.Left, pos.Y + pos.Height / 2, pos.Right, pos.Y + pos.Height / 2);
                        }
                    }
                }
            }
        }

        public BitFormat BitFormatting
        {
            get { return bitFormatting; }
            set
            {
                bitFormatting = value;
                UpdateValue();
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Always white; BackColor is not used.
            e.Graphics.Clear(Color.White);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                // The pens, fonts and signal brushes this control created.
                thickPen.Dispose();
                thinPen.Dispose();
                _arrowPen.Dispose();
                smallerFont.Dispose();
                watermarkBaseFont.Dispose();
                // Disposes the signal brushes and empties the maps.
                ClearSignals();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // DataVisualisation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "DataVisualisation";
            this.Size = new System.Drawing.Size(494, 129);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
