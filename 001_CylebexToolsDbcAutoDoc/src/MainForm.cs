/*
 * Lets the user pick an input and an output path, typed or through file dialogs, and hands both to
 * Program.GenerateDocumentation when Generate is clicked. Choosing an input also fills the output
 * box from Program.DefaultOutputFileName. The status label shows the result of the last run.
 */
using System;
using System.Windows.Forms;

namespace Cylebex.Tools.DbcAutoDoc
{
    /// <summary>
    /// The window that does the console's job: a .dbc file in, an HTML page out. A failure is
    /// left to reach the user through Program's Application_ThreadException message box.
    /// </summary>
    public class MainForm : Form
    {
        private Label inputLabel;
        private TextBox inputTextBox;
        private Button inputBrowseButton;
        private Label outputLabel;
        private TextBox outputTextBox;
        private Button outputBrowseButton;
        private Button generateButton;
        private Label statusLabel;

        public MainForm()
        {
            InitializeComponent();
        }

        private void inputBrowseButton_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "CAN database (*.dbc)|*.dbc";
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    inputTextBox.Text = dialog.FileName;
                    // This overwrites any output path already chosen, so the input has to be
                    // picked before the output.
                    outputTextBox.Text = Program.DefaultOutputFileName(dialog.FileName);
                }
            }
        }

        private void outputBrowseButton_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "HTML page (*.html)|*.html";
                dialog.FileName = outputTextBox.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    outputTextBox.Text = dialog.FileName;
                }
            }
        }

        private void generateButton_Click(object sender, EventArgs e)
        {
            // The label is cleared first so that, if GenerateDocumentation throws, it is left
            // empty rather than showing an earlier run's success.
            statusLabel.Text = "";
            Program.GenerateDocumentation(inputTextBox.Text, outputTextBox.Text);
            statusLabel.Text = "Transform successful";
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Only the two text boxes, the Generate button and the status label get a Name, and
        /// Controls[name] finds a control by that Name, as WindowGeneratesThePage does.
        /// </summary>
        private void InitializeComponent()
        {
            this.inputLabel = new System.Windows.Forms.Label();
            this.inputTextBox = new System.Windows.Forms.TextBox();
            this.inputBrowseButton = new System.Windows.Forms.Button();
            this.outputLabel = new System.Windows.Forms.Label();
            this.outputTextBox = new System.Windows.Forms.TextBox();
            this.outputBrowseButton = new System.Windows.Forms.Button();
            this.generateButton = new System.Windows.Forms.Button();
            this.statusLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            this.inputLabel.Text = "DBC file:";
            this.inputLabel.SetBounds(12, 15, 70, 20);
            this.inputTextBox.Name = "inputTextBox";
            this.inputTextBox.SetBounds(85, 12, 300, 20);
            this.inputBrowseButton.Text = "Browse...";
            this.inputBrowseButton.SetBounds(391, 10, 75, 23);
            this.inputBrowseButton.Click += new System.EventHandler(this.inputBrowseButton_Click);
            this.outputLabel.Text = "HTML file:";
            this.outputLabel.SetBounds(12, 44, 70, 20);
            this.outputTextBox.Name = "outputTextBox";
            this.outputTextBox.SetBounds(85, 41, 300, 20);
            this.outputBrowseButton.Text = "Browse...";
            this.outputBrowseButton.SetBounds(391, 39, 75, 23);
            this.outputBrowseButton.Click += new System.EventHandler(this.outputBrowseButton_Click);
            this.generateButton.Name = "generateButton";
            this.generateButton.Text = "Generate";
            this.generateButton.SetBounds(391, 70, 75, 23);
            this.generateButton.Click += new System.EventHandler(this.generateButton_Click);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.SetBounds(12, 75, 370, 20);
            this.ClientSize = new System.Drawing.Size(478, 105);
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.inputLabel, this.inputTextBox, this.inputBrowseButton, this.outputLabel, this.outputTextBox, this.outputBrowseButton, this.generateButton, this.statusLabel });
            this.Text = "DbcAutoDoc";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
