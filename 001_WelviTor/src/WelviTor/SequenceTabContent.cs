/*
 * Provides the tab for editing a step sequence: a scrollable panel draws each segment of an
 * AlnoVex.Sequence as a horizontal line, and mouse drags on it reshape the sequence and resize the
 * panel. Buttons load and save sequence files from a "data" folder beside the executable, or write
 * the sequence to one of three device slots when the connector supports flashing. setMainView must
 * run before any other call, because it creates the sequence that the handlers, changeRunning and
 * cleanUp use.
 */
namespace WelviTor
{
    using AlnoVex;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;

    public class SequenceTabContent : TabContent
    {

        private MainView parent;
        private AlnoVex.Sequence sequence;
        private IContainer components = null;
        private TrackBar sequenceDuration; 
        private Button toDevice;
        private Button saveSequence;
        private Button openSequence;
        private Panel sequencePanelScoller;
        private Panel sequenceDrawPanel;
        private SaveFileDialog saveSequenceFile;
        private OpenFileDialog openSequenceFile;
        private ToolTip toolTip;
        private GroupBox groupBox1;
        private Button toDevice2;
        private Button toDevice3;

        public SequenceTabContent()
        {
            this.InitializeComponent();
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);    
            // DoubleBuffered is protected on Panel, so reflection is the only way to switch it on
            // for a panel this class does not subclass; the draw panel then paints through an
            // off-screen buffer while it is dragged and redrawn.
            typeof(Panel).InvokeMember("DoubleBuffered", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.SetProperty, null, this.sequenceDrawPanel, new object[] { true });            
        }

        public void cleanUp()
        {
            this.sequence.stop();
        }

        public void setMainView(MainView parent)
        {
            this.parent = parent;
            // The sequence is sized from the draw panel's dimensions at this moment, so resizing
            // the panel afterwards does not reach the sequence.
            this.sequence = new AlnoVex.Sequence(this.sequenceDrawPanel.Width, this.sequenceDrawPanel.Height, parent);
        }

        private void manualTrack_ValueChanged(object sender, EventArgs e)
        {
            
        }

        public override void changeRunning(bool running)
        {
            this.running = running;
            if (running)
            {
                this.sequence.playIntervall();
            }
            else
            {
                this.sequence.stop();
            }
        }

        private void openSequence_Click(object sender, EventArgs e)
        {
            string path = Application.ExecutablePath;           
            // Trims the executable name off its path, for example "C:\app\WelviTor.exe" becomes
            // "C:\app" and the dialog opens in "C:\app\data".
            int ind = path.LastIndexOfAny(new char[] { '\\', '/' });
            path = path.Substring(0, ind);
            openSequenceFile.InitialDirectory = path + System.IO.Path.DirectorySeparatorChar + "data";
            if (this.openSequenceFile.ShowDialog() == DialogResult.OK)
            {
                // loadSequence returns the pixel width the loaded sequence needs; giving it to the
                // draw panel lets the surrounding scroller panel scroll across it.
                this.sequenceDrawPanel.Width = this.sequence.loadSequence(this.openSequenceFile.FileName);
                this.sequenceDrawPanel.Invalidate();
            }
        }

        private void toDevice_Click(object sender, EventArgs e)
        {
            if (this.parent.connectorSupportsFlashing())
            {
                // Each of the three device buttons writes the same sequence and differs only in
                // the slot; nothing is written when the connector cannot flash.
                this.sequence.WriteEEProm(SequenceInfo.SequenceSlot.SEQUENCE_SLOT_1);
            }
        }

        private void saveSequence_Click(object sender, EventArgs e)
        {
            string path = Application.ExecutablePath;
            System.Console.WriteLine("AppPath: " + path);
            // Tries a backslash first and falls back to a slash, so "/opt/app/x.exe" gives ind 8,
            // path "/opt/app" and the folder "/opt/app/data"; with no separator, or one only at
            // index 0, the path is left whole.
            char sep = '\\';
            int ind = path.LastIndexOf(sep);
            if (ind < 0)
            {
                sep = '/';
                ind = path.LastIndexOf(sep);
            }
            if (ind > 0)
            {
                path = path.Substring(0, ind);
            }
            saveSequenceFile.InitialDirectory = path + sep + "data"; 
            if (this.saveSequenceFile.ShowDialog(this) == DialogResult.OK)
            {
                this.sequence.saveSequence(this.saveSequenceFile.FileName);
            }
        }

        private void sequencePanelScoller_Paint(object sender, PaintEventArgs e)
        {
            // Scrolling repaints the outer panel, and this invalidation makes the inner draw panel
            // repaint its newly exposed area as well.
            this.sequenceDrawPanel.Invalidate();
        }

        private void sequenceDrawPanel_MouseMove(object sender, MouseEventArgs e)
        {
            // Only a left-button drag while the panel holds mouse capture edits the sequence; the
            // call returns the new total width, which the panel takes on.
            if (this.sequenceDrawPanel.Capture && (e.Button == MouseButtons.Left))
            {
                int newWidth = this.sequence.mouseMove(e.X, e.Y);
                this.sequenceDrawPanel.Width = newWidth;
                this.sequenceDrawPanel.Invalidate();
            }
        }

        private void sequenceDrawPanel_MouseUp(object sender, MouseEventArgs e)
        {
            this.sequence.mouseUp();
        }

        private void sequenceDrawPanel_Paint(object sender, PaintEventArgs e)
        {
            this.paint(e.Graphics, e.ClipRectangle);
        }

        public void paint(Graphics graphic, Rectangle clipRect)
        {
            if (this.sequence != null)
            {
                int count = this.sequence.sequenceValue.Length;
                int i = 0;
                bool red = false;
                int lastX = i;
                // Y is flipped because screen y grows downward. With a panel height of 102 the
                // baseline is 100, so a segment value of 30 is drawn at y 70.
                int height = this.sequenceDrawPanel.Height - 2;
                // Segments are laid end to end: with widths 10 and 20 the first runs from x 0 to
                // 10 and the second from 10 to 30, each preceded by a gray divider and alternately
                // black and red.
                for (i = 0; i < count; i++)
                {
                    int segmentY = this.sequence.getSegmentY(i);
                    int segmentX = this.sequence.getSegmentX(i);
                    graphic.DrawLine(Pens.DarkGray, lastX, 1, lastX, height);
                    Pen color;
                    if (red)
                    {
                        color = Pens.Red;
                    }
                    else
                    {
                        color = Pens.Black;
                    }
                    graphic.DrawLine(color, lastX, height - segmentY, lastX + segmentX, height - segmentY);
                    red = !red;
                    lastX += segmentX;
                }
                // The border is drawn after the segments so it stays on top of them.
                graphic.DrawRectangle(Pens.Black, 0, 0, this.sequenceDrawPanel.Width - 1, this.sequenceDrawPanel.Height - 1);
            }
        }

        private void sequenceDrawPanel_MouseDown(object sender, MouseEventArgs e)
        {
            if ((this.sequence != null) && (this.sequenceDrawPanel.Capture && (e.Button == MouseButtons.Left)))
            {
                this.sequence.mouseDown(e.X, e.Y);
                this.sequenceDrawPanel.Invalidate();
            }
        }

        private void sequenceDuration_ValueChanged(object sender, EventArgs e)
        {
            this.sequence.sequenceDuration = this.sequenceDuration.Value;
        }

        internal void setSequenceDuration(int p)
        {
            // Values below 1 are raised to 1 because the track bar's Minimum is 1 and it rejects
            // values outside its range; a changed value raises ValueChanged, which copies it into
            // the sequence.
            if(p < 1)
            {
                p = 1;
            }
            this.sequenceDuration.Value = p;
        }

        private void toDevice2_Click(object sender, EventArgs e)
        {
            if (this.parent.connectorSupportsFlashing())
            {
                this.sequence.WriteEEProm(SequenceInfo.SequenceSlot.SEQUENCE_SLOT_2);
            }
        }

        private void toDevice3_Click(object sender, EventArgs e)
        {
            if (this.parent.connectorSupportsFlashing())
            {
                this.sequence.WriteEEProm(SequenceInfo.SequenceSlot.SEQUENCE_SLOT_3);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls; the duration track bar runs from 1 to 15, and the draw panel sits
        /// inside the scroller panel so a wider sequence can be scrolled.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SequenceTabContent));
            this.sequenceDuration = new System.Windows.Forms.TrackBar();
            this.toDevice = new System.Windows.Forms.Button();
            this.saveSequence = new System.Windows.Forms.Button();
            this.openSequence = new System.Windows.Forms.Button();
            this.sequencePanelScoller = new System.Windows.Forms.Panel();
            this.sequenceDrawPanel = new System.Windows.Forms.Panel();
            this.saveSequenceFile = new System.Windows.Forms.SaveFileDialog();
            this.openSequenceFile = new System.Windows.Forms.OpenFileDialog();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.toDevice3 = new System.Windows.Forms.Button();
            this.toDevice2 = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.sequenceDuration)).BeginInit();
            this.sequencePanelScoller.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // sequenceDuration
            // 
            resources.ApplyResources(this.sequenceDuration, "sequenceDuration");
            this.sequenceDuration.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.sequenceDuration.Maximum = 15;
            this.sequenceDuration.Minimum = 1;
            this.sequenceDuration.Name = "sequenceDuration";
            this.toolTip.SetToolTip(this.sequenceDuration, resources.GetString("sequenceDuration.ToolTip"));
            this.sequenceDuration.Value = 1;
            this.sequenceDuration.ValueChanged += new System.EventHandler(this.sequenceDuration_ValueChanged);
            // 
            // toDevice
            // 
            resources.ApplyResources(this.toDevice, "toDevice");
            this.toDevice.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.toDevice.Name = "toDevice";
            this.toolTip.SetToolTip(this.toDevice, resources.GetString("toDevice.ToolTip"));
            this.toDevice.UseVisualStyleBackColor = false;
            this.toDevice.Click += new System.EventHandler(this.toDevice_Click);
            // 
            // saveSequence
            // 
            resources.ApplyResources(this.saveSequence, "saveSequence");
            this.saveSequence.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.saveSequence.Name = "saveSequence";
            this.toolTip.SetToolTip(this.saveSequence, resources.GetString("saveSequence.ToolTip"));
            this.saveSequence.UseVisualStyleBackColor = false;
            this.saveSequence.Click += new System.EventHandler(this.saveSequence_Click);
            // 
            // openSequence
            // 
            resources.ApplyResources(this.openSequence, "openSequence");
            this.openSequence.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.openSequence.Name = "openSequence";
            this.toolTip.SetToolTip(this.openSequence, resources.GetString("openSequence.ToolTip"));
            this.openSequence.UseVisualStyleBackColor = false;
            this.openSequence.Click += new System.EventHandler(this.openSequence_Click);
            // 
            // sequencePanelScoller
            // 
            resources.ApplyResources(this.sequencePanelScoller, "sequencePanelScoller");
            this.sequencePanelScoller.BackColor = System.Drawing.SystemColors.ControlLight;
            this.sequencePanelScoller.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.sequencePanelScoller.Controls.Add(this.sequenceDrawPanel);
            this.sequencePanelScoller.Name = "sequencePanelScoller";
            this.toolTip.SetToolTip(this.sequencePanelScoller, resources.GetString("sequencePanelScoller.ToolTip"));
            this.sequencePanelScoller.Paint += new System.Windows.Forms.PaintEventHandler(this.sequencePanelScoller_Paint);
            // 
            // sequenceDrawPanel
            // 
            resources.ApplyResources(this.sequenceDrawPanel, "sequenceDrawPanel");
            this.sequenceDrawPanel.Name = "sequenceDrawPanel";
            this.toolTip.SetToolTip(this.sequenceDrawPanel, resources.GetString("sequenceDrawPanel.ToolTip"));
            this.sequenceDrawPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.sequenceDrawPanel_Paint);
            this.sequenceDrawPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.sequenceDrawPanel_MouseDown);
            this.sequenceDrawPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.sequenceDrawPanel_MouseMove);
            this.sequenceDrawPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.sequenceDrawPanel_MouseUp);
            // 
            // saveSequenceFile
            // 
            this.saveSequenceFile.DefaultExt = "sequence";
            resources.ApplyResources(this.saveSequenceFile, "saveSequenceFile");
            // 
            // openSequenceFile
            // 
            this.openSequenceFile.DefaultExt = "sequence";
            resources.ApplyResources(this.openSequenceFile, "openSequenceFile");
            // 
            // toDevice3
            // 
            resources.ApplyResources(this.toDevice3, "toDevice3");
            this.toDevice3.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.toDevice3.Name = "toDevice3";
            this.toolTip.SetToolTip(this.toDevice3, resources.GetString("toDevice3.ToolTip"));
            this.toDevice3.UseVisualStyleBackColor = false;
            this.toDevice3.Click += new System.EventHandler(this.toDevice3_Click);
            // 
            // toDevice2
            // 
            resources.ApplyResources(this.toDevice2, "toDevice2");
            this.toDevice2.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.toDevice2.Name = "toDevice2";
            this.toolTip.SetToolTip(this.toDevice2, resources.GetString("toDevice2.ToolTip"));
            this.toDevice2.UseVisualStyleBackColor = false;
            this.toDevice2.Click += new System.EventHandler(this.toDevice2_Click);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.groupBox1.Controls.Add(this.toDevice2);
            this.groupBox1.Controls.Add(this.toDevice3);
            this.groupBox1.Controls.Add(this.toDevice);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            this.toolTip.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip"));
            // 
            // SequenceTabContent
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.sequenceDuration);
            this.Controls.Add(this.saveSequence);
            this.Controls.Add(this.openSequence);
            this.Controls.Add(this.sequencePanelScoller);
            this.Name = "SequenceTabContent";
            this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            ((System.ComponentModel.ISupportInitialize)(this.sequenceDuration)).EndInit();
            this.sequencePanelScoller.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
