/*
 * Builds one demonstration window. A DataBox sits in a border strip drawn on its top and bottom
 * edges, and below it are a bit diagram holding two signals, a combo box that switches the
 * diagram's bit format and a button that saves the diagram as JPEG. A list records each value the
 * DataBox takes. The diagram's signals are set once here; afterwards only the format box and the
 * save button act on the diagram.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CYLEBEX.Core.UI.Controls.DataFormatVisualiser;

namespace CYLEBEX.Core.UI.Controls.Example
{
    /// <summary>
    /// One window that creates each control of the library and sets it going.
    /// </summary>
    public class ExampleForm : Form
    {
        private CustomBorderControl border = new CustomBorderControl();
        private DataBox dataBox = new DataBox();
        private DataVisualisation diagram = new DataVisualisation();
        private ComboBox formatBox = new ComboBox();
        private Button saveButton = new Button();
        private FlickerFreeListView history = new FlickerFreeListView();

        public ExampleForm()
        {
            Text = "CYLEBEX.Core.UI.Controls example";
            ClientSize = new Size(520, 420);

            border.BorderPlacements = AnchorStyles.Top | AnchorStyles.Bottom;
            border.SetBounds(0, 0, 520, 45);
            dataBox.Location = new Point(10, 12);
            dataBox.ValueChanged += dataBox_ValueChanged;
            // The DataBox goes into the border rather than the form, so its location is relative
            // to the border and it is left out of the AddRange below.
            border.Controls.Add(dataBox);

            // Each Signal is created with the diagram that owns it and only then registered
            // through AddSignal; the selected signal is drawn highlighted.
            Signal speed = new Signal(diagram);
            speed.StartBit = 3;
            speed.BitLength = 12;
            speed.Value = 0xA5C;
            Signal gear = new Signal(diagram);
            gear.ValueColour = Color.Blue;
            gear.StartBit = 24;
            gear.BitLength = 4;
            gear.Value = 0x9;
            diagram.AddSignal(speed);
            diagram.AddSignal(gear);
            diagram.SelectedSignal = speed;
            diagram.Watermark = true;
            diagram.WatermarkText = "Example";
            diagram.SetBounds(10, 55, 494, 129);

            formatBox.DropDownStyle = ComboBoxStyle.DropDownList;
            formatBox.DataSource = Enum.GetValues(typeof(BitFormat));
            formatBox.SetBounds(10, 195, 150, 21);
            // SelectedItem holds a boxed BitFormat from the enum DataSource, so it casts straight
            // back.
            formatBox.SelectedIndexChanged += delegate { diagram.BitFormatting = (BitFormat)formatBox.SelectedItem; };
            saveButton.Text = "Save as JPEG";
            saveButton.SetBounds(170, 194, 120, 23);
            saveButton.Click += saveButton_Click;

            history.View = View.List;
            history.LimitBuffer = true;
            history.MaxItems = 5;
            history.SetBounds(10, 230, 494, 180);

            Controls.AddRange(new Control[] { border, diagram, formatBox, saveButton, history });
        }

        private void dataBox_ValueChanged(object sender, EventArgs e)
        {
            // X16 pads to sixteen hex digits, two for each of the eight data bytes; for example
            // 0x12 gives 0000000000000012.
            history.AddItemAndFocus(new ListViewItem(dataBox.Value.ToString("X16")));
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "JPEG (*.jpg)|*.jpg";
                // The image is written at 988 by 258 whatever size the control has on screen.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    diagram.SaveToFile(dialog.FileName, 988, 258);
            }
        }

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new ExampleForm());
        }
    }
}
