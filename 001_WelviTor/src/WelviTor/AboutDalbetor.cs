/*
 * Builds a fixed-size dialog that shows the program name, the version from
 * Application.ProductVersion and a caption, and closes with OK or Enter.
 */
namespace WelviTor
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// About dialog: program name and version.
    /// </summary>
    public class AboutDalbetor : Form
    {
        private Label info;
        private Button ok;

        public AboutDalbetor()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.info = new Label();
            this.ok = new Button();
            this.SuspendLayout();
            this.info.Location = new Point(12, 12);
            this.info.Size = new Size(296, 60);
            this.info.Text = "WelviTor " + Application.ProductVersion + "\nSteuerung für das DalbeTor";
            this.ok.DialogResult = DialogResult.OK;
            this.ok.Location = new Point(233, 80);
            this.ok.Size = new Size(75, 26);
            this.ok.Text = "OK";
            this.AcceptButton = this.ok;
            this.ClientSize = new Size(320, 118);
            this.Controls.Add(this.info);
            this.Controls.Add(this.ok);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "AboutDalbetor";
            this.Text = "Über WelviTor";
            this.ResumeLayout(false);
        }
    }
}
