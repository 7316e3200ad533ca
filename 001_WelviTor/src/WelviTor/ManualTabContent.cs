/*
 * Holds a 0 to 15 slider whose value goes to the main view's SetSpeed only while running is set.
 * It is sent once when changeRunning switches running on, and again on every slider move after
 * that.
 */
namespace WelviTor
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Tab page with one slider that sets the speed 0 to 15 while Start is on.
    /// </summary>
    public class ManualTabContent : TabContent
    {
        private MainView parent;
        private TrackBar manualSpeed;
        private Label label1;

        public ManualTabContent()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Must be called before Start is switched on, since changeRunning(true) and every later
        /// slider move call into parent.
        /// </summary>
        public void setMainView(MainView parent)
        {
            this.parent = parent;
        }

        public override void changeRunning(bool running)
        {
            this.running = running;
            if (running)
            {
                this.parent.SetSpeed(this.manualSpeed.Value);
            }
        }

        private void manualTrack_ValueChanged(object sender, EventArgs e)
        {
            if (this.running)
            {
                this.parent.SetSpeed(this.manualSpeed.Value);
            }
        }

        private void InitializeComponent()
        {
            this.manualSpeed = new System.Windows.Forms.TrackBar();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.manualSpeed)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(10, 20);
            this.label1.Size = new System.Drawing.Size(300, 16);
            this.label1.Text = "Geschwindigkeit (0 bis 15)";
            // 
            // manualSpeed
            // 
            this.manualSpeed.BackColor = System.Drawing.SystemColors.ControlLight;
            this.manualSpeed.Location = new System.Drawing.Point(10, 45);
            this.manualSpeed.Maximum = 15;
            this.manualSpeed.Name = "manualSpeed";
            this.manualSpeed.Size = new System.Drawing.Size(520, 45);
            this.manualSpeed.TickStyle = System.Windows.Forms.TickStyle.Both;
            this.manualSpeed.ValueChanged += new System.EventHandler(this.manualTrack_ValueChanged);
            // 
            // ManualTabContent
            // 
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.manualSpeed);
            this.Name = "ManualTabContent";
            ((System.ComponentModel.ISupportInitialize)(this.manualSpeed)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
