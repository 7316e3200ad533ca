/*
 * Keeps one active Connector for the program and turns each connection attempt into a status
 * callback. updateComPorts builds the list of connectors to choose from, using either files in a
 * directory or the system's serial port names. It reuses matching serial connectors, appends a
 * placeholder entry, and picks an index from detection or from the stored port name. AddConnection
 * is called on a selection: it stores the chosen port, switches to it through SetConnection and
 * saves the settings, and it does nothing while updateComPorts runs. The other methods forward to
 * the active connector and return a fallback (null, 0, false or the placeholder label) when there
 * is none.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;

namespace AlnoVex
{
    public class ConnectionManager
    {
        /// <summary>
        /// Receives each result of SetConnection; abort is true for the two failure states and
        /// false when the connector opened.
        /// </summary>
        public delegate void ErrorDelegate(ErrorStatus message, String port, bool abort);

        public enum ErrorStatus
        {
            STATUS_OK_UNKNOWN, STATUS_OK_CONTROL_RECOGNIZED, STATUS_PORT_OPEN_ISSUES, STATUS_UNAVAILABLE
        };
        /// <summary>
        /// Static, so every ConnectionManager instance shares and replaces the same active
        /// connector.
        /// </summary>
        private static Connector connector;
        private ErrorDelegate errorDelegate;
        /// <summary>
        /// Set for the whole of updateComPorts so that AddConnection ignores the selection changes
        /// caused by the list rebuild.
        /// </summary>
        private bool updatingPorts;
        /// <summary>
        /// When prefix is non-empty, updateComPorts lists files in that directory instead of serial
        /// port names, filtered by pattern if pattern is non-empty.
        /// </summary>
        private String prefix;
        private String pattern;

        public ConnectionManager(ErrorDelegate errorDelegate, String prefix, String pattern)
        {
            this.errorDelegate = errorDelegate;
            this.prefix = prefix;
            this.pattern = pattern;
        }

        public void Write(String value)
        {
            if (connector != null)
            {
                connector.Write(value);
            }
        }

        public String Read(char key)
        {
            if (connector != null)
            {
                return connector.Read(key);
            }
            return null;
        }

        public void SetSpeed(int speed)
        {
            if (connector != null)
            {
                connector.setSpeed(speed);
            }
        }

        /// <summary>
        /// The int speed is cast to byte, so only its low eight bits survive; an invalid connector
        /// reports 0.
        /// </summary>
        public byte GetSpeed()
        {
            if (connector != null && connector.valid())
            {
                return (byte)connector.getSpeed();
            }
            return 0;
        }

        public bool writeFlash(byte p)
        {
            if (connector != null)
            {
                return connector.writeFlash(p);
            }
            return false;
        }

        /// <summary>
        /// The old connector is closed before the new one is assigned, even when the new one is
        /// null. The reported port name comes from the stored settings, not from selected, so
        /// callers update StoredSettings.Port first, as AddConnection does.
        /// </summary>
        public void SetConnection(Connector selected)
        {
            if (connector != null)
            {
                connector.Close();
            }
            string port = "N/A";
            if (StoredSettings.INSTANCE != null)
            {
                port = StoredSettings.INSTANCE.Port;
            }
            connector = selected;
            if (connector == null)
            {
                // A null selection is reported as a port problem, with abort set.
                errorDelegate.Invoke(ErrorStatus.STATUS_PORT_OPEN_ISSUES, port, true);
            }
            else if (connector.connect())
            {
                // Once open, the connector is reported as recognized if the device answered its
                // identification, and otherwise as open but of unknown kind.
                if (connector.IsDetected())
                {
                    errorDelegate.Invoke(ErrorStatus.STATUS_OK_CONTROL_RECOGNIZED, port, false);
                }
                else
                {
                    errorDelegate.Invoke(ErrorStatus.STATUS_OK_UNKNOWN, port, false);
                }
            }
            else
            {
                errorDelegate.Invoke(ErrorStatus.STATUS_UNAVAILABLE, port, true);
            }
            Console.WriteLine("Got port" + port);
        }

        /// <summary>
        /// Returns the new list and, through selectedIndex, the entry to select. Existing
        /// connectors are carried over only when they are serial and their ToString equals one of
        /// the listed port names; no other existing connector ends up in the returned list.
        /// </summary>
        public List<Connector> updateComPorts(Connector[] existingConnections, out int selectedIndex)
        {
            selectedIndex = -1;
            List<Connector> conList = new List<Connector>();
            updatingPorts = true;
            String[] strPorts = null;
            // strPorts is always null here, so the list is always rebuilt from the directory or
            // from the port names.
            if (strPorts == null || strPorts.Length == 0)
            {
                if (prefix != null && prefix.Length > 0)
                {
                    if (pattern != null && pattern.Length > 0)
                    {
                        // Directory.GetFiles returns full paths, and these become the connector
                        // names.
                        strPorts = Directory.GetFiles(prefix, pattern);
                    }
                    else
                    {
                        strPorts = Directory.GetFiles(prefix);
                    }
                }
                else
                {
                    strPorts = SerialPort.GetPortNames();
                    // strip trailing characters after the port number
                    if (strPorts != null)
                    {
                        for (int i = 0; i < strPorts.Length; i++)
                        {
                            String name = strPorts[i];
                            // Names that start with "com" lose any trailing non-digit characters,
                            // so "COM3x" becomes "COM3"; other names stay unchanged.
                            if (name.StartsWith("com", System.StringComparison.InvariantCultureIgnoreCase))
                            {
                                int lastDigit = name.Length - 1;
                                //find last digit
                                for (; !Char.IsDigit(name[lastDigit]); --lastDigit)
                                    ;

                                strPorts[i] = name.Substring(0, lastDigit + 1);
                            }
                        }
                    }
                }
            }
            if (strPorts != null && strPorts.Length > 0)
            {
                if (existingConnections != null)
                {
                    foreach (Connector c in existingConnections)
                    {
                        if (c.getConnType() == Connector.ConnectionType.TYPE_SERIAL)
                        {
                            for (int i = 0; i < strPorts.Length; i++)
                            {
                                // A matched port name is set to null so that the loop below does
                                // not create a second connector for it.
                                if (strPorts[i] != null && strPorts[i].Equals(c.ToString()))
                                {
                                    //mark as already in list, no need to add again
                                    strPorts[i] = null;
                                    conList.Add(c);
                                }
                            }
                        }
                    }
                }
                existingConnections = null;
                foreach (String str in strPorts)
                {
                    if (str != null)
                    {
                        // Each remaining port gets a new SerialConnector, whose constructor opens
                        // the port and queries it, so each port can take half a second or more.
                        SerialConnector c = new SerialConnector(str);
                        conList.Add(c);
                    }
                }
            }
            else
            {
                foreach (Connector c in conList)
                {
                    if (c.getConnType() == Connector.ConnectionType.TYPE_SERIAL)
                    {
                        conList.Remove(c);
                    }

                }
            }
            bool dummyExists = false;
            foreach (Connector c in conList)
            {
                if (c.getConnType() == Connector.ConnectionType.TYPE_DUMMY)
                {
                    dummyExists = true;
                }
            }
            // A placeholder entry is appended whenever no dummy connector is present, so the list
            // is never empty.
            if (!dummyExists)
            {
                conList.Add(new Dummy("Nicht verbunden"));
            }
            bool detectedDalbetorSaveFoundBefore = false;
            // The loop does not stop at the first hit: the last detected connector wins, and its
            // name is stored as the port.
            foreach (Connector c in conList)
            {
                if (c.IsDetected())
                {
                    detectedDalbetorSaveFoundBefore = true;
                    selectedIndex = conList.IndexOf(c);
                    StoredSettings.INSTANCE.Port = c.ToString();
                }
            }
            // With no detected device, the stored port name is compared with each entry's
            // ToString; here too the last match wins.
            if (!detectedDalbetorSaveFoundBefore)
            {
                string lastSelectedItem = StoredSettings.INSTANCE.Port;
                if (lastSelectedItem != null)
                {
                    for (int i = 0; i < conList.Count; i++)
                    {
                        if (lastSelectedItem.Equals(conList[i].ToString()))
                        {
                            selectedIndex = i;
                            detectedDalbetorSaveFoundBefore = true;
                        }
                    }
                }
            }
            // The fallback is the last entry. For example, ports COM1 and COM3 plus the appended
            // placeholder, with no stored match, give index 2, which is the placeholder.
            if (!detectedDalbetorSaveFoundBefore)
            {
                selectedIndex = conList.Count - 1;
            }
            updatingPorts = false;
            return conList;
        }

        public bool connectorSupportsFlashing()
        {
            if (connector != null && connector.supportsFlashing())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The selection's name is stored as the port for every type except TYPE_32_FEET, so
        /// SetConnection reports it and a later updateComPorts preselects it. The settings are
        /// saved after connecting.
        /// </summary>
        public void AddConnection(Connector selected)
        {
            if (!updatingPorts)
            {
                // ignore empty selections on item clear or when the list is updated
                if (selected != null && selected.getConnType() != Connector.ConnectionType.TYPE_32_FEET)
                {
                    StoredSettings.INSTANCE.Port = selected.ToString();
                }
                SetConnection(selected);
                StoredSettings.INSTANCE.Save();
            }
        }

        public void CloseActive()
        {
            if (connector != null)
            {
                connector.Close();
            }
        }

        /// <summary>
        /// The fallback text is the same label updateComPorts gives the placeholder entry.
        /// </summary>
        public String GetName()
        {
            if (connector != null)
            {
                return connector.name;
            }
            return "Nicht verbunden";
        }
    }
}
