/*
 * Checks how ports are created, refused, renamed, removed and restored through the main window and
 * the settings dialog. Each test makes its own main window and verifies several things: the link
 * file under the ports folder, the tree node named by COM name with "nickname (COM)" as its text,
 * the panel control and the settings XML. The dialogs are modal, so every answer is set up with
 * WhenSettings, WhenOpen or WhenMessageBox before the click that opens them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Xml.Serialization;
using Lorrevio.Resources;
using Xunit;

namespace Lorrevio.Tests
{
    public class PortTests
    {
        [Fact]
        public void CreatePortAddsLinkNodePanelAndFile()
        {
            FormMain main = Ui.NewMain();

            Ui.WhenSettings("COM11", "dev", "127.0.0.1", 5011);
            // buttonCreate_Click blocks in the settings dialog that WhenSettings fills and
            // confirms.
            Ui.Call(main, "buttonCreate_Click", null, EventArgs.Empty);

            ComboxUI combox = main.comBox.Single();
            Assert.True(File.Exists(Ui.Link("COM11")));
            Assert.Equal("dev (COM11)", main.treeView.Nodes["COM11"].Text);
            Assert.Same(combox, main.panel.Controls[0]);
            // No parity is expected when the dialog leaves parity unchanged.
            Assert.Equal(Strings.Parity + ": " + Strings.NoParity, ((Label)Ui.Get(combox, "labelParity")).Text);
            Assert.Contains("<portName>COM11</portName>", File.ReadAllText(Ui.SettingsFile));
            main.Close();
        }

        [Fact]
        public void PortThatIsNotANumberOrOutOfRangeIsRefused()
        {
            FormMain main = Ui.NewMain();
            List<string> messages = new List<string>();

            Ui.WhenOpen<FormSettings>(f =>
            {
                f.listaCom.SelectedItem = "COM12";
                // Each value gets its own message box watcher, set up before OK, because the
                // message box blocks inside okButton_Click. "abc" is expected to fail as a value,
                // while 70000 and 0 are expected to fail the range check.
                foreach (string port in new[] { "abc", "70000", "0" })
                {
                    f.textBoxPort.Text = port;
                    Func<string> message = Ui.WhenMessageBox();
                    Ui.Call(f, "okButton_Click", null, EventArgs.Empty);
                    messages.Add(message());
                }
                f.textBoxPort.Text = "5012";
                f.textBoxIp.Text = "not an address";
                Func<string> address = Ui.WhenMessageBox();
                Ui.Call(f, "okButton_Click", null, EventArgs.Empty);
                // Only the presence of the address message is checked, not its text.
                messages.Add(address());
                // Closing the dialog instead of pressing OK leaves nothing to create. The checks
                // below confirm that no port, node or link appeared.
                f.Close();
            });
            Ui.Call(main, "buttonCreate_Click", null, EventArgs.Empty);

            Assert.Equal(new[] { Strings.InvalidPortValue, Strings.InvalidPortRange, Strings.InvalidPortRange }, messages.Take(3));
            Assert.NotNull(messages[3]);
            Assert.Empty(main.comBox);
            Assert.Empty(main.treeView.Nodes);
            Assert.False(File.Exists(Ui.Link("COM12")));
            main.Close();
        }

        [Fact]
        public void ChangingTheComNameReplacesThePort()
        {
            FormMain main = Ui.NewMain();
            ComboxUI combox = Ui.CreatePort(main, "COM13", 5013);

            Ui.WhenSettings("COM14", "renamed", "127.0.0.1", 5014);
            // Choosing another COM name in the port's own settings is expected to remove the old
            // link and update the node, labels and saved file in place.
            Ui.Call(combox, "configButton_Click", null, EventArgs.Empty);

            Assert.False(File.Exists(Ui.Link("COM13")));
            Assert.True(File.Exists(Ui.Link("COM14")));
            Assert.Equal("renamed (COM14)", main.treeView.Nodes.Cast<TreeNode>().Single().Text);
            Assert.Equal(Strings.Port + ": 5014", ((Label)Ui.Get(combox, "labelPort")).Text);
            string file = File.ReadAllText(Ui.SettingsFile);
            Assert.Contains("<portName>COM14</portName>", file);
            Assert.DoesNotContain("COM13", file);

            // While a program holds the port open the change is refused and the port stays.
            using (FileStream application = Ui.OpenPort("COM14"))
            {
                // portOpened is set on the port's side once the program's open is noticed, so the
                // test waits for it.
                Assert.True(Ui.Pump(() => (bool)Ui.Get(combox, "portOpened")));
                Func<string> message = Ui.WhenMessageBox();
                Ui.WhenSettings("COM17", "renamed", "127.0.0.1", 5014);
                Ui.Call(combox, "configButton_Click", null, EventArgs.Empty);
                Assert.Equal(Strings.SerialOpenedError, message());
            }
            // The refused change leaves no COM17 link and keeps COM14 in the tree and the labels.
            Assert.False(File.Exists(Ui.Link("COM17")));
            Assert.Equal("COM14", main.treeView.Nodes.Cast<TreeNode>().Single().Name);
            Assert.Equal(Strings.ComPort + ": COM14", ((Label)Ui.Get(combox, "labelCom")).Text);
            main.Close();
        }

        [Fact]
        public void RemovingIsRefusedWhileOpenElseThePortGoes()
        {
            FormMain main = Ui.NewMain();
            TcpListener listener = new TcpListener(IPAddress.Loopback, Ui.FreePort());
            listener.Start();
            ComboxUI combox = Ui.CreatePort(main, "COM15", ((IPEndPoint)listener.LocalEndpoint).Port);
            combox.fSettings.connectButton_Click(null, EventArgs.Empty);
            // Connecting first lets the removal also be checked to close the TCP link.
            Peer peer = Peer.Accept(listener);

            FileStream application = Ui.OpenPort("COM15");
            Assert.True(Ui.Pump(() => (bool)Ui.Get(combox, "portOpened")));
            Func<string> message = Ui.WhenMessageBox();
            // closeButton_Click removes the port. It is refused with a message while a program
            // holds the serial side open.
            Ui.Call(combox, "closeButton_Click", null, EventArgs.Empty);
            Assert.Equal(Strings.SerialOpenedError, message());
            Assert.True(File.Exists(Ui.Link("COM15")));
            Assert.Single(main.comBox);

            application.Close();
            // Closing the program's handle is expected to clear portOpened before the removal is
            // tried again.
            Assert.True(Ui.Pump(() => !(bool)Ui.Get(combox, "portOpened")));
            Ui.Call(combox, "closeButton_Click", null, EventArgs.Empty);

            Assert.False(File.Exists(Ui.Link("COM15")));
            Assert.Empty(main.treeView.Nodes);
            Assert.Empty(main.comBox);
            Assert.DoesNotContain("COM15", File.ReadAllText(Ui.SettingsFile));
            Assert.True(Ui.Pump(() => peer.Closed));
            main.Close();
            listener.Stop();
        }

        [Fact]
        public void SavedPortsAreRestoredAndConnectedAtStart()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, Ui.FreePort());
            listener.Start();
            // NewMain is used only for its setup: a disabled log and no earlier settings file. The
            // window itself is closed at once.
            FormMain old = Ui.NewMain();
            old.Close();
            Directory.CreateDirectory(Path.GetDirectoryName(Ui.SettingsFile));
            using (StreamWriter sw = new StreamWriter(Ui.SettingsFile))
            {
                // The list is written with the same serializer type that produces the portName
                // elements checked in the other tests.
                new XmlSerializer(typeof(List<ComPort>)).Serialize(sw, new List<ComPort> { new ComPort {
                    portName = "COM16", nickname = "saved", ipAddress = "127.0.0.1", port = ((IPEndPoint)listener.LocalEndpoint).Port,
                    parity = 1, baudrate = 19200, stopbits = true, databits = 2, flowControl = 1, extConfig = true, modoConn = false } });
            }

            // Showing a new main window is expected to read the saved list, recreate the port and
            // connect it without a click.
            FormMain main = new FormMain();
            main.Show();
            Peer peer = Peer.Accept(listener);

            ComboxUI combox = main.comBox.Single();
            Assert.True(File.Exists(Ui.Link("COM16")));
            Assert.Equal("saved (COM16)", main.treeView.Nodes["COM16"].Text);
            Assert.Equal("19200", combox.fSettings.listaBaudRate.Text);
            Assert.Equal(Strings.RTSEnabled, combox.fSettings.listaFlowControl.Text);
            Assert.True(combox.fSettings.checkBoxGetConfig.Checked);
            // 7 data bits, two stop bits, odd parity, 19200 bauds
            Assert.Equal(Ui.Frame(3, 2, 0x40 | 0x08 | 0x02, 0x00, 0x4B, 0x00), peer.Next(3));
            combox.aClient.Disconnect(false);
            main.Close();
            listener.Stop();
        }
    }
}
