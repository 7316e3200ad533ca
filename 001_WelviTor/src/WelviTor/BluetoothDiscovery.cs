/*
 * Once the dialog has loaded, it fills a list with every device the Windows device enumeration
 * reports, each wrapped in a BluetoothDeviceDisplay. Picking an entry stores it in selected and
 * enables the connect button. That button's OK result tells the caller to read selected.
 */
namespace WelviTor
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Windows.Devices.Enumeration;

    /// <summary>
    /// Device search: lists the devices that the Windows device enumeration reports; OK keeps the
    /// chosen one in selected.
    /// </summary>
    public class BluetoothDiscovery : Form
    {
        public BluetoothDeviceDisplay selected;
        private ListBox devices;
        private Button ok;
        private Button cancel;

        public BluetoothDiscovery()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Runs on Load. FindAllAsync without a selector returns devices of every kind, not only
        /// Bluetooth ones.
        /// </summary>
        private async void BluetoothDiscovery_Load(object sender, EventArgs e)
        {
            foreach (DeviceInformation info in await DeviceInformation.FindAllAsync())
            {
                this.devices.Items.Add(new BluetoothDeviceDisplay(info));
            }
        }

        private void devices_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.selected = (BluetoothDeviceDisplay)this.devices.SelectedItem;
            this.ok.Enabled = this.selected != null;
        }

        private void InitializeComponent()
        {
            this.devices = new ListBox();
            this.ok = new Button();
            this.cancel = new Button();
            this.SuspendLayout();
            this.devices.Location = new Point(12, 12);
            this.devices.Size = new Size(296, 160);
            this.devices.SelectedIndexChanged += new EventHandler(this.devices_SelectedIndexChanged);
            this.ok.DialogResult = DialogResult.OK;
            this.ok.Enabled = false;
            this.ok.Location = new Point(152, 180);
            this.ok.Size = new Size(75, 26);
            this.ok.Text = "Verbinden";
            this.cancel.DialogResult = DialogResult.Cancel;
            this.cancel.Location = new Point(233, 180);
            this.cancel.Size = new Size(75, 26);
            this.cancel.Text = "Abbrechen";
            this.AcceptButton = this.ok;
            this.CancelButton = this.cancel;
            this.ClientSize = new Size(320, 218);
            this.Controls.Add(this.devices);
            this.Controls.Add(this.ok);
            this.Controls.Add(this.cancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "BluetoothDiscovery";
            this.Text = "Bluetooth-Geräte";
            this.Load += new EventHandler(this.BluetoothDiscovery_Load);
            this.ResumeLayout(false);
        }
    }
}
