namespace WelviTor
{
    partial class MainView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainView));
            this.portLab = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.runner = new System.Windows.Forms.CheckBox();
            this.manualTab = new System.Windows.Forms.TabPage();
            this.manualTabContent = new WelviTor.ManualTabContent();
            this.activeViewTab = new System.Windows.Forms.TabControl();
            this.patternTab = new System.Windows.Forms.TabPage();
            this.patternTabContent = new WelviTor.PatternTabContent();
            this.sequenceTab = new System.Windows.Forms.TabPage();
            this.sequenceTabContent = new WelviTor.SequenceTabContent();
            this.soundTab = new System.Windows.Forms.TabPage();
            this.soundTabContent = new WelviTor.SoundTabContent();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.comSelector = new System.Windows.Forms.ComboBox();
            this.aboutButton = new System.Windows.Forms.Button();
            this.options = new System.Windows.Forms.Button();
            this.bluetoothButton = new System.Windows.Forms.Button();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.vibrationPanel = new System.Windows.Forms.Panel();
            this.speedLabelToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.manualTab.SuspendLayout();
            this.activeViewTab.SuspendLayout();
            this.patternTab.SuspendLayout();
            this.sequenceTab.SuspendLayout();
            this.soundTab.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // portLab
            // 
            resources.ApplyResources(this.portLab, "portLab");
            this.portLab.Name = "portLab";
            this.toolTip.SetToolTip(this.portLab, resources.GetString("portLab.ToolTip"));
            this.speedLabelToolTip.SetToolTip(this.portLab, resources.GetString("portLab.ToolTip1"));
            this.portLab.Click += new System.EventHandler(this.portLab_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.toolTip.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
            this.speedLabelToolTip.SetToolTip(this.label1, resources.GetString("label1.ToolTip1"));
            // 
            // runner
            // 
            resources.ApplyResources(this.runner, "runner");
            this.runner.Checked = true;
            this.runner.CheckState = System.Windows.Forms.CheckState.Checked;
            this.runner.Name = "runner";
            this.toolTip.SetToolTip(this.runner, resources.GetString("runner.ToolTip"));
            this.speedLabelToolTip.SetToolTip(this.runner, resources.GetString("runner.ToolTip1"));
            this.runner.UseVisualStyleBackColor = true;
            this.runner.CheckedChanged += new System.EventHandler(this.MainViewStartStop_CheckedChanged);
            // 
            // manualTab
            // 
            resources.ApplyResources(this.manualTab, "manualTab");
            this.manualTab.BackColor = System.Drawing.SystemColors.ControlLight;
            this.manualTab.Controls.Add(this.manualTabContent);
            this.manualTab.Name = "manualTab";
            this.speedLabelToolTip.SetToolTip(this.manualTab, resources.GetString("manualTab.ToolTip"));
            this.toolTip.SetToolTip(this.manualTab, resources.GetString("manualTab.ToolTip1"));
            this.manualTab.UseVisualStyleBackColor = true;
            // 
            // manualTabContent
            // 
            resources.ApplyResources(this.manualTabContent, "manualTabContent");
            this.manualTabContent.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.manualTabContent.Name = "manualTabContent";
            this.speedLabelToolTip.SetToolTip(this.manualTabContent, resources.GetString("manualTabContent.ToolTip"));
            this.toolTip.SetToolTip(this.manualTabContent, resources.GetString("manualTabContent.ToolTip1"));
            // 
            // activeViewTab
            // 
            resources.ApplyResources(this.activeViewTab, "activeViewTab");
            this.activeViewTab.Controls.Add(this.manualTab);
            this.activeViewTab.Controls.Add(this.patternTab);
            this.activeViewTab.Controls.Add(this.sequenceTab);
            this.activeViewTab.Controls.Add(this.soundTab);
            this.activeViewTab.Name = "activeViewTab";
            this.activeViewTab.SelectedIndex = 0;
            this.toolTip.SetToolTip(this.activeViewTab, resources.GetString("activeViewTab.ToolTip"));
            this.speedLabelToolTip.SetToolTip(this.activeViewTab, resources.GetString("activeViewTab.ToolTip1"));
            this.activeViewTab.SelectedIndexChanged += new System.EventHandler(this.MainViewTab_SelectedIndexChanged);
            this.activeViewTab.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.activeViewTab_Selecting);
            this.activeViewTab.Deselected += new System.Windows.Forms.TabControlEventHandler(this.activeViewTab_Deselected);
            // 
            // patternTab
            // 
            resources.ApplyResources(this.patternTab, "patternTab");
            this.patternTab.Controls.Add(this.patternTabContent);
            this.patternTab.Name = "patternTab";
            this.speedLabelToolTip.SetToolTip(this.patternTab, resources.GetString("patternTab.ToolTip"));
            this.toolTip.SetToolTip(this.patternTab, resources.GetString("patternTab.ToolTip1"));
            this.patternTab.UseVisualStyleBackColor = true;
            // 
            // patternTabContent
            // 
            resources.ApplyResources(this.patternTabContent, "patternTabContent");
            this.patternTabContent.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.patternTabContent.Name = "patternTabContent";
            this.speedLabelToolTip.SetToolTip(this.patternTabContent, resources.GetString("patternTabContent.ToolTip"));
            this.toolTip.SetToolTip(this.patternTabContent, resources.GetString("patternTabContent.ToolTip1"));
            // 
            // sequenceTab
            // 
            resources.ApplyResources(this.sequenceTab, "sequenceTab");
            this.sequenceTab.Controls.Add(this.sequenceTabContent);
            this.sequenceTab.Name = "sequenceTab";
            this.speedLabelToolTip.SetToolTip(this.sequenceTab, resources.GetString("sequenceTab.ToolTip"));
            this.toolTip.SetToolTip(this.sequenceTab, resources.GetString("sequenceTab.ToolTip1"));
            this.sequenceTab.UseVisualStyleBackColor = true;
            // 
            // sequenceTabContent
            // 
            resources.ApplyResources(this.sequenceTabContent, "sequenceTabContent");
            this.sequenceTabContent.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.sequenceTabContent.Name = "sequenceTabContent";
            this.speedLabelToolTip.SetToolTip(this.sequenceTabContent, resources.GetString("sequenceTabContent.ToolTip"));
            this.toolTip.SetToolTip(this.sequenceTabContent, resources.GetString("sequenceTabContent.ToolTip1"));
            // 
            // soundTab
            // 
            resources.ApplyResources(this.soundTab, "soundTab");
            this.soundTab.Controls.Add(this.soundTabContent);
            this.soundTab.Name = "soundTab";
            this.speedLabelToolTip.SetToolTip(this.soundTab, resources.GetString("soundTab.ToolTip"));
            this.toolTip.SetToolTip(this.soundTab, resources.GetString("soundTab.ToolTip1"));
            this.soundTab.UseVisualStyleBackColor = true;
            // 
            // soundTabContent
            // 
            resources.ApplyResources(this.soundTabContent, "soundTabContent");
            this.soundTabContent.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.soundTabContent.Name = "soundTabContent";
            this.speedLabelToolTip.SetToolTip(this.soundTabContent, resources.GetString("soundTabContent.ToolTip"));
            this.toolTip.SetToolTip(this.soundTabContent, resources.GetString("soundTabContent.ToolTip1"));
            // 
            // comSelector
            // 
            resources.ApplyResources(this.comSelector, "comSelector");
            this.comSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comSelector.FormattingEnabled = true;
            this.comSelector.Name = "comSelector";
            this.comSelector.Sorted = true;
            this.speedLabelToolTip.SetToolTip(this.comSelector, resources.GetString("comSelector.ToolTip"));
            this.toolTip.SetToolTip(this.comSelector, resources.GetString("comSelector.ToolTip1"));
            this.comSelector.DropDown += new System.EventHandler(this.comSelector_DropDown);
            this.comSelector.SelectedIndexChanged += new System.EventHandler(this.comSelector_SelectedIndexChanged);
            this.comSelector.SelectedValueChanged += new System.EventHandler(this.comSelector_SelectedValueChanged);
            // 
            // aboutButton
            // 
            resources.ApplyResources(this.aboutButton, "aboutButton");
            this.aboutButton.Name = "aboutButton";
            this.toolTip.SetToolTip(this.aboutButton, resources.GetString("aboutButton.ToolTip"));
            this.speedLabelToolTip.SetToolTip(this.aboutButton, resources.GetString("aboutButton.ToolTip1"));
            this.aboutButton.UseVisualStyleBackColor = true;
            this.aboutButton.Click += new System.EventHandler(this.about_Click);
            // 
            // options
            // 
            resources.ApplyResources(this.options, "options");
            this.options.Name = "options";
            this.toolTip.SetToolTip(this.options, resources.GetString("options.ToolTip"));
            this.speedLabelToolTip.SetToolTip(this.options, resources.GetString("options.ToolTip1"));
            this.options.UseVisualStyleBackColor = true;
            this.options.Click += new System.EventHandler(this.options_Click);
            // 
            // bluetoothButton
            // 
            resources.ApplyResources(this.bluetoothButton, "bluetoothButton");
            this.bluetoothButton.Name = "bluetoothButton";
            this.toolTip.SetToolTip(this.bluetoothButton, resources.GetString("bluetoothButton.ToolTip"));
            this.speedLabelToolTip.SetToolTip(this.bluetoothButton, resources.GetString("bluetoothButton.ToolTip1"));
            this.bluetoothButton.UseVisualStyleBackColor = true;
            this.bluetoothButton.Click += new System.EventHandler(this.bluetoothButton_ClickAsync);
            // 
            // contextMenuStrip1
            // 
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.speedLabelToolTip.SetToolTip(this.contextMenuStrip1, resources.GetString("contextMenuStrip1.ToolTip"));
            this.toolTip.SetToolTip(this.contextMenuStrip1, resources.GetString("contextMenuStrip1.ToolTip1"));
            // 
            // toolStripMenuItem1
            // 
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            // 
            // vibrationPanel
            // 
            resources.ApplyResources(this.vibrationPanel, "vibrationPanel");
            this.vibrationPanel.Name = "vibrationPanel";
            this.speedLabelToolTip.SetToolTip(this.vibrationPanel, resources.GetString("vibrationPanel.ToolTip"));
            this.toolTip.SetToolTip(this.vibrationPanel, resources.GetString("vibrationPanel.ToolTip1"));
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.bluetoothButton);
            this.Controls.Add(this.options);
            this.Controls.Add(this.vibrationPanel);
            this.Controls.Add(this.aboutButton);
            this.Controls.Add(this.activeViewTab);
            this.Controls.Add(this.runner);
            this.Controls.Add(this.comSelector);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.portLab);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.Name = "MainView";
            this.speedLabelToolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip1"));
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainView_FormClosed);
            this.Load += new System.EventHandler(this.MainView_Load);
            this.manualTab.ResumeLayout(false);
            this.activeViewTab.ResumeLayout(false);
            this.patternTab.ResumeLayout(false);
            this.sequenceTab.ResumeLayout(false);
            this.soundTab.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }


        #endregion

        private System.Windows.Forms.Label portLab;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox runner;
        private System.Windows.Forms.TabPage manualTab;
        private System.Windows.Forms.TabControl activeViewTab;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.ComboBox comSelector;
        private System.Windows.Forms.Button aboutButton;
        private System.Windows.Forms.ToolTip speedLabelToolTip;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private ManualTabContent manualTabContent;
        private System.Windows.Forms.TabPage patternTab;
        private PatternTabContent patternTabContent;
        private System.Windows.Forms.TabPage sequenceTab;
        private SequenceTabContent sequenceTabContent;
        private System.Windows.Forms.TabPage soundTab;
        private SoundTabContent soundTabContent;
        private int dummy;
        private System.Windows.Forms.Panel vibrationPanel;
        private System.Windows.Forms.Button options;
        private System.Windows.Forms.Button bluetoothButton;
    }
}
