/*
 * Edits options that are read from StoredSettings.INSTANCE, with each accepted change written back
 * and saved at once rather than on close. Update must run before the dialog is used, since it
 * supplies the main view and connection manager the handlers call and loads the remote device
 * list. Adding or removing a remote device changes both the list held here and the list box, then
 * writes the whole list back. Verbinden hands the selected entry to the connection manager.
 */
namespace WelviTor.win
{
    using AlnoVex;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Options dialog: COM port list on or off, control from the network on a local port with a
    /// password, and the remote devices (name, host, port, password) to connect to. Everything is
    /// kept in StoredSettings.
    /// </summary>
    public class Settings : Form
    {
        private MainView mainView;
        private ConnectionManager connectionManager;
        private List<IPConnector> remoteDevices;
        private CheckBox showComPorts;
        private GroupBox localGroup;
        private TextBox localPort;
        private TextBox localPassword;
        private CheckBox internetControl;
        private GroupBox remoteGroup;
        private ListBox remoteList;
        private TextBox remoteName;
        private TextBox remoteHost;
        private TextBox remotePort;
        private TextBox remotePassword;
        private Button addRemote;
        private Button removeRemote;
        private Button connectRemote;
        private Button close;

        public Settings()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// mainView is assigned first because setting showComPorts.Checked can fire its handler,
        /// which calls mainView. The check box and local fields are refreshed on every call, but
        /// the remote list is loaded only on the first, so reopening the dialog does not add the
        /// entries twice.
        /// </summary>
        public void Update(MainView mainView, ConnectionManager connectionManager)
        {
            this.mainView = mainView;
            this.connectionManager = connectionManager;
            this.showComPorts.Checked = StoredSettings.INSTANCE.ShowComPorts;
            this.localPort.Text = StoredSettings.INSTANCE.LocalPort;
            this.localPassword.Text = StoredSettings.INSTANCE.LocalPassword;
            if (this.remoteDevices == null)
            {
                this.remoteDevices = StoredSettings.INSTANCE.IPConnectors;
                this.remoteList.Items.AddRange(this.remoteDevices.ToArray());
            }
        }

        /// <summary>
        /// Saves at once and applies the visibility to the main view without waiting for the dialog
        /// to close.
        /// </summary>
        private void showComPorts_CheckedChanged(object sender, EventArgs e)
        {
            StoredSettings.INSTANCE.ShowComPorts = this.showComPorts.Checked;
            StoredSettings.INSTANCE.Save();
            this.mainView.SetComPortVisibility(this.showComPorts.Checked);
        }

        /// <summary>
        /// Checking the box starts listening only when the port text parses as an integer.
        /// Otherwise the box is unchecked again, which re-enters this handler through the else
        /// branch and calls stopListening.
        /// </summary>
        private void internetControl_CheckedChanged(object sender, EventArgs e)
        {
            if (this.internetControl.Checked)
            {
                int port;
                if (!int.TryParse(this.localPort.Text, out port))
                {
                    MessageBox.Show("Ungültiger Port: " + this.localPort.Text, "Optionen");
                    this.internetControl.Checked = false;
                    return;
                }
                // Port and password are stored only when listening starts, so text edited without
                // checking the box is not saved.
                StoredSettings.INSTANCE.LocalPort = this.localPort.Text;
                StoredSettings.INSTANCE.LocalPassword = this.localPassword.Text;
                StoredSettings.INSTANCE.Save();
                this.mainView.startListening(port, this.localPassword.Text);
            }
            else
            {
                this.mainView.stopListening();
            }
            // Locks the fields while listening, so the port and password shown are the ones in
            // use.
            this.localPort.Enabled = this.localPassword.Enabled = !this.internetControl.Checked;
        }

        private void addRemote_Click(object sender, EventArgs e)
        {
            int port;
            // Name and address must be non-empty and the port an integer, while the password may
            // be empty.
            if (this.remoteName.Text.Length == 0 || this.remoteHost.Text.Length == 0 || !int.TryParse(this.remotePort.Text, out port))
            {
                MessageBox.Show("Bitte Name, Adresse und Port angeben.", "Optionen");
                return;
            }
            IPConnector device = new IPConnector(this.remoteName.Text, this.remoteHost.Text, port, this.remotePassword.Text);
            this.remoteDevices.Add(device);
            this.remoteList.Items.Add(device);
            this.storeRemoteDevices();
        }

        private void removeRemote_Click(object sender, EventArgs e)
        {
            IPConnector device = (IPConnector)this.remoteList.SelectedItem;
            if (device != null)
            {
                this.remoteDevices.Remove(device);
                this.remoteList.Items.Remove(device);
                this.storeRemoteDevices();
            }
        }

        private void connectRemote_Click(object sender, EventArgs e)
        {
            if (this.remoteList.SelectedItem != null)
            {
                this.connectionManager.AddConnection((IPConnector)this.remoteList.SelectedItem);
            }
        }

        private void storeRemoteDevices()
        {
            // Assigns the list held here, the one taken from IPConnectors in Update, and saves.
            StoredSettings.INSTANCE.IPConnectors = this.remoteDevices;
            StoredSettings.INSTANCE.Save();
        }

        /// <summary>
        /// Places a label at x 220, 3 px lower so its text lines up, and a text box at x 290 on the
        /// same row. Both are added to parent and the box is returned.
        /// </summary>
        private static TextBox Field(Control parent, string label, int y, int width)
        {
            Label text = new Label();
            text.Location = new Point(220, y + 3);
            text.Size = new Size(65, 16);
            text.Text = label;
            TextBox box = new TextBox();
            box.Location = new Point(290, y);
            box.Size = new Size(width, 20);
            parent.Controls.Add(text);
            parent.Controls.Add(box);
            return box;
        }

        /// <summary>
        /// Builds a 100 by 26 button at x, y, adds it to parent and returns it. A null click
        /// handler, as for Schließen, adds no handler.
        /// </summary>
        private static Button Knob(Control parent, string text, int x, int y, EventHandler click)
        {
            Button button = new Button();
            button.Location = new Point(x, y);
            button.Size = new Size(100, 26);
            button.Text = text;
            button.Click += click;
            parent.Controls.Add(button);
            return button;
        }

        private void InitializeComponent()
        {
            this.showComPorts = new CheckBox();
            this.localGroup = new GroupBox();
            this.internetControl = new CheckBox();
            this.remoteGroup = new GroupBox();
            this.remoteList = new ListBox();
            this.SuspendLayout();
            this.showComPorts.Location = new Point(12, 10);
            this.showComPorts.Size = new Size(300, 22);
            this.showComPorts.Text = "COM-Ports anzeigen";
            this.showComPorts.CheckedChanged += new EventHandler(this.showComPorts_CheckedChanged);
            // 
            // localGroup
            // 
            this.localGroup.Location = new Point(12, 38);
            this.localGroup.Size = new Size(436, 80);
            this.localGroup.Text = "Steuerung aus dem Netzwerk";
            this.internetControl.Location = new Point(10, 22);
            this.internetControl.Size = new Size(200, 22);
            this.internetControl.Text = "erlauben";
            this.internetControl.CheckedChanged += new EventHandler(this.internetControl_CheckedChanged);
            this.localGroup.Controls.Add(this.internetControl);
            this.localPort = Field(this.localGroup, "Port", 20, 130);
            this.localPassword = Field(this.localGroup, "Passwort", 48, 130);
            this.localPassword.PasswordChar = '*';
            // 
            // remoteGroup
            // 
            this.remoteGroup.Location = new Point(12, 126);
            this.remoteGroup.Size = new Size(436, 196);
            this.remoteGroup.Text = "Entfernte Geräte";
            this.remoteList.Location = new Point(10, 20);
            this.remoteList.Size = new Size(200, 134);
            this.remoteGroup.Controls.Add(this.remoteList);
            this.remoteName = Field(this.remoteGroup, "Name", 20, 130);
            this.remoteHost = Field(this.remoteGroup, "Adresse", 48, 130);
            this.remotePort = Field(this.remoteGroup, "Port", 76, 130);
            this.remotePassword = Field(this.remoteGroup, "Passwort", 104, 130);
            this.remotePassword.PasswordChar = '*';
            this.addRemote = Knob(this.remoteGroup, "Hinzufügen", 320, 132, new EventHandler(this.addRemote_Click));
            this.removeRemote = Knob(this.remoteGroup, "Entfernen", 10, 160, new EventHandler(this.removeRemote_Click));
            this.connectRemote = Knob(this.remoteGroup, "Verbinden", 116, 160, new EventHandler(this.connectRemote_Click));
            // 
            // Settings
            // 
            this.close = Knob(this, "Schließen", 348, 332, null);
            this.close.DialogResult = DialogResult.OK;
            this.AcceptButton = this.close;
            this.ClientSize = new Size(460, 370);
            this.Controls.Add(this.showComPorts);
            this.Controls.Add(this.localGroup);
            this.Controls.Add(this.remoteGroup);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "Settings";
            this.Text = "Optionen";
            this.ResumeLayout(false);
        }
    }
}
