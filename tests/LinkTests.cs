/*
 * Checks a port's TCP link from end to end: the config, line-signal, heartbeat and data frames,
 * reconnects, server mode and closing. Each test gets a new main window and a loopback listener on
 * a new port. Ports are made through the settings dialog and connect as clients to that listener,
 * or act as server once the listener is stopped. Peer reads the frames from the far end while the
 * test pumps messages. Dispose disconnects every port before closing the window and the listener,
 * so the next test starts with no live links.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using FabulaTech.VSPC;
using Lorrevio.Resources;
using Xunit;

namespace Lorrevio.Tests
{
    public class LinkTests : IDisposable
    {
        readonly FormMain main = Ui.NewMain();
        /// <summary>
        /// The listener is built on a port number from FreePort, and Port reads that number back
        /// from the endpoint.
        /// </summary>
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, Ui.FreePort());

        public LinkTests()
        {
            listener.Start();
        }

        int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        /// <summary>A new port connected as TCP client to the test's listener.</summary>
        ComboxUI Connected(string com, out Peer peer, Action<FormSettings> more = null)
        {
            ComboxUI combox = Ui.CreatePort(main, com, Port, more);
            // The connect click returns at once. Accept pumps messages while the port's connection
            // completes.
            combox.fSettings.connectButton_Click(null, EventArgs.Empty);
            peer = Peer.Accept(listener);
            return combox;
        }

        /// <summary>Reads what comes out of the port until it holds the expected text.</summary>
        static string ReadPort(FileStream application, string expected)
        {
            string text = "";
            byte[] data = new byte[64];
            // Loops until enough characters have arrived. A read of up to 64 bytes can bring only
            // part of the text, so the parts are added together.
            while (text.Length < expected.Length)
            {
                // Reads larger than FileStream's buffer go straight to the port.
                Task<int> read = application.ReadAsync(data, 0, data.Length);
                Assert.True(Ui.Pump(() => read.IsCompleted), "nothing came out of the port");
                text += Encoding.ASCII.GetString(data, 0, read.Result);
            }
            return text;
        }

        public void Dispose()
        {
            // Disconnect is called on every port before Close so that no link is left retrying
            // against a stopped listener.
            foreach (ComboxUI combox in main.comBox)
                combox.aClient.Disconnect(false);
            main.Close();
            listener.Stop();
        }

        [Fact]
        public void ClientConnectsSendsConfigAndStaysClosedAfterDisconnect()
        {
            Peer peer;
            ComboxUI combox = Connected("COM31", out peer);

            // 8 data bits, no parity, one stop bit, 9600 bauds
            Assert.Equal(Ui.Frame(3, 2, 0x60, 0x80, 0x25, 0x00), peer.Next(3));
            Assert.True(Ui.Pump(() => ((Label)Ui.Get(combox, "labelStatus")).Text == "Status: " + Strings.Connected));
            Assert.True(((System.Timers.Timer)Ui.Get(combox, "sendHeartBeat")).Enabled);

            // A second click on the connect button disconnects.
            combox.fSettings.connectButton_Click(null, EventArgs.Empty);

            Assert.True(Ui.Pump(() => peer.Closed));
            Assert.False(((System.Timers.Timer)Ui.Get(combox, "sendHeartBeat")).Enabled);
            Assert.False(((System.Timers.Timer)Ui.Get(combox, "timeoutHeartBeat")).Enabled);
            // Pumps for 2.5 s with nothing to wait for. No pending connection afterwards shows
            // that the port does not reconnect by itself once it has been disconnected.
            Ui.Pump(() => false, 2500);
            Assert.False(listener.Pending());
            Assert.False(combox.aClient.IsConnected());
        }

        [Fact]
        public void RefusedConnectRetriesWithGrowingDelay()
        {
            // With the listener stopped, every connect attempt is refused.
            listener.Stop();
            ComboxUI combox = Ui.CreatePort(main, "COM32", Port);
            combox.fSettings.connectButton_Click(null, EventArgs.Empty);

            // Waits of 1 s then 2 s: two retries after 4.5 s, where a fixed delay would give four.
            Ui.Pump(() => false, 4500);
            Assert.Equal(2, (int)Ui.Get(combox.aClient, "retries"));

            listener.Start();
            // The 6 s limit leaves room for the retry wait that is still running.
            Peer peer = Peer.Accept(listener, 6000);
            Assert.NotNull(peer.Next(3));
        }

        [Fact]
        public void ServerServesOnePeerAndRefusesASecond()
        {
            // Index 1 of the connection type list makes the port a server on Port. The listener is
            // stopped before the connect click so that the port number is free to bind.
            ComboxUI combox = Ui.CreatePort(main, "COM33", Port, f => f.listaConType.SelectedIndex = 1);
            listener.Stop();
            combox.fSettings.connectButton_Click(null, EventArgs.Empty);

            Peer first = new Peer(new TcpClient("127.0.0.1", Port));
            Assert.NotNull(first.Next(3));
            // The first frame only shows that the peer was accepted. The clients counter is
            // checked separately because it is updated on the port's own side.
            Assert.True(Ui.Pump(() => (int)Ui.Get(combox.aClient, "clients") == 1));

            Peer second = new Peer(new TcpClient("127.0.0.1", Port));
            // A second peer is expected to be closed by the port while the first one is still
            // being served.
            Assert.True(Ui.Pump(() => second.Closed));

            FileStream application = Ui.OpenPort("COM33");
            // Data frames are of type 1 with an argument of 0x21. The payload "down" comes out of
            // the serial side, and "up" written there comes back as the same kind of frame.
            first.Send(Ui.Frame(1, 0x21, Encoding.ASCII.GetBytes("down")));
            Assert.Equal("down", ReadPort(application, "down"));
            application.Write(Encoding.ASCII.GetBytes("up"), 0, 2);
            application.Flush();
            Assert.Equal(Ui.Frame(1, 0x21, Encoding.ASCII.GetBytes("up")), first.Next(1));
            Assert.False(first.Closed);
            application.Close();

            // No heartbeat in time closes the served peer, and the next one is served.
            ((System.Timers.Timer)Ui.Get(combox, "timeoutHeartBeat")).Interval = 500;
            Assert.True(Ui.Pump(() => first.Closed));
            Peer third = new Peer(new TcpClient("127.0.0.1", Port));
            Assert.NotNull(third.Next(3));
        }

        [Fact]
        public void DataGoesThroughTheDeviceStandInAndBack()
        {
            listener.Stop();
            // The device program is started in listen mode on Port. The listener is stopped first
            // so that the port number is free for it.
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/EthSerialDevice/bin/Debug/net48/EthSerialDevice.exe");
            Process device = Process.Start(new ProcessStartInfo("mono", exe + " listen " + Port) { UseShellExecute = false, RedirectStandardOutput = true });
            try
            {
                // Waits for the "listening" line before connecting, so that the connect is not
                // refused.
                Assert.StartsWith("listening", device.StandardOutput.ReadLine());
                ComboxUI combox = Ui.CreatePort(main, "COM34", Port);
                combox.fSettings.connectButton_Click(null, EventArgs.Empty);
                Assert.True(Ui.Pump(() => combox.aClient.IsConnected()));

                using (FileStream application = Ui.OpenPort("COM34"))
                {
                    application.Write(Encoding.ASCII.GetBytes("hello"), 0, 5);
                    application.Flush();
                    // The bytes written to the serial side are expected to come back through the
                    // device unchanged.
                    Assert.Equal("hello", ReadPort(application, "hello"));
                }
            }
            finally
            {
                // Kill runs in finally so that the process does not outlive a failed check.
                device.Kill();
            }
        }

        [Fact]
        public void FrameWithWrongCrcIsDropped()
        {
            Peer peer;
            Connected("COM35", out peer);

            using (FileStream application = Ui.OpenPort("COM35"))
            {
                byte[] bad = Ui.Frame(1, 0x21, Encoding.ASCII.GetBytes("bad"));
                // Flipping every bit of the last byte spoils the CRC's high byte.
                bad[bad.Length - 1] ^= 0xFF;
                peer.Send(bad);
                Ui.Pump(() => false, 300);
                peer.Send(Ui.Frame(1, 0x21, Encoding.ASCII.GetBytes("good")));
                // If "bad" had reached the port, the text read would begin with it and would not
                // equal "good".
                Assert.Equal("good", ReadPort(application, "good"));
            }
        }

        [Fact]
        public void LineSettingsFromTheApplicationAreFollowedAndSent()
        {
            Peer peer;
            // With checkBoxGetConfig checked, the port follows line settings made on its serial
            // side.
            ComboxUI combox = Connected("COM36", out peer, f => f.checkBoxGetConfig.Checked = true);
            Assert.NotNull(peer.Next(3));

            // stty on the link sets 19200 baud and two stop bits (cstopb), as a serial program
            // would.
            Process.Start("stty", "-F " + Ui.Link("COM36") + " 19200 cstopb").WaitForExit();

            Assert.True(Ui.Pump(() => combox.fSettings.listaBaudRate.Text == "19200"));
            Assert.Equal(1, combox.fSettings.listaStopBits.SelectedIndex);
            Assert.Equal("Baud Rate: 19200 bps", ((Label)Ui.Get(combox, "labelBaud")).Text);
            byte[] config = peer.Next(3);
            Assert.Equal(2, config[1]);
            // Bytes 4 to 6 give 0x00 | 0x4B<<8 | 0x00<<16 = 19200.
            Assert.Equal(19200, config[4] | config[5] << 8 | config[6] << 16);
        }

        [Fact]
        public void ReadSettingsFillsTheDialogFromTheDevice()
        {
            Peer peer;
            ComboxUI combox = Connected("COM37", out peer);
            // Reading Handle creates the dialog's window handle before the device's reply arrives,
            // even though the dialog was never shown.
            IntPtr handle = combox.fSettings.Handle;
            Assert.Equal(2, peer.Next(3)[1]);

            Ui.Call(combox.fSettings, "buttonReadSettings_Click", null, EventArgs.Empty);
            // A config frame with argument 0 and no payload asks the device for its settings.
            Assert.Equal(Ui.Frame(3, 0), peer.Next(3));
            // 7 data bits, even parity, two stop bits, 115200 bauds
            peer.Send(Ui.Frame(3, 1, 0x40 | 0x06 | 0x08, 0x00, 0xC2, 0x01));

            // The data bits are set last.
            Assert.True(Ui.Pump(() => combox.fSettings.listaBits.Text == "7 bits"));
            // The reply's baud bytes give 0x00 | 0xC2<<8 | 0x01<<16 = 0x1C200 = 115200.
            Assert.Equal("115200", combox.fSettings.listaBaudRate.Text);
            Assert.Equal(Strings.Even, combox.fSettings.listaParity.Text);
            Assert.Equal(1, combox.fSettings.listaStopBits.SelectedIndex);
        }

        [Fact]
        public void RtsGoesOutAsCtsAndCtsFramesSetThePort()
        {
            Peer peer;
            // Index 1 of the flow control list is RTS/CTS, the one PortTests reads back as
            // Strings.RTSEnabled.
            ComboxUI combox = Connected("COM38", out peer, f => f.listaFlowControl.SelectedIndex = 1);

            // A type 2 frame with argument 0x10 is expected to raise the virtual port's CTS, and
            // argument 0x00 to drop it.
            peer.Send(Ui.Frame(2, 0x10));
            Assert.True(Ui.Pump(() => combox.ftvspcPort.Cts));
            peer.Send(Ui.Frame(2, 0x00));
            Assert.True(Ui.Pump(() => !combox.ftvspcPort.Cts));

            ((FTVSPCPort._ONRTS)Ui.Get(combox.ftvspcPort, "OnRts"))(true);
            Assert.Equal(Ui.Frame(2, 0x10), peer.Next(2));

            // Set up before configButton_Click, which blocks while the settings dialog is open.
            // Turning flow control off is expected to send CTS low.
            Ui.WhenOpen<FormSettings>(f =>
            {
                f.listaFlowControl.SelectedIndex = 0;
                Ui.Call(f, "okButton_Click", null, EventArgs.Empty);
            });
            Ui.Call(combox, "configButton_Click", null, EventArgs.Empty);
            Assert.Equal(Ui.Frame(2, 0x00), peer.Next(2));
        }

        [Fact]
        public void HeartbeatsGoOutAndTheirAbsenceReconnects()
        {
            Peer peer;
            ComboxUI combox = Connected("COM39", out peer);
            ((System.Timers.Timer)Ui.Get(combox, "sendHeartBeat")).Interval = 200;
            ((System.Timers.Timer)Ui.Get(combox, "timeoutHeartBeat")).Interval = 1000;

            // Type 4 with argument 2 is the heartbeat. The port sends it every 200 ms after the
            // shorter interval above.
            Assert.Equal(Ui.Frame(4, 2), peer.Next(4));
            peer.Send(Ui.Frame(4, 2));
            Assert.False(peer.Closed);

            // After one reply the peer stays silent, so the 1 s timeout closes it and the port
            // connects again. The 6 s limit covers the timeout and the reconnect.
            Peer again = Peer.Accept(listener, 6000);
            Assert.True(peer.Closed);
            Assert.NotNull(again.Next(3));
        }

        [Fact]
        public void ClosingTheMainWindowClosesEveryConnection()
        {
            Peer first, second;
            Connected("COM40", out first);
            Connected("COM41", out second);

            main.Close();

            Assert.True(Ui.Pump(() => first.Closed && second.Closed));
        }
    }
}
