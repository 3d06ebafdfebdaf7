/*
 * Bridges a local serial-port object to a TCP peer, either as a listener that serves one peer at a
 * time or as an outgoing client. Connect starts the listener's accept loop or an asynchronous
 * connect. Once a socket is up, the settings form's SendConfig is called, a read is armed, and
 * ReceiveProcess decodes each read as one framed message. The Send methods build outgoing frames
 * from a type byte, two header bytes, a payload and two trailing check bytes, and write them
 * through BeginSend. Read and write failures lead into Disconnect, which in client mode tears down
 * and retries after a growing delay.
 */
using static Lorrevio.Debug;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Lorrevio
{
    public class Client
    {
        string ip;
        int port;
        TcpClient client;
        TcpListener server;
        NetworkStream nwStream;
        public ComboxUI combox;
        /// <summary>
        /// Single receive buffer shared by every read. Only one read is pending at a time, because
        /// the next BeginRead is issued only after the previous read is processed, so
        /// ReceiveProcess can work on it in place.
        /// </summary>
        public byte[] buffer = new byte[1024];
        /// <summary>
        /// Count of consecutive reconnect attempts. Any successful read or write resets it to 0,
        /// Disconnect raises it up to 15, and it sets the reconnect delay.
        /// </summary>
        int retries;

        /// <summary>
        /// true selects server (listener) mode and false selects outgoing client mode. Connect(ip,
        /// port, mode) sets it, and every path that differs by mode reads it.
        /// </summary>
        bool modoConn = false;
        /// <summary>
        /// Number of served peers in server mode; ServerTask turns away new peers while this is 1
        /// or more.
        /// </summary>
        int clients = 0;

        /// <summary>
        /// Replaced each time a listener starts. Disconnect cancels it, after which the accept
        /// loop's next Task.Run throws and ServerTask ends.
        /// </summary>
        private CancellationTokenSource cancellation;


        private void incClient()
        {
            clients++;
            DebugWindow.AddText(port + "\t\tclients:" + clients, System.Drawing.Color.Brown);
        }
        /// <summary>
        /// Floors the count at zero, so a repeated disconnect report cannot push it negative.
        /// </summary>
        private void decClient()
        {
            if (clients > 0)
                clients--;
            DebugWindow.AddText("\t\tclients:" + clients, System.Drawing.Color.Brown);
        }
        public Client(ComboxUI combox)
        {
            this.combox = combox;

            modoConn = false;

            cancellation = new CancellationTokenSource();

            DebugWindow.AddText("Client(): Inicializando...", System.Drawing.Color.Blue);
        }

        /// <summary>
        /// Only server mode reports anything: it tells the settings form whether a listener exists
        /// and returns that. Client mode returns false without touching the form.
        /// </summary>
        public bool GetStatusServer()
        {
            if (modoConn == true)
            {
                combox.fSettings.RefreshConnectionStatus(server != null);
                if (server != null)
                    return true;
                else
                    return false;
            }

            return false;
        }

        /// <summary>
        /// Stores the endpoint and mode, then drops the current client and listener references so
        /// Connect() builds fresh ones; the old objects are not closed here.
        /// </summary>
        public bool Connect(string ip, int port, bool modoConn)
        {
            this.ip = ip;
            this.port = port;

            this.modoConn = modoConn;

            DebugWindow.AddText("Connect(IP:" + ip + ":" + port + (modoConn ? " Server" : " Client") + "): conectando...", System.Drawing.Color.Blue);

            client = null;
            server = null;

            return Connect();
        }
        /// <summary>
        /// Always returns false, because the outcome arrives later through ConnectCallback or
        /// ServerTask. In server mode a listener on all interfaces is created and its accept loop
        /// started only if none exists. In client mode a TcpClient is created when missing, and a
        /// connect begins only if it is not already connected. Disconnect calls this again to retry
        /// with the stored ip, port and mode.
        /// </summary>
        public bool Connect()
        {
            DebugWindow.AddText("Connect(2): conectando...", System.Drawing.Color.Blue);

            if (modoConn == true)
            {
                if (server == null)
                {
                    server = new TcpListener(IPAddress.Any, port);
                    client = null;
                    server.Start();

                    // A fresh token source is needed because Disconnect may have cancelled the
                    // previous one, which would end the new accept loop at once.
                    cancellation = new CancellationTokenSource();

                    Task.Factory.StartNew(ServerTask);

                    combox.fSettings.RefreshConnectionStatus(false);
                }
            }

            if (client == null)
            {
                if (modoConn == false)
                    client = new TcpClient();
            }

            if (client != null)
            {
                if (client.Connected == false)
                {
                    client.BeginConnect(ip, port, new AsyncCallback(ConnectCallback), null);
                }
            }

            return false;
        }

        /// <summary>
        /// Runs until an accept throws, for example after Disconnect cancels the token or stops the
        /// listener; the outer catch then only logs. Each accepted peer gets the same setup as a
        /// client-mode connect (stream, config send, first read, timers, status), and then the
        /// client count rises.
        /// </summary>
        async void ServerTask()
        {
            try
            {
                while (true)
                {
                    TcpClient ct = await Task.Run(() => 
                    {
                        // Task.Run unwraps the returned Task<TcpClient>, so ct is the accepted
                        // socket. The token only decides whether Task.Run starts; it does not
                        // cancel an accept already waiting.
                        return server.AcceptTcpClientAsync();
                    }, cancellation.Token);

                    // Server mode accepts only one peer at a time. A second connection is accepted
                    // and closed at once through its own socket, so the listener keeps running and
                    // the served peer keeps its client and stream.
                    if (clients >= 1)
                    {
                        ct.Close();
                    }
                    else
                    {
                        // The accepted socket becomes the shared client field used by reads,
                        // writes and Disconnect.
                        client = ct;

                        if (client != null)
                        {
                            try
                            {
                                nwStream = client.GetStream();

                                combox.fSettings.SendConfig();

                                nwStream.BeginRead(buffer, 0, buffer.Length, new AsyncCallback(ReceiveCallback), null);

                                combox.EnableTimers();

                                combox.fSettings.RefreshConnectionStatus(true);

                                DebugWindow.AddText("ConnectCallback(" + ip + ":" + port + "): Conectado", System.Drawing.Color.Blue);

                                incClient();
                            }
                            catch (Exception e1)
                            {
                                DebugWindow.AddText("ConnectCallback(" + ip + ":" + port + "): " + e1.Message, System.Drawing.Color.Red);

                                // In server mode this closes only the peer, so the loop goes on to
                                // accept the next one.
                                Disconnect(true);
                            }
                        }
                    }
                }

            }
            catch (Exception e2)
            {
                DebugWindow.AddText("ConnectCallback(" + ip + ":" + port + "): " + e2.Message, System.Drawing.Color.Red);
            }
}
        /// <summary>
        /// Completes the client-mode connect begun in Connect(). On success it opens the stream,
        /// calls the settings form's SendConfig, arms the first read and starts the timers. On any
        /// failure Disconnect(true) tears down and schedules a retry with backoff.
        /// </summary>
        void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                client.EndConnect(ar);

                nwStream = client.GetStream();

                combox.fSettings.SendConfig();

                nwStream.BeginRead(buffer, 0, buffer.Length, new AsyncCallback(ReceiveCallback), null);

                combox.EnableTimers();

                combox.fSettings.RefreshConnectionStatus(true);

                DebugWindow.AddText("ConnectCallback(" + ip + ":" + port + "): Conectado", System.Drawing.Color.Blue);
            }
            catch (Exception e)
            {
                DebugWindow.AddText("ConnectCallback(" + ip + ":" + port + "): " + e.Message, System.Drawing.Color.Red);

                combox.fSettings.RefreshConnectionStatus(false);

                Disconnect(true);
            }
        }

        /// <summary>
        /// Hands each completed read to ReceiveProcess as one frame, then clears the consumed bytes
        /// and arms the next read, keeping one read pending. An IOException counts as a broken
        /// connection and goes to Disconnect(true). Any other exception is logged, and the read is
        /// re-armed if the stream still exists.
        /// </summary>
        void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                Int32 bytesRead = 0;

                // If the stream was already dropped, bytesRead stays 0 and the closed-peer branch
                // runs.
                if (nwStream != null)
                    bytesRead = nwStream.EndRead(ar);

                if (bytesRead > 0)
                {
                    // Arriving data shows the link works, so the reconnect backoff starts again at
                    // 1 second.
                    retries = 0;
                    ReceiveProcess(bytesRead);

                    Array.Clear(buffer, 0, bytesRead);

                    nwStream.BeginRead(buffer, 0, buffer.Length, new AsyncCallback(ReceiveCallback), null);
                }
                else
                {
                    // A zero-byte read means the peer closed the connection. In server mode the
                    // peer's socket is closed and the listener stays open for the next client. In
                    // client mode the socket is only closed and no reconnect is started here.
                    if (modoConn == true)
                    {
                        DisconnectClosing();
                        decClient();
                        combox.InvokeSettings(true);

                        combox.DisableTimers();
                    }
                    else
                    {
                        client.Close();
                        nwStream.Close();

                        client = null;
                        nwStream = null;
                    }
                }
            }
            catch (System.IO.IOException _e)
            {
                DebugWindow.AddText("ReceiveCallback(" + ip + ":" + port + "): " + _e.Message, System.Drawing.Color.Red);
                Disconnect(true);
            }
            catch (Exception e)
            {
                DebugWindow.AddText("ReceiveCallback(" + ip + ":" + port + "): " + e.Message, System.Drawing.Color.Red);

                if (nwStream != null)
                {
                    try
                    {
                        nwStream.BeginRead(buffer, 0, buffer.Length, new AsyncCallback(ReceiveCallback), null);
                    }
                    catch (Exception e1)
                    {
                        DebugWindow.AddText("ReceiveCallback(" + ip + ":" + port + "): " + e1.Message, System.Drawing.Color.Red);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when no socket exists; otherwise returns the socket's own Connected flag.
        /// </summary>
        public bool IsConnected()
        {
            if (client == null)
                return false;
            else
                return client.Connected;
        }

        /// <summary>
        /// Closes only the peer stream and socket. The listener and its accept loop keep running,
        /// which is how server mode drops a single peer.
        /// </summary>
        public void DisconnectClosing()
        {
            if (nwStream != null)
                nwStream.Close();

            if (client != null)
                client.Close();

            nwStream = null;
            client = null;
        }
        /// <summary>
        /// Without the server-mode early return, it stops the timers, cancels and stops the
        /// listener, closes the stream and socket, and clears all references. With reconnect it
        /// then waits (retries + 1) seconds and calls Connect() again. Since retries stops growing
        /// at 15, the waits run 1, 2, 3 ... up to 16 seconds. Because the method is async void,
        /// callers get control back at the delay, not after the retry.
        /// </summary>
        public async void Disconnect(bool reconnect)
        {
            try
            {
                DebugWindow.AddText("Disconnect(" + ip + ":" + port + "): " + reconnect, reconnect ? System.Drawing.Color.Red : System.Drawing.Color.Blue);

                // In server mode a reconnect request closes only the peer's socket, before the
                // client count is reset, and returns, so the listener and its accept loop keep
                // running for the next peer.
                if (modoConn == true)
                {
                    if (reconnect == true)
                    {
                        combox.DisableTimers();
                        DisconnectClosing();
                    }

                    // In server mode with reconnect false, the count is reset here too, and the
                    // code then falls through to full teardown, listener included.
                    clients = 0;

                    if (reconnect == true)
                    {
                        return;
                    }
                }

                combox.DisableTimers();

                if (server != null)
                {
                    if (server.Server.Connected == true)
                        server.Server.Disconnect(false);

                    cancellation.Cancel();

                    server.Stop();
                }

                if (nwStream != null)
                    nwStream.Close();

                if (client != null)
                {
                    client.Close();
                }

                nwStream = null;
                client = null;
                if (server != null)
                {
                    server = null;
                }

                combox.fSettings.RefreshConnectionStatus(false);

                if (reconnect == true)
                {
                    await Task.Delay((retries + 1) * 1000);

                    DebugWindow.AddText("Disconnect(" + ip + ":" + port + "): Connecting...", System.Drawing.Color.Blue);

                    if (retries < 15)
                        retries++;

                    Connect();
                }
            }
            catch (Exception e)
            {
                DebugWindow.AddText("Disconnect(" + ip + ":" + port + "): " + e.Message, System.Drawing.Color.Red);

                // The references are dropped even after a failure, so IsConnected reports false
                // and a later Connect() builds a new TcpClient.
                nwStream = null;
                client = null;
            }
        }
        /// <summary>
        /// Treats the bytes of one read as exactly one frame: type byte at 0, two header bytes,
        /// payload, and a two-byte CRC at the end computed over everything before it. Reads shorter
        /// than 5 bytes, or with a CRC that does not match, are ignored without a message. The
        /// header's length byte is not checked, because the payload size comes from the read size.
        /// </summary>
        void ReceiveProcess(int bytesRead)
        {
            ushort CRC_Calc = Utils.CalculaCRC(ref buffer, bytesRead - 2);
            ushort CRC_Rcv = 0;


            if (bytesRead >= 5)
            {
                // The received CRC is little-endian: the low byte comes first.
                CRC_Rcv = (ushort)((buffer[bytesRead - 1] << 8) | buffer[bytesRead - 2]);

                if (CRC_Rcv == CRC_Calc)
                {
                    switch (buffer[0])
                    {
                        case 1:
                            // Example: an 8-byte read carries 3 payload bytes at offsets 3 to 5,
                            // with the CRC at 6 and 7.
                            int data_size = bytesRead - 5;
                            byte[] byteData = new byte[data_size];

                            Array.Copy(buffer, 3, byteData, 0, bytesRead - 5);

                            combox.ftvspcPort.WriteArray(byteData, (uint)byteData.Length);

                            break;

                        case 2:
                            // CTS from the remote side only drives the local port when
                            // flow-control option 1 is selected. A value of 0x10 sets CTS, as
                            // SendCts encodes it, and any other value clears it.
                            if (combox.fSettings.listaFlowControl.SelectedIndex == 1)
                                combox.ftvspcPort.Cts = buffer[1] == 0x10;
                            break;

                        case 3:
                            // Only sub-type 1 carries settings. Frames with the 2 written by
                            // SendConfig or the 0 written by GetConfig do nothing when they arrive
                            // here.
                            if (buffer[1] == 1)
                            {
                                // Rebuilds the 24-bit little-endian baud rate from bytes 4 to 6.
                                // For 115200 (0x01C200) the bytes 0x00, 0xC2, 0x01 give 0x01, then
                                // 0x1C2, then 0x1C200.
                                int l = buffer[6];
                                l = l << 8;
                                l |= buffer[5];
                                l = l << 8;
                                l |= buffer[4];

                                combox.fSettings.SetBaudRate(l);

                                // Byte 3 packs the line settings as SendConfig encodes them: bit 3
                                // holds stop bits, bits 5 and 6 data bits, and bits 1, 2 and 7
                                // parity.
                                bool stop = (buffer[3] & 0x08) == 0x08;
                                byte paridade = (byte)(buffer[3] & 0x86);
                                byte datab = (byte)(buffer[3] & 0x60);

                                combox.fSettings.SetStopBit(stop);
                                combox.fSettings.SetParity(paridade);
                                combox.fSettings.SetDataBit(datab);
                            }
                            break;

                        // A heartbeat from the peer, type 4 as SendHeartBeat writes it, re-enables
                        // the timers.
                        case 4:
                            combox.EnableTimers();
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Frame layout is type 1, fixed 0x21, payload length, payload, then two trailing bytes
        /// passed to Utils.Calcula_Add. (byte)data.Length keeps only the low 8 bits, and the
        /// receiver sizes the payload from the read instead.
        /// </summary>
        public void SendMessage(byte[] data)
        {
            byte[] byteData = new byte[data.Length + 5];

            byteData[0] = 1;
            byteData[1] = 0x21;
            byteData[2] = (byte)data.Length;

            Array.Copy(data, 0, byteData, 3, data.Length);

            Utils.Calcula_Add(ref byteData);

            BeginSend(byteData);
        }
        /// <summary>
        /// A baud rate of 0 sends nothing. parity indexes the five-entry table p, so values above 4
        /// throw before anything is sent. Example: dataBits 3, stop true, parity 1 gives 0x60 |
        /// 0x08 | 0x02 = 0x6A. The baud rate keeps its low 24 bits in bytes 4 to 6, least
        /// significant first, so the 9 bytes are 3 header, 4 data and 2 check bytes.
        /// </summary>
        public void SendConfig(int baudrate, byte dataBits, bool stopBits, byte parity)
        {
            if (baudrate == 0) return;
            byte[] p = new byte[] { 0, 0x02, 0x06, 0x82, 0x86 };
            byte[] byteData = new byte[3 + 6];

            byteData[0] = 3;
            byteData[1] = 2;
            byteData[2] = 4;

            byteData[3] = (byte)((dataBits & 0x0F) << 5);
            byteData[3] |= (byte)(stopBits ? (1 << 3) : 0);
            byteData[3] |= p[parity];
            byteData[4] = (byte)((baudrate >> 0) & 0xFF);
            byteData[5] = (byte)((baudrate >> 8) & 0xFF);
            byteData[6] = (byte)((baudrate >> 16) & 0xFF);

            Utils.Calcula_Add(ref byteData);

            BeginSend(byteData);
        }
        /// <summary>
        /// Sends a type 3 frame with sub-type 0 and no payload.
        /// </summary>
        public void GetConfig()
        {
            byte[] byteData = new byte[5];

            byteData[0] = 3;
            byteData[1] = 0;
            byteData[2] = 0;

            Utils.Calcula_Add(ref byteData);

            BeginSend(byteData);
        }
        /// <summary>
        /// Carries CTS in byte 1 as 0x10 or 0x00, the value ReceiveProcess tests.
        /// </summary>
        public void SendCts(bool cts)
        {
            byte[] byteData = new byte[5];

            byteData[0] = 2;
            byteData[1] = (byte)((cts == true) ? 0x10 : 0x00);
            byteData[2] = 0;

            Utils.Calcula_Add(ref byteData);

            BeginSend(byteData);
        }
        /// <summary>
        /// On receipt of this type 4 frame, the peer's ReceiveProcess enables its timers.
        /// </summary>
        public void SendHeartBeat()
        {
            byte[] byteData = new byte[5];

            byteData[0] = 4;
            byteData[1] = 2;
            byteData[2] = 0;

            Utils.Calcula_Add(ref byteData);


            DebugWindow.AddText("SendHeartBeat(" + ip + ":" + port + "): Enviando Heartbeat...", System.Drawing.Color.Blue);

            BeginSend(byteData);
        }

        void SendByteArray(byte[] data)
        {
            BeginSend(data);
        }
        /// <summary>
        /// A completed write resets the backoff. On failure, server mode only lowers the client
        /// count and calls InvokeSettings without closing the socket, while client mode tears down
        /// and reconnects.
        /// </summary>
        void SendCallback(IAsyncResult ar)
        {
            try
            {
                nwStream.EndWrite(ar);

                retries = 0;
            }
            catch (Exception e)
            {
                Console.WriteLine("SendCallback(): " + e.Message);

                DebugWindow.AddText("SendCallback(" + ip + ":" + port + "): " + e.Message, System.Drawing.Color.Red);

                if (modoConn == true)
                {
                    decClient();
                    combox.InvokeSettings(true);
                }
                else
                {
                    Disconnect(true);
                }
            }
        }

        /// <summary>
        /// Returns false without sending when the stream or the socket is missing; otherwise starts
        /// an asynchronous write that SendCallback finishes. NoDelay turns off Nagle batching so
        /// small frames go out at once. If starting the write throws, the link is marked down and
        /// Disconnect(true) is called.
        /// </summary>
        bool BeginSend(byte[] byteData)
        {
            try
            {
                if (nwStream == null)
                {
                    DebugWindow.AddText("BeginSend(" + ip + ":" + port + "): nwStream == null", System.Drawing.Color.Red);
                    return false;
                }

                nwStream.WriteTimeout = 500;

                if (client == null)
                {
                    DebugWindow.AddText("BeginSend(" + ip + ":" + port + "): nwStream == null", System.Drawing.Color.Red);
                    return false;
                }

                client.NoDelay = true;

                nwStream.BeginWrite( byteData, 0, byteData.Length, new AsyncCallback(SendCallback), null);

                return true;

            }
            catch (Exception e)
            {
                Console.WriteLine("BeginSend(): " + e.Message);

                DebugWindow.AddText("BeginSend(" + ip + ":" + port + "): " + e.Message, System.Drawing.Color.Red);

                combox.fSettings.RefreshConnectionStatus(false);
                Disconnect(true);

                return false;
            }
        }

        public string GetIP()
        {
            return ip;
        }
        public int GetPort()
        {
            return port;
        }
        /// <summary>
        /// Gives the endpoint as "ip:port" from the stored values.
        /// </summary>
        public string GetNetwork()
        {
            return ip + ":" + port;
        }
    }
}
