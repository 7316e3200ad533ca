/*
 * Shows a progress bar with no close box. The caller sets the number of steps with init, calls
 * increment once per written item, and closes the dialog itself.
 */
namespace WelviTor
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Progress dialog shown while a sequence is written to the device; the main view closes it.
    /// </summary>
    public class WaitProgress : Form
    {
        private ProgressBar progress;
        private Label label1;

        public WaitProgress()
        {
            this.InitializeComponent();
        }

        public void init(int amount)
        {
            this.progress.Maximum = amount;
            this.progress.Value = 0;
        }

        public void increment()
        {
            // Calls beyond Maximum are ignored, because setting ProgressBar.Value above Maximum
            // throws.
            if (this.progress.Value < this.progress.Maximum)
            {
                this.progress.Value++;
            }
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.progress = new ProgressBar();
            this.SuspendLayout();
            this.label1.Location = new Point(12, 12);
            this.label1.Size = new Size(296, 20);
            this.label1.Text = "Die Sequenz wird auf das Gerät geschrieben…";
            this.progress.Location = new Point(12, 40);
            this.progress.Size = new Size(296, 23);
            this.ClientSize = new Size(320, 76);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.progress);
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "WaitProgress";
            this.Text = "Bitte warten";
            this.ResumeLayout(false);
        }
    }
}
