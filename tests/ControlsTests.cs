/*
 * Tests the UI control library with xUnit. It checks pixels in bitmaps drawn from the controls,
 * the values and layout of DataBox's eight byte boxes, Signal's bit positions in each BitFormat,
 * JPEG export and FlickerFreeListView's item limit. Test parallelisation is switched off for the
 * whole assembly.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CYLEBEX.Core.UI.Controls;
using CYLEBEX.Core.UI.Controls.DataFormatVisualiser;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cylebex.Tests
{
    public class ControlsTests
    {
        /// <summary>
        /// DrawToBitmap renders the control at its current size even when it is not shown, so pixel
        /// coordinates are relative to the control.
        /// </summary>
        private static Bitmap Draw(Control control)
        {
            Bitmap bitmap = new Bitmap(control.Width, control.Height);
            control.DrawToBitmap(bitmap, new Rectangle(0, 0, control.Width, control.Height));
            return bitmap;
        }

        private static TextBox Box(DataBox dataBox, int index)
        {
            // Searches only the DataBox's direct children for the byte box of that Name; [0]
            // throws if no box has that Name.
            return (TextBox)dataBox.Controls.Find("byte" + index, false)[0];
        }

        [Fact]
        public void CustomBorderControlPaintsOnlyTheNamedEdges()
        {
            CustomBorderControl border = new CustomBorderControl { Size = new Size(40, 30), BackColor = Color.Gray };
            // With Top and Left named, the top row and the left column must differ from the centre
            // colour. The bottom row (y 29) and the right column (x 39), the last pixels of the 40
            // by 30 control, must keep it.
            border.BorderPlacements = AnchorStyles.Top | AnchorStyles.Left;
            using (Bitmap b = Draw(border))
            {
                Color back = b.GetPixel(20, 15);
                Assert.NotEqual(back, b.GetPixel(20, 0));
                Assert.NotEqual(back, b.GetPixel(0, 15));
                Assert.Equal(back, b.GetPixel(20, 29));
                Assert.Equal(back, b.GetPixel(39, 15));
            }
        }

        [Fact]
        public void DataBoxValueAndIndexerFollowTheBoxes()
        {
            DataBox dataBox = new DataBox();
            // Box 0 holds the most significant byte: 0x1122334455667788 shows 11 in box 0 and 88
            // in box 7, and the indexer gives 0x22 at index 1.
            dataBox.Value = 0x1122334455667788;
            Assert.Equal("11", Box(dataBox, 0).Text);
            Assert.Equal("88", Box(dataBox, 7).Text);
            Assert.Equal(0x22, dataBox[1]);

            dataBox[7] = 0xAB;
            Box(dataBox, 0).Text = "FF";
            Assert.Equal(0xFF223344556677ABUL, dataBox.Value);
            Assert.Throws<IndexOutOfRangeException>(() => dataBox[8]);
            Assert.Throws<IndexOutOfRangeException>(() => dataBox[-1] = 0);
        }

        [Fact]
        public void DataBoxDlcEnablesAndHardDlcShowsTheLeadingBoxes()
        {
            using (Form form = new Form())
            {
                DataBox dataBox = new DataBox();
                form.Controls.Add(dataBox);
                // The form is shown because a child's Visible reads false while its parent is
                // hidden.
                form.Show();
                Box(dataBox, 0).Text = "12";
                dataBox.HardDlc = 4;
                Box(dataBox, 1).Text = "34";
                dataBox.DLC = 2;
                // HardDlc 4 keeps only boxes 0 to 3 visible, and DLC 2 keeps only boxes 0 and 1
                // enabled. A DLC above HardDlc must throw, and xUnit's Throws matches that exact
                // Exception type.
                Assert.Equal(0x1234000000000000UL, dataBox.Value);
                Assert.True(Box(dataBox, 1).Enabled);
                Assert.False(Box(dataBox, 2).Enabled);
                Assert.True(Box(dataBox, 3).Visible);
                Assert.False(Box(dataBox, 4).Visible);
                Assert.Throws<Exception>(() => dataBox.DLC = 5);
            }
        }

        [Fact]
        public void DataBoxRefillsAnEmptiedBoxAndRaisesValueChanged()
        {
            DataBox dataBox = new DataBox();
            int changes = 0;
            dataBox.ValueChanged += delegate { changes++; };
            Box(dataBox, 3).Text = "";
            // Validation of the emptied box must write 00 back, raise ValueChanged and leave Value
            // at zero.
            dataBox.ValidateChildren();
            Assert.Equal("00", Box(dataBox, 3).Text);
            Assert.True(changes > 0);
            Assert.Equal(0UL, dataBox.Value);
        }

        [Fact]
        public void DataBoxLetsOnlyHexDigitAndControlKeysThrough()
        {
            // OnKeyDown is protected, so it is reached through reflection on a fresh box. Digits,
            // hex letters and Back pass; G, Space and a digit with Shift held must be suppressed.
            MethodInfo keyDown = typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (Keys key in new[] { Keys.D7, Keys.C, Keys.Back, Keys.G, Keys.Space, Keys.Shift | Keys.D1 })
            {
                KeyEventArgs press = new KeyEventArgs(key);
                keyDown.Invoke(Box(new DataBox(), 0), new object[] { press });
                Assert.Equal(key == Keys.G || key == Keys.Space || key == (Keys.Shift | Keys.D1), press.SuppressKeyPress);
            }
        }

        private static Signal NewSignal(DataVisualisation owner, BitFormat format, uint startBit, uint bitLength)
        {
            owner.BitFormatting = format;
            return new Signal(owner) { StartBit = startBit, BitLength = bitLength };
        }

        [Fact]
        public void IntelSignalBitsLandOnTheirDisplayPositions()
        {
            // Display positions run left to right with each byte's bit 7 first, so CAN bit n shows
            // at 8*(n/8)+7-n%8. Start bit 3 is at 4, signal bit 5 (CAN bit 8) is at 15 in byte 1
            // and the last bit (CAN 10) is at 13. Since 64 - 3 = 61, at most 61 bits fit.
            Signal s = NewSignal(new DataVisualisation(), BitFormat.Intel, 3, 8);
            Assert.Equal(4u, s.GetBitIndex(0));
            Assert.Equal(15u, s.GetBitIndex(5));
            Assert.Equal(1u, s.GetByteIndex(5));
            Assert.Equal(13u, s.EndBit);
            Assert.Equal(5, s.GetSignalIndex(15));
            Assert.Equal(61u, s.MaxBitLength);

            s.BitLength = 4;
            // Now the signal covers bits 3 to 6, so the mask is positions 4, 3, 2 and 1. Value 0x5
            // sets signal bits 0 and 2, which show at 4 and 2.
            s.Value = 0x5;
            bool[] mask, bits;
            s.GetMasks(out mask, out bits);
            Assert.Equal(new[] { 1, 2, 3, 4 }, Positions(mask));
            Assert.Equal(new[] { 2, 4 }, Positions(bits));
        }

        [Fact]
        public void MotorolaSignalBitsLandOnTheirDisplayPositions()
        {
            DataVisualisation owner = new DataVisualisation();
            Signal forward = NewSignal(owner, BitFormat.MotorolaF, 10, 14);
            // MotorolaF walks down the display from position 13 to 0, so 14 bits fit and position
            // 11 is signal bit 2.
            Assert.Equal(13u, forward.GetBitIndex(0));
            Assert.Equal(0u, forward.EndBit);
            Assert.Equal(14u, forward.MaxBitLength);
            Assert.Equal(2, forward.GetSignalIndex(11));

            Signal backward = NewSignal(owner, BitFormat.MotorolaB, 10, 4);
            // MotorolaB puts the first bit at 53 in byte 6, and four bits end at 50; 53 + 1 = 54
            // bits fit.
            Assert.Equal(53u, backward.GetBitIndex(0));
            Assert.Equal(6u, backward.GetByteIndex(0));
            Assert.Equal(50u, backward.EndBit);
            Assert.Equal(0, backward.GetSignalIndex(53));
            Assert.Equal(54u, backward.MaxBitLength);
        }

        private static int[] Positions(bool[] mask)
        {
            return Enumerable.Range(0, 64).Where(i => mask[i]).ToArray();
        }

        [Fact]
        public void DataVisualisationPaintsSignalsSelectionAndWatermark()
        {
            DataVisualisation diagram = new DataVisualisation { Size = new Size(810, 129), Location = new Point(0, 300) };
            Signal s = NewSignal(diagram, BitFormat.Intel, 0, 2);
            s.ValueColour = Color.Blue;
            s.Value = 1;
            diagram.AddSignal(s);
            // Bit 0 sits in cell 7 and bit 1 in cell 6; cells are 12.5 px wide, from x = 5.
            using (Bitmap plain = Draw(diagram))
            {
                // Cell 7 spans x 92.5 to 105, cell 6 spans 80 to 92.5 and cell 5 spans 67.5 to 80.
                // Value 1 sets bit 0, bit 1 is masked but clear, and cell 5 is outside the signal.
                Assert.Equal(Color.Blue.ToArgb(), plain.GetPixel(99, 60).ToArgb());
                Assert.Equal(s.MaskColour.ToArgb(), plain.GetPixel(86, 60).ToArgb());
                Assert.Equal(Color.White.ToArgb(), plain.GetPixel(74, 60).ToArgb());
                diagram.SelectedSignal = s;
                using (Bitmap selected = Draw(diagram))
                {
                    // Selection must darken the signal's cell at y 35 by more than 0.2 brightness,
                    // while a cell outside the signal stays white.
                    Assert.True(selected.GetPixel(86, 35).GetBrightness() < plain.GetPixel(86, 35).GetBrightness() - 0.2);
                    Assert.Equal(Color.White.ToArgb(), selected.GetPixel(74, 35).ToArgb());
                }
            }

            diagram.Watermark = true;
            diagram.WatermarkText = "CAN";
            // At full alpha the watermark pixels are exactly lime, so some pixel along row 64 can
            // match.
            diagram.WatermarkAlpha = 255;
            diagram.WatermarkColour = Color.Lime;
            using (Bitmap marked = Draw(diagram))
                Assert.Contains(Enumerable.Range(0, 810), x => marked.GetPixel(x, 64).ToArgb() == Color.Lime.ToArgb());
        }

        [Fact]
        public void DataVisualisationSavesAJpegOfTheAskedSize()
        {
            DataVisualisation diagram = new DataVisualisation();
            diagram.AddSignal(new Signal(diagram));
            Size size = diagram.Size;
            // The .png name checks that SaveToFile writes JPEG whatever the extension, and that
            // the control's own size is back afterwards.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            diagram.SaveToFile(file, 300, 100);
            using (Image image = Image.FromFile(file))
            {
                Assert.Equal(ImageFormat.Jpeg, image.RawFormat);
                Assert.Equal(new Size(300, 100), image.Size);
            }
            Assert.Equal(size, diagram.Size);
            File.Delete(file);
        }

        [Fact]
        public void FlickerFreeListViewLimitsItsBufferWhenAsked()
        {
            // MaxItems 3 with the limit on must leave 2 to 5 after six additions. With the limit
            // off, all four later items stay (4 + 4 = 8), and the focused item lands at index 8.
            FlickerFreeListView list = new FlickerFreeListView { MaxItems = 3, LimitBuffer = true };
            for (int i = 0; i < 6; i++)
                list.AddItem(new ListViewItem(i.ToString()));
            Assert.Equal(new[] { "2", "3", "4", "5" }, list.Items.Cast<ListViewItem>().Select(item => item.Text));

            list.LimitBuffer = false;
            for (int i = 6; i < 10; i++)
                list.AddItem(new ListViewItem(i.ToString()));
            Assert.Equal(8, list.Items.Count);
            ListViewItem last = list.AddItemAndFocus(new ListViewItem("10"));
            Assert.Equal(8, last.Index);
        }
    }
}
