/*
 * Main window that ties the four tab views to a ConnectionManager, which carries speed values to
 * the connected device. The constructor loads settings, opens the connection chosen in the port
 * selector, hands itself to the tab contents and starts a timer that scrolls a graph of the
 * current speed. The start/stop checkbox passes its state to the TabContent of the selected tab;
 * switching tabs, opening options or picking a Bluetooth device stops that content and sets the
 * speed to zero. A background thread can accept password-checked speed commands over TCP, and the
 * last Bluetooth device is reconnected when the form loads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;
using AlnoVex;
using WelviTor.win;
using Windows.Devices.Enumeration;
using Windows.Devices.Bluetooth;
using AlnoVex.connector;
using System.Net.Sockets;
using System.IO;
using System.Net;
using System.Threading;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Storage.Streams;
using AlnoVex.audio;
using System.Threading.Tasks;
using System.Linq;

namespace WelviTor
{
    public partial class MainView : Form, UICallBackInterface
    {
        /// <summary>
        /// hold connection to DalbetorCol
        /// </summary>
        ConnectionManager connectionManager = null;
        /// <summary>
        /// Modal progress dialog for flash writing; it is created anew by
        /// SequenceWritingFlashProgress, and the close and increment calls use that instance.
        /// </summary>
        WaitProgress flashWait;
        /// <summary>
        /// Settings dialog, built the first time options are opened and reused after that.
        /// </summary>
        win.Settings sett;
        /// <summary>
        /// Assigned at the end of the constructor, so MainViewStartStop_CheckedChanged can tell
        /// whether construction has finished.
        /// </summary>
        public static MainView staticRef;
         const string start = "Start";
         const string stop = "Stop";
        System.Threading.Timer animationTimer;
        /// <summary>
        /// One byte per pixel column of vibrationPanel, oldest value at index 0 and newest at the
        /// end; reallocated whenever the panel width changes.
        /// </summary>
        byte[] speedTicks;
        public Thread workerThread;
        /// <summary>
        /// Port and password are stored here before the worker thread starts, because socketWorker
        /// reads them from these fields rather than taking parameters.
        /// </summary>
        private int portValue;
        private string passwordString;
        private Socket listenSocket;
        /// <summary>
        /// Loop flag for socketWorker; cleared by stopListening so the accept loop ends once the
        /// listening socket is closed.
        /// </summary>
        private bool ipRunning = true;


        public MainView()
        {
            // Settings must be initialised before InitializeComponent and the connection setup,
            // since later steps read StoredSettings.INSTANCE.
            StoredSettings.Init(Properties.Settings.Default);
            InitializeComponent();
            // MainViewSetError is handed over as the callback that reports connection status back
            // to this form.
            connectionManager = new ConnectionManager(MainViewSetError, null, null);
            connectionManager.SetConnection((Connector)comSelector.SelectedItem);

            manualTabContent.setMainView(this);
            sequenceTabContent.setMainView(this);
            // A negative return from the sound tab removes that tab and shows an error, so the
            // remaining tabs still work without sound.
            if(soundTabContent.setMainView(this)<0)
            {
                //something wrong lets remove the sound component:
                activeViewTab.Controls.Remove(soundTab);
                MessageBox.Show(Properties.Resources.SOUND_ERROR_MESSAGE, Properties.Resources.SOUND_ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }

            runner.Text = start;
            // The designer leaves the box checked, so this raises CheckedChanged; staticRef is
            // still null at this point, so the handler returns without starting any tab.
            runner.Checked = false;

            staticRef = this;
            SetComPortVisibility(false);

            // Due time and period of -1 create the timer disabled; Change(50, 50) then fires the
            // first tick after 50 ms and every 50 ms after that.
            animationTimer = new System.Threading.Timer(TimerCallbackMethod, this, -1, -1);
            animationTimer.Change(50, 50);
        }

        public void SetComPortVisibility(bool p)
        {
            comSelector.Visible = p;
            portLab.Visible = p;
        }

        /// <summary>
        /// Runs on a timer thread every 50 ms: it clears the panel, shifts every stored value one
        /// column left, appends the current speed from connectionManager on the right and fills the
        /// outline as one path. Bar height is speed * height / 15; for a 60-pixel panel, a speed of
        /// 5 gives a 20-pixel bar and 15 fills the whole height.
        /// </summary>
        protected void TimerCallbackMethod(object thisObject)
        {
            //draw
            Graphics g = vibrationPanel.CreateGraphics();
            int gHeight = vibrationPanel.Height;
            int gTickHeight = gHeight / 15;
            g.FillRectangle(Brushes.BlanchedAlmond, 0, 0, vibrationPanel.Width, gHeight);
            //resize if nessesary
            if (speedTicks == null || speedTicks.Length != vibrationPanel.Width)
            {
                speedTicks = new byte[vibrationPanel.Width];
            }
            //get & shift vertical axis
            GraphicsPath gp = new GraphicsPath();
            int gx = 0;
            int gy = gHeight;
            int h = speedTicks[0] * gHeight / 15;
            // Column 0 is drawn from the bottom edge; each later segment starts at the previous
            // bar's top (gy), so the path traces a stepped outline.
            gp.AddLine(gx, gy, gx, gHeight - h);

            gx++;
            for (int i = 1; i <= speedTicks.Length - 1; i++)
            {
                speedTicks[i - 1] = speedTicks[i];
                h = speedTicks[i] * gHeight / 15;
                gp.AddLine(gx, gy, gx, gHeight - h);
                gx++;
                gy = gHeight - h;
            }

            speedTicks[speedTicks.Length - 1] = connectionManager.GetSpeed();
            h = speedTicks[speedTicks.Length - 1] * gHeight / 15;
            gp.AddLine(gx, gy, gx, gHeight - h);
            gx++;
            // Closes the path back down to the bottom edge after the newest column so FillPath
            // fills the area below the curve.
            gp.AddLine(gx, gy, gx, gHeight);

            g.FillPath(Brushes.Chartreuse, gp);
            gp.Dispose();
            g.Dispose();
        }


        private void MainView_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The listener is stopped first so no remote command can set a new speed after the
            // hardware has been set to zero below.
            stopListening();
            //Finally Stop Hardware
            animationTimer.Dispose();
            patternTabContent.changeRunning(false);
            sequenceTabContent.changeRunning(false);
            soundTabContent.changeRunning(false);
            connectionManager.SetSpeed(0);
            //save configuration
            StoredSettings.INSTANCE.Save();
        }

        /// <summary>
        /// Turns a connection status into a localized message shown as the tooltip of the speed
        /// graph. Statuses without a case leave the tooltip empty.
        /// </summary>
        public void MainViewSetError(ConnectionManager.ErrorStatus status, string port, bool showRed)
        {
            string errMsg = "";
            switch(status)
            {
                case ConnectionManager.ErrorStatus.STATUS_PORT_OPEN_ISSUES:
                    errMsg = string.Format(Properties.Resources.CONNECTION_STATUS_PORT_OPEN_ISSUES, port);
                    break;
                case ConnectionManager.ErrorStatus.STATUS_UNAVAILABLE:
                    errMsg = string.Format(Properties.Resources.CONNECTION_STATUS_UNAVAILABLE, port);
                    break;
                case ConnectionManager.ErrorStatus.STATUS_OK_CONTROL_RECOGNIZED:
                    errMsg = Properties.Resources.CONNECTION_STATUS_CONTROL_RECOGNIZED;
                    break;
                case ConnectionManager.ErrorStatus.STATUS_OK_UNKNOWN:
                    errMsg = Properties.Resources.CONNECTION_OK;
                    break;
            }
            speedLabelToolTip.SetToolTip(vibrationPanel,errMsg);
        }

        public void SetSpeed(int speed)
        {
            connectionManager.SetSpeed(speed);
        }

        private void MainViewStartStop_CheckedChanged(object sender, EventArgs e)
        {
            // Guards against the event raised from inside the constructor, before the tab contents
            // are ready.
            if (staticRef == null)
                return;
            bool newStatus = runner.Checked;
            //determine active tab and call methods accordenly
            TabContent contentToUse = GetContentForActiveTab();

            if (contentToUse != null)
                contentToUse.changeRunning(newStatus);
            // Stopping also forces speed 0, so the device does not keep the last speed set by the
            // tab content.
            if (newStatus)
            {
                runner.Text = stop;
            }
            else
            {
                SetSpeed(0);
                runner.Text = start;
            }
        }

        /// <summary>
        /// Any tab change stops playback and sets the speed to zero; unchecking runner raises
        /// CheckedChanged, which resets the label. Exceptions from focus and redraw are ignored,
        /// and the tab control is invalidated in either case.
        /// </summary>
        private void MainViewTab_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                activeViewTab.SelectedTab.Focus();
                Invalidate(true);
                Refresh();
                SetSpeed(0);
                runner.Checked = false;
                activeViewTab.Invalidate();
            }
            catch (Exception)
            {

            }
            activeViewTab.Invalidate();
        }

        /// <summary>
        /// When writing fails, the error box is shown through Invoke on the form's thread and false
        /// is returned to the caller.
        /// </summary>
        public bool SequenceWriteFlash(byte p)
        {
            if (!connectionManager.writeFlash(p))
            {
                Invoke(new MethodInvoker(delegate { MessageBox.Show(Properties.Resources.SEQUENCE_WRITE_ERROR, Properties.Resources.SEQUENCE_WRITE_TITLE, MessageBoxButtons.OK); }));
                return false;
            }
            return true;
        }

        public void SetSequenceDuration(int p)
        {
            sequenceTabContent.setSequenceDuration(p);
        }
        /// <summary>
        /// ShowDialog blocks the calling thread until the dialog is closed, which happens through
        /// SequenceCloseWritingFlashWait.
        /// </summary>
        public void SequenceWritingFlashProgress(int amount)
        {
            flashWait = new WaitProgress();
            flashWait.init(amount);
            flashWait.ShowDialog(this);
        }
        public void sequenceCloseFlashWait()
        {
            flashWait.Close();
        }
        public void SequenceCloseWritingFlashWait()
        {
            // BeginInvoke runs the close on the dialog's own thread and returns immediately.
            flashWait.BeginInvoke(new SequenceCloseFlashWaitCallback(sequenceCloseFlashWait));
        }
        public delegate void SequenceCloseFlashWaitCallback();
        public void incrementProgressExecute()
        {
            flashWait.increment();
        }
        public void IncrementProgress()
        {
            // Increments are dropped while the dialog is not shown.
            if (flashWait.Visible)
                flashWait.BeginInvoke(new incrementProgressCallback(incrementProgressExecute));
        }
        public delegate void incrementProgressCallback();
        private void beendenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void comSelector_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void about_Click(object sender, EventArgs e)
        {
            AboutDalbetor abt = new AboutDalbetor();
            abt.ShowDialog(this);
        }

        public delegate void MainViewSetSpeedLabelCallback(string label);

        /// <summary>
        /// Refreshes the port list each time it opens: current items are copied out, the list is
        /// cleared, ConnectionManager returns the updated list and the index to select. Setting
        /// SelectedItem raises SelectedValueChanged, which passes that connector to
        /// connectionManager.
        /// </summary>
        private void comSelector_DropDown(object sender, EventArgs e)
        {
            Connector[] comSave = new Connector[comSelector.Items.Count];
            comSelector.Items.CopyTo(comSave, 0);

            comSelector.Items.Clear();

            int index = -1;
            List<Connector> ports = connectionManager.updateComPorts(comSave, out index);
            comSelector.Items.AddRange(ports.ToArray());
            comSelector.SelectedItem = ports[index];
        }

        private void activeViewTab_Selecting(object sender, TabControlCancelEventArgs e)
        {
           
        }

        /// <summary>
        /// stop ou off, when wo switch tab
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void activeViewTab_Deselected(object sender, TabControlEventArgs e)
        {
            // Stops whatever content GetContentForActiveTab returns; the arguments are not read,
            // so options_Click calls this with nulls.
            TabContent contentToUse = GetContentForActiveTab();

            if (contentToUse != null)
                contentToUse.changeRunning(false);
            //Tab Colors do not get redrawn correctly on gnome.
            Invalidate(true);
        }

        /// <summary>
        /// Maps the selected TabPage to its content; returns null when no known tab matches, and
        /// callers check for that.
        /// </summary>
        private TabContent GetContentForActiveTab()
        {
            if(activeViewTab.SelectedTab == manualTab)
            {
                return manualTabContent;
            }
            if(activeViewTab.SelectedTab == patternTab)
            {
                return patternTabContent;
            }
            if(activeViewTab.SelectedTab == sequenceTab)
            {
                return sequenceTabContent;
            }
            if(activeViewTab.SelectedTab == soundTab)
            {
                return soundTabContent;
            }
            return null;
        }

        private void portLab_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Stops the active content and resets the start/stop control before showing the settings
        /// dialog, which is given this form and connectionManager through Update.
        /// </summary>
        private void options_Click(object sender, EventArgs e)
        {
            //dispose current view
            activeViewTab_Deselected(null, null);
            SetSpeed(0);
            runner.Text = start;
            runner.Checked = false;
            //settings construct if not present
            if (sett == null)
            {
                sett = new Settings();
            }
            sett.Update(this,connectionManager);
            sett.ShowDialog(this);
        }

        /// <summary>
        /// Closing the listening socket makes a blocked Accept throw inside socketWorker; the
        /// thread is then aborted and joined so it has ended before the reference is cleared.
        /// </summary>
        internal void stopListening()
        {
            ipRunning = false;
            if (workerThread != null)
            {
                if (listenSocket != null)
                    listenSocket.Close();
                workerThread.Abort();
                workerThread.Join();
            }
            workerThread = null;
        }

        internal void startListening(int port, string password)
        {
            // An existing worker is shut down the same way as in stopListening before a new one
            // starts with the new port and password.
            this.ipRunning = true;
            this.portValue = port;
            this.passwordString = password;
            if (workerThread != null)
            {
                if (listenSocket != null)
                    listenSocket.Close();
                workerThread.Abort();
                workerThread.Join();
            }
            workerThread = new Thread(socketWorker);
            workerThread.Start();
        }

        /// <summary>
        /// Binds to all IPv4 interfaces; if binding fails, the thread simply ends. Only one pending
        /// connection is queued. Each command on a connection is a length byte that must equal the
        /// password length, that many password bytes and then a speed byte. For password "ab" the
        /// bytes 2, 'a', 'b', 7 set speed 7; with an empty password the bytes 0, 7 do the same.
        /// </summary>
        private void socketWorker()
        {
            listenSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            IPEndPoint serverInfo = new IPEndPoint(IPAddress.Any, portValue);

            try
            {
                listenSocket.Bind(serverInfo);
            }
            catch (SocketException)
            {
                //port in use: no listening
                listenSocket.Close();
                return;
            }
            byte[] asciibase = Encoding.ASCII.GetBytes(passwordString);
            listenSocket.Listen(1);
            while (ipRunning)
            {
                byte[] asciiData = null;
                Socket connectionSocket = null;
                try
                {
                    connectionSocket = listenSocket.Accept();

                    Stream stream = new NetworkStream(connectionSocket, FileAccess.Read);
                    int recValue = 0;
                    // ReadByte returns -1 at the end of the stream, which ends this connection; a
                    // length or password mismatch throws, and the catch below closes the socket
                    // and waits for the next client.
                    while (recValue >= 0)
                    {
                        recValue = stream.ReadByte();

                        if (recValue >= 0)
                        {
                            if (recValue != asciibase.Length)//password length must match
                            {
                                throw new Exception("Password wrong");
                            }
                            if (recValue > 0)//password
                            {
                                if (asciiData == null || asciiData.Length < recValue)
                                {
                                    asciiData = new byte[recValue];
                                }
                                int readTotal = 0;
                                // Read may return fewer bytes than requested, so it loops until
                                // the full password has arrived; a read of zero means the client
                                // closed early and is treated as a wrong password.
                                while (readTotal < recValue)
                                {
                                    int readNow = stream.Read(asciiData, readTotal, recValue - readTotal);
                                    if (readNow <= 0)
                                    {
                                        throw new Exception("Password wrong");
                                    }
                                    readTotal += readNow;
                                }
                                //compare
                                for (int i = 0; i < recValue; i++)
                                {
                                    if (asciibase[i] != asciiData[i])
                                    {
                                        throw new Exception("Password wrong");
                                    }
                                }


                            }
                            recValue = stream.ReadByte();
                            //Store speed
                            connectionManager.SetSpeed(recValue);
                        }
                    }
                    connectionSocket.Close();

                }
                catch (Exception e)
                {
                    if (connectionSocket != null)
                        connectionSocket.Close();
                }
            }

        }

        private void comSelector_SelectedValueChanged(object sender, EventArgs e)
        {
            connectionManager.AddConnection((Connector)comSelector.SelectedItem);
        }

        private void internetControlCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Starts or stops the listener with the port and password from StoredSettings;
            // int.Parse throws if the stored port is not numeric.
            if (((CheckBox)sender).Checked)
                startListening(int.Parse(StoredSettings.INSTANCE.LocalPort), StoredSettings.INSTANCE.LocalPassword);
            else
                stopListening();
        }

        public bool connectorSupportsFlashing()
        {
            return this.connectionManager.connectorSupportsFlashing();
        }

        public void SetSoundMapping(List<PAMapper> pamap,int selected)
        {
            soundTabContent.SetSoundFormatsSupported(pamap, selected);
        }
        

        /// <summary>
        /// Stops the active tab and closes the current connection before letting the user choose a
        /// device. The chosen id is saved so MainView_Load can reconnect it at the next start, and
        /// connection errors are ignored.
        /// </summary>
        private async void bluetoothButton_ClickAsync(object sender, EventArgs e)
        {
            //stop
            GetContentForActiveTab().changeRunning(false);
            //close connection
            connectionManager.CloseActive();
            bluetoothButton.Text = "Bluetooth";
            //get bt device.
            BluetoothDiscovery btWindow = new BluetoothDiscovery();
            if (btWindow.ShowDialog() == DialogResult.OK)
            {
                BluetoothDeviceDisplay dev = btWindow.selected;
                //store
                StoredSettings.INSTANCE.BluetoothType = 0;
                StoredSettings.INSTANCE.BluetoothDevice = dev.Id;
                StoredSettings.INSTANCE.Save();

                try
                {
                    await LoadConnection(dev.Id);
                }
                catch (Exception ex)
                {

                }
            }
        }

        /// <summary>
        /// Builds a connector from a stored device id: the id prefix selects a BLE or classic
        /// connector. "BluetoothLE#" does not begin with "Bluetooth#", so at most one branch runs.
        /// Ids with neither prefix add nothing, and the method still returns true.
        /// </summary>
        async Task<bool> LoadConnection(string address)
        {
            var info = await DeviceInformation.CreateFromIdAsync(address);
            //check which connection it would be 
            Connector connection = null;
            if(info.Id.StartsWith("BluetoothLE#"))
            {
                //this may throw an exception if already in use.
                connection = await UWPBluetoothLEConnector.FromDeviceInfo(info);
            }
            if(info.Id.StartsWith("Bluetooth#"))
            {
                connection = await UWPBluetoothClassicConnector.FromDeviceInfo(info);
            }
            //add to connections
            if(connection !=null)
            {
                // The connector is identified before it is added; the button then shows the name
                // ConnectionManager reports.
                connection.ident();
                connectionManager.AddConnection(connection);
                bluetoothButton.Text = connectionManager.GetName();
            }
            return true;
        }

        public void RefreshView()
        {
            if(activeViewTab != null)
            {
                // Calls from other threads are re-posted to the UI thread and re-enter this method
                // there; only the sound tab is refreshed, and only while it is selected.
                if(activeViewTab.InvokeRequired)
                {
                    activeViewTab.BeginInvoke(new RefreshViewDelegate(RefreshView));
                    return;
                }
                
                if(activeViewTab.SelectedTab == soundTab)
                {
                    soundTabContent.RefreshView();
                }
            }
        }

        /// <summary>
        /// auto connect last known connection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void MainView_Load(object sender, EventArgs e)
        {
            try
            {
                // An empty stored id means no device was chosen yet, so nothing is connected; any
                // failure while reconnecting is ignored so the form still opens.
                string address = StoredSettings.INSTANCE.BluetoothDevice;
                if(!String.IsNullOrEmpty(address))
                {
                    await LoadConnection(address);
                }
            }
            catch (Exception ex)
            {

            }
        }
        public delegate void RefreshViewDelegate();
    }
}
