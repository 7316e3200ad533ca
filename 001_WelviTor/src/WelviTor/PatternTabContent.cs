/*
 * Links the sliders, radio buttons and check boxes to one Pattern object. Each change is passed to
 * the pattern's setters, and the preview panel is then repainted from pattern.runView. The
 * constructor builds the Pattern with the panel's size and calls both value handlers once, so the
 * pattern has the starting range and interval before any user input. changeRunning starts
 * pattern.playIntervall with MainView.staticRef.SetSpeed as the output, or stops it.
 */
namespace WelviTor
{
    using AlnoVex.intervall;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Tab page for a generated pattern: speed range, fixed, random or stepwise lower and upper
    /// limits, step up/down and the interval, with a preview drawn from Pattern.runView. While
    /// Start is on the pattern drives the speed of the main view.
    /// </summary>
    public class PatternTabContent : TabContent
    {
        private Pattern pattern;
        private TrackBar minTrack;
        private TrackBar maxTrack;
        private TrackBar intervallTrack;
        private Label minLabel;
        private Label maxLabel;
        private Label intervallLabel;
        private GroupBox minGroup;
        private RadioButton minFixed;
        private RadioButton minRandom;
        private RadioButton minStepwise;
        private GroupBox maxGroup;
        private RadioButton maxFixed;
        private RadioButton maxRandom;
        private RadioButton maxStepwise;
        private CheckBox stepUp;
        private CheckBox stepDown;
        private Panel previewPanel;

        public PatternTabContent()
        {
            this.InitializeComponent();
            this.pattern = new Pattern(this.previewPanel.Width, this.previewPanel.Height);
            // With a null sender the range handler would take the branch that raises maxTrack, but
            // the starting values 2 and 12 are already in order, so it only passes them on.
            this.range_ValueChanged(null, null);
            this.intervall_ValueChanged(null, null);
        }

        public override void changeRunning(bool running)
        {
            this.running = running;
            if (running)
            {
                // MainView.staticRef has to be set before Start is switched on, because the
                // pattern sends each speed to it.
                this.pattern.playIntervall(MainView.staticRef.SetSpeed);
            }
            else
            {
                this.pattern.stop();
            }
        }

        private void range_ValueChanged(object sender, EventArgs e)
        {
            // The lower slider never passes the upper one: the other slider follows.
            if (this.minTrack.Value > this.maxTrack.Value)
            {
                // Example: with max at 12, dragging min to 14 raises max to 14, and dragging max
                // down to 1 while min is 2 lowers min to 1. The correcting assignment fires this
                // handler again, which then finds the values in order.
                if (sender == this.maxTrack)
                {
                    this.minTrack.Value = this.maxTrack.Value;
                }
                else
                {
                    this.maxTrack.Value = this.minTrack.Value;
                }
            }
            this.pattern.SetMinMax(this.minTrack.Value, this.maxTrack.Value);
            this.previewPanel.Invalidate();
        }

        /// <summary>
        /// Sends the state of every limit control on each change, so it does not matter which one
        /// fired. The fixed buttons need no argument, since neither random nor stepwise being
        /// checked leaves fixed as the choice in a group of three.
        /// </summary>
        private void limits_CheckedChanged(object sender, EventArgs e)
        {
            this.pattern.MinPatternChanged(this.minRandom.Checked, this.minStepwise.Checked);
            this.pattern.MaxPatternChanged(this.maxRandom.Checked, this.maxStepwise.Checked);
            this.pattern.StepChanged(this.stepUp.Checked, this.stepDown.Checked);
            this.previewPanel.Invalidate();
        }

        private void intervall_ValueChanged(object sender, EventArgs e)
        {
            // The slider runs from 0 to 960 and the label adds 40, so the shown interval is 40 to
            // 1000 ms. For example, the starting value 10 shows 50 ms, while the raw value goes to
            // the pattern unchanged.
            this.pattern.intervallValue = this.intervallTrack.Value;
            this.intervallLabel.Text = "Intervall: " + (this.intervallTrack.Value + 40) + " ms";
        }

        private void previewPanel_Paint(object sender, PaintEventArgs e)
        {
            // One step every 4 px, speed 15 at the top.
            int height = this.previewPanel.Height - 2;
            // Resetting runView makes every repaint draw the same sequence from its start.
            this.pattern.runView.reset();
            List<Point> points = new List<Point>();
            for (int x = 0; x < this.previewPanel.Width; x += 4)
            {
                // Maps a step of 0 to 15 onto the panel height. With Height 90, height is 88, so
                // step 15 gives y 0 and step 0 gives y 88. Integer division truncates: step 7
                // gives 88 - 616 / 15 = 88 - 41 = 47.
                int y = height - this.pattern.runView.nextstep() * height / 15;
                // Two points per step make a flat segment 4 px wide, and the next step's first
                // point draws the vertical jump.
                points.Add(new Point(x, y));
                points.Add(new Point(x + 4, y));
            }
            e.Graphics.DrawLines(Pens.Black, points.ToArray());
        }

        private static RadioButton Radio(string text, int y, bool check, EventHandler changed)
        {
            RadioButton radio = new RadioButton();
            radio.Location = new Point(10, y);
            radio.Size = new Size(110, 20);
            radio.Text = text;
            radio.Checked = check;
            radio.CheckedChanged += changed;
            return radio;
        }

        private void InitializeComponent()
        {
            EventHandler limitsChanged = new EventHandler(this.limits_CheckedChanged);
            this.minLabel = new Label();
            this.minTrack = new TrackBar();
            this.maxLabel = new Label();
            this.maxTrack = new TrackBar();
            this.intervallLabel = new Label();
            this.intervallTrack = new TrackBar();
            this.minGroup = new GroupBox();
            this.minFixed = Radio("fest", 20, true, limitsChanged);
            this.minRandom = Radio("zufällig", 42, false, limitsChanged);
            this.minStepwise = Radio("schrittweise", 64, false, limitsChanged);
            this.maxGroup = new GroupBox();
            this.maxFixed = Radio("fest", 20, true, limitsChanged);
            this.maxRandom = Radio("zufällig", 42, false, limitsChanged);
            this.maxStepwise = Radio("schrittweise", 64, false, limitsChanged);
            this.stepUp = new CheckBox();
            this.stepDown = new CheckBox();
            this.previewPanel = new Panel();
            ((System.ComponentModel.ISupportInitialize)(this.minTrack)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxTrack)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.intervallTrack)).BeginInit();
            this.SuspendLayout();
            // 
            // minLabel, minTrack
            // 
            this.minLabel.Location = new Point(10, 8);
            this.minLabel.Size = new Size(250, 16);
            this.minLabel.Text = "Minimale Geschwindigkeit";
            this.minTrack.Location = new Point(10, 26);
            this.minTrack.Size = new Size(250, 45);
            this.minTrack.Maximum = 15;
            this.minTrack.Value = 2;
            this.minTrack.ValueChanged += new EventHandler(this.range_ValueChanged);
            // 
            // maxLabel, maxTrack
            // 
            this.maxLabel.Location = new Point(10, 76);
            this.maxLabel.Size = new Size(250, 16);
            this.maxLabel.Text = "Maximale Geschwindigkeit";
            this.maxTrack.Location = new Point(10, 94);
            this.maxTrack.Size = new Size(250, 45);
            this.maxTrack.Maximum = 15;
            this.maxTrack.Value = 12;
            this.maxTrack.ValueChanged += new EventHandler(this.range_ValueChanged);
            // 
            // intervallLabel, intervallTrack
            // 
            this.intervallLabel.Location = new Point(10, 144);
            this.intervallLabel.Size = new Size(250, 16);
            this.intervallTrack.Location = new Point(10, 162);
            this.intervallTrack.Size = new Size(250, 45);
            this.intervallTrack.Maximum = 960;
            this.intervallTrack.TickFrequency = 80;
            this.intervallTrack.SmallChange = 10;
            this.intervallTrack.LargeChange = 80;
            this.intervallTrack.Value = 10;
            this.intervallTrack.ValueChanged += new EventHandler(this.intervall_ValueChanged);
            // 
            // minGroup, maxGroup
            // 
            this.minGroup.Location = new Point(275, 8);
            this.minGroup.Size = new Size(130, 90);
            this.minGroup.Text = "Untere Grenze";
            this.minGroup.Controls.AddRange(new Control[] { this.minFixed, this.minRandom, this.minStepwise });
            this.maxGroup.Location = new Point(410, 8);
            this.maxGroup.Size = new Size(130, 90);
            this.maxGroup.Text = "Obere Grenze";
            this.maxGroup.Controls.AddRange(new Control[] { this.maxFixed, this.maxRandom, this.maxStepwise });
            // 
            // stepUp, stepDown
            // 
            this.stepUp.Location = new Point(285, 104);
            this.stepUp.Size = new Size(120, 20);
            this.stepUp.Text = "Schritte hoch";
            this.stepUp.CheckedChanged += limitsChanged;
            this.stepDown.Location = new Point(420, 104);
            this.stepDown.Size = new Size(120, 20);
            this.stepDown.Text = "Schritte runter";
            this.stepDown.CheckedChanged += limitsChanged;
            // 
            // previewPanel
            // 
            this.previewPanel.BorderStyle = BorderStyle.FixedSingle;
            this.previewPanel.Location = new Point(275, 132);
            this.previewPanel.Size = new Size(265, 90);
            this.previewPanel.Paint += new PaintEventHandler(this.previewPanel_Paint);
            // 
            // PatternTabContent
            // 
            this.BackColor = SystemColors.ControlLightLight;
            this.Controls.AddRange(new Control[] { this.minLabel, this.minTrack, this.maxLabel, this.maxTrack, this.intervallLabel, this.intervallTrack,
                this.minGroup, this.maxGroup, this.stepUp, this.stepDown, this.previewPanel });
            this.Name = "PatternTabContent";
            ((System.ComponentModel.ISupportInitialize)(this.minTrack)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxTrack)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.intervallTrack)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
