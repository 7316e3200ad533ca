/*
 * Shows a sound meter: for every frequency column it draws a level bar from Sound.meterDataCopy
 * plus a red and a green slider at that column's high and low limits, first into an off-screen
 * bitmap and then copied onto the panel. Track bars push sensitivity and maximum vibration into
 * the Sound object, and mouse events on the panel are passed to it so the sliders can be dragged.
 * setMainView creates that Sound object; before it runs, drawing does nothing and the mouse
 * handlers ignore input.
 */
namespace WelviTor
{
    using AlnoVex.audio;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Windows.Forms;
    using WelviTor.Properties;

    public class SoundTabContent : TabContent
    {
        private MainView parent;
        private Sound sound;
        /// <summary>
        /// Off-screen buffer the size of the background image; offScreenDC draws into it and is
        /// reused on every render.
        /// </summary>
        private Bitmap offScreenBmp;
        private Bitmap backgroundBmp;
        private Bitmap bar;
        private Bitmap trackRed;
        private Bitmap trackGreen;
        private Graphics offScreenDC;
        private Rectangle dest;
        /// <summary>
        /// Set while Render runs; a second Render arriving meanwhile returns at once instead of
        /// drawing into the shared buffer at the same time.
        /// </summary>
        public bool refreshing = false;

        private IContainer components = null;
        private TrackBar manualSpeed;
        private ToolTip toolTip;
        private Label label7;
        private TrackBar soundMaxVib;
        private Label label6;
        private Label label3;
        private TrackBar soundSensitivity;
        private ComboBox soundFormatsSupported;
        private Panel soundPanel;
        public SoundTabContent()
        {
            this.InitializeComponent();
            // These bitmaps belong to this control and are disposed in Dispose.
            this.backgroundBmp = Resources.BG;
            this.bar = Resources.Balken;
            this.trackRed = Resources.Schieber_rot; 
            this.trackGreen = Resources.Schieber_gruen;
            this.offScreenBmp = new Bitmap(this.backgroundBmp.Width, this.backgroundBmp.Height);
            this.offScreenDC = Graphics.FromImage(offScreenBmp);
        }

        public override void RefreshView()
        {
            // Renders into the buffer first, then copies it unscaled to the panel through a
            // temporary Graphics that the using block disposes.
            this.Render(this.offScreenDC);
            using (Graphics panelGraphics = this.soundPanel.CreateGraphics())
            {
                panelGraphics.DrawImageUnscaled(this.offScreenBmp, 0, 0);
            }
        }

        public void Render(Graphics g)
        {
            if (this.sound != null)
            {                
                if (this.refreshing)
                {
                    System.Console.WriteLine("DRAWING DOUP");
                    return;
                }
                try
                {
                    this.refreshing = true;
                    // Integer division: a drawWidth of 300 split over 16 frequencies gives columns
                    // 18 pixels wide, and the 12 leftover pixels are not used.
                    int columnWidth = this.sound.drawWidth / Sound.NUM_FREQUENCY;
                    g.DrawImage(this.backgroundBmp, 0, 0);
                    // Baseline for the slider images, shifted up by half their height so each
                    // image is centered on its limit: barHeight 100, DRAW_Y_OFF 10 and a slider 20
                    // high give 100, so a limit of 30 draws the slider at y 70.
                    int lowend = (this.sound.barHeight + Sound.DRAW_Y_OFF) - (this.trackRed.Height / 2);
                    for (int i = 0; i < Sound.NUM_FREQUENCY; i++)
                    {
                        int vol = this.sound.meterDataCopy[i];
                        int startX = (i * columnWidth) + Sound.DRAW_X_OFF;
                        int barBottom = this.sound.barHeight + Sound.DRAW_Y_OFF;
                        int barTop = barBottom - vol;
                        this.dest.Location = new Point(startX, barTop);
                        this.dest.Height = vol;
                        this.dest.Width = this.sound.barWidth;
                        // A negative level gives a negative height, which is logged and skipped
                        // instead of drawn.
                        if ((this.dest.Height >= 0) && (this.dest.Width >= 0))
                        {
                            g.DrawLine(Pens.Gray, startX, barBottom - Sound.DRAW_Y_OFF, startX, 10);
                            g.DrawLine(Pens.Gray, (startX + this.trackRed.Width) - 1, barBottom - Sound.DRAW_Y_OFF, (startX + this.trackRed.Width) - 1, 10);
                            // Copies only the bottom vol rows of the bar image, so the bar is
                            // revealed upward from its base as the level rises.
                            g.DrawImage(this.bar, dest, 0, this.sound.barHeight - vol, this.bar.Width, vol, GraphicsUnit.Pixel);
                            g.DrawLine(Pens.Black, startX, barTop, startX + this.trackRed.Width, barTop);
                            g.DrawImage(this.trackRed, startX, lowend - this.sound.selectorLimitHigh[i]);
                            g.DrawImage(this.trackGreen, startX, lowend - this.sound.selectorLimitLow[i]);
                        }
                        else
                        {
                            System.Console.WriteLine("broken dest rect");
                        }
                    }
                }
                catch (Exception exception)
                {
                    System.Console.Write(exception.StackTrace);
                }
                // Clearing the flag after the catch means an exception while drawing does not
                // block later renders.
                this.refreshing = false;
            }
        }

        public void Refresh(Graphics drawDest)
        {
            if (!this.refreshing)
            {
                this.Render(drawDest);
            }
        }

        public int setMainView(MainView parent)
        {
            this.parent = parent;
            this.sound = new Sound(parent, this.soundGetSensitivity(), this.soundGetMaxVib());
            // The drawable width leaves 20 pixels of the background image unused for columns.
            this.sound.drawWidth = this.backgroundBmp.Width - 20;
            this.sound.barHeight = this.bar.Height;
            this.sound.barWidth = this.bar.Width;
            
            this.RefreshView();
            // The returned value comes straight from Sound.initSounds and is passed on to the
            // caller unchanged.
            return this.sound.initSounds();
        }

          public override void changeRunning(bool running)
        {
            this.running = running;
            if (running)
            {
                this.sound.Start();
            }
            else
            {
                this.sound.stop();
            }
        }

        internal int soundGetHeight()
        {
            if (this.soundPanel != null)
            {
                return this.soundPanel.Size.Height;
            }
            // Before the panel exists, 1 is returned for both height and width.
            return 1;
        }

        internal int soundGetWidth()
        {
            if (this.soundPanel != null)
            {
                return this.soundPanel.Size.Width;
            }
            return 1;
        }

        private void soundFormatsSupported_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.sound.SetWaveFormat((PAMapper)this.soundFormatsSupported.SelectedItem);
        }

        public void SetSoundFormatsSupported(List<PAMapper> soundFormatsAvaliable, int selection)
        {
            this.soundFormatsSupported.Items.Clear();
            foreach (PAMapper item in soundFormatsAvaliable)
            {
                this.soundFormatsSupported.Items.Add(item);
            }
            // A selection is applied only when it is below the item count; setting it raises
            // SelectedIndexChanged, which forwards the chosen format to the sound object.
            if (soundFormatsAvaliable.Count > selection)
            {
                this.soundFormatsSupported.SelectedIndex = selection;
            }
        }

        public int soundGetSensitivity()
        {
            return this.soundSensitivity.Value;
        }

        private void soundSensitivity_ValueChanged(object sender, EventArgs e)
        {
            // The sensitivity slider runs from 5 to 40 and the maximum-vibration slider from 1 to
            // 15; each value goes to the sound object unchanged.
            this.sound.SetSensitivity(this.soundSensitivity.Value);
        }

        private void soundMaxVib_ValueChanged(object sender, EventArgs e)
        {
            this.sound.SetMaxVibration(this.soundMaxVib.Value);
        }

        private void soundPanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (this.sound != null)
            {
                this.sound.MouseDown(e.X, e.Y);
            }           
        }

        private void soundPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.sound != null)
            {
                this.sound.MouseMove(e.X, e.Y);
            }
        }

        private void soundPanel_MouseUp(object sender, MouseEventArgs e)
        {
            if (this.sound != null)
            {
                this.sound.MouseUp(e.X, e.Y);
            }
        }

        internal int soundGetMaxVib()
        {
            return this.soundMaxVib.Value;
        }

        private void SoundTabContent_Enter(object sender, EventArgs e)
        {
        }

        private void soundPanel_Paint(object sender, PaintEventArgs e)
        {
            if (sound != null)
            {
                // Repaints through RefreshView and the off-screen buffer instead of the Graphics
                // supplied with the paint event.
                RefreshView();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            if (disposing)
            {
                // The Graphics is disposed before the bitmap it draws into.
                this.offScreenDC.Dispose();
                this.offScreenBmp.Dispose();
                this.backgroundBmp.Dispose();
                this.bar.Dispose();
                this.trackRed.Dispose();
                this.trackGreen.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls; sensitivity starts at 20 and maximum vibration at 15, and the
        /// format list is a drop-down the user can only choose from.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SoundTabContent));
            this.manualSpeed = new System.Windows.Forms.TrackBar();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.soundMaxVib = new System.Windows.Forms.TrackBar();
            this.soundSensitivity = new System.Windows.Forms.TrackBar();
            this.soundFormatsSupported = new System.Windows.Forms.ComboBox();
            this.soundPanel = new System.Windows.Forms.Panel();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.manualSpeed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.soundMaxVib)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.soundSensitivity)).BeginInit();
            this.SuspendLayout();
            // 
            // manualSpeed
            // 
            resources.ApplyResources(this.manualSpeed, "manualSpeed");
            this.manualSpeed.BackColor = System.Drawing.SystemColors.ControlLight;
            this.manualSpeed.Maximum = 15;
            this.manualSpeed.Name = "manualSpeed";
            this.manualSpeed.TickStyle = System.Windows.Forms.TickStyle.Both;
            this.toolTip.SetToolTip(this.manualSpeed, resources.GetString("manualSpeed.ToolTip"));
            // 
            // soundMaxVib
            // 
            resources.ApplyResources(this.soundMaxVib, "soundMaxVib");
            this.soundMaxVib.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.soundMaxVib.LargeChange = 10;
            this.soundMaxVib.Maximum = 15;
            this.soundMaxVib.Minimum = 1;
            this.soundMaxVib.Name = "soundMaxVib";
            this.soundMaxVib.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.toolTip.SetToolTip(this.soundMaxVib, resources.GetString("soundMaxVib.ToolTip"));
            this.soundMaxVib.Value = 15;
            this.soundMaxVib.ValueChanged += new System.EventHandler(this.soundMaxVib_ValueChanged);
            // 
            // soundSensitivity
            // 
            resources.ApplyResources(this.soundSensitivity, "soundSensitivity");
            this.soundSensitivity.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.soundSensitivity.LargeChange = 10;
            this.soundSensitivity.Maximum = 40;
            this.soundSensitivity.Minimum = 5;
            this.soundSensitivity.Name = "soundSensitivity";
            this.soundSensitivity.SmallChange = 5;
            this.soundSensitivity.TickFrequency = 5;
            this.soundSensitivity.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.toolTip.SetToolTip(this.soundSensitivity, resources.GetString("soundSensitivity.ToolTip"));
            this.soundSensitivity.Value = 20;
            this.soundSensitivity.ValueChanged += new System.EventHandler(this.soundSensitivity_ValueChanged);
            // 
            // soundFormatsSupported
            // 
            resources.ApplyResources(this.soundFormatsSupported, "soundFormatsSupported");
            this.soundFormatsSupported.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.soundFormatsSupported.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.soundFormatsSupported.FormattingEnabled = true;
            this.soundFormatsSupported.Name = "soundFormatsSupported";
            this.toolTip.SetToolTip(this.soundFormatsSupported, resources.GetString("soundFormatsSupported.ToolTip"));
            this.soundFormatsSupported.SelectedIndexChanged += new System.EventHandler(this.soundFormatsSupported_SelectedIndexChanged);
            // 
            // soundPanel
            // 
            resources.ApplyResources(this.soundPanel, "soundPanel");
            this.soundPanel.Name = "soundPanel";
            this.toolTip.SetToolTip(this.soundPanel, resources.GetString("soundPanel.ToolTip"));
            this.soundPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.soundPanel_Paint);
            this.soundPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.soundPanel_MouseDown);
            this.soundPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.soundPanel_MouseMove);
            this.soundPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.soundPanel_MouseUp);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.label7.Name = "label7";
            this.toolTip.SetToolTip(this.label7, resources.GetString("label7.ToolTip"));
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.label6.Name = "label6";
            this.toolTip.SetToolTip(this.label6, resources.GetString("label6.ToolTip"));
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.label3.Name = "label3";
            this.toolTip.SetToolTip(this.label3, resources.GetString("label3.ToolTip"));
            // 
            // SoundTabContent
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.label7);
            this.Controls.Add(this.soundMaxVib);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.soundSensitivity);
            this.Controls.Add(this.soundFormatsSupported);
            this.Controls.Add(this.soundPanel);
            this.Name = "SoundTabContent";
            this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.Enter += new System.EventHandler(this.SoundTabContent_Enter);
            ((System.ComponentModel.ISupportInitialize)(this.manualSpeed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.soundMaxVib)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.soundSensitivity)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
