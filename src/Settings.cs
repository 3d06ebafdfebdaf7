/*
 * Writes the ports in comBox to one XML file and reads them back as ComPort records, which
 * FormMain_Load turns into ports again. Each Save rewrites the whole file from the current list,
 * so a port missing from comBox drops out of it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Lorrevio
{
    /// <summary>
    /// The saved ports: one ComPort record a port, in an XML file in the Lorrevio folder under
    /// the user's application data.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// The file is per user and the same for every Settings instance.
        /// </summary>
        string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Lorrevio", "Settings.xml");

        public void Save(List<ComboxUI> comBox)
        {
            List<ComPort> ports = new List<ComPort>();

            foreach (ComboxUI combox in comBox)
            {
                FormSettings fSettings = combox.fSettings;

                // The nickname, the IP address and extConfig come from the dialog's controls, so
                // the IP is stored as typed; every other value comes from the dialog's fields.
                ports.Add(new ComPort
                {
                    portName = combox.ftvspcPort.PortName,
                    nickname = fSettings.textBoxNickname.Text,
                    ipAddress = fSettings.textBoxIp.Text,
                    port = fSettings.port,
                    parity = fSettings.parity,
                    baudrate = fSettings.baudrate,
                    stopbits = fSettings.stopbits,
                    databits = fSettings.databits,
                    flowControl = fSettings.flowControl,
                    extConfig = fSettings.checkBoxGetConfig.Checked,
                    modoConn = fSettings.modoConn
                });
            }

            // This does nothing when the folder already exists; the first save needs it, or
            // StreamWriter could not create the file.
            Directory.CreateDirectory(Path.GetDirectoryName(file));

            using (StreamWriter sw = new StreamWriter(file))
            {
                new XmlSerializer(typeof(List<ComPort>)).Serialize(sw, ports);
            }
        }

        /// <summary>
        /// No file means no ports.
        /// </summary>
        public List<ComPort> Load()
        {
            if (!File.Exists(file))
                return new List<ComPort>();

            using (StreamReader sr = new StreamReader(file))
            {
                // A file that does not hold a valid list of ComPort makes Deserialize throw, and
                // the exception passes out of Load to its caller.
                return (List<ComPort>)new XmlSerializer(typeof(List<ComPort>)).Deserialize(sr);
            }
        }
    }
}
