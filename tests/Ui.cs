/*
 * Holds what every test shares. A static constructor gives the run its own temporary folder for
 * port links and settings. Pump drives the message loop while polling a condition, and WhenOpen
 * runs code inside modal dialogs. Get and Call reach private members by reflection, and Frame
 * builds a framed message with its CRC. Peer is the far end of a TCP link: a background thread
 * cuts the incoming bytes into frames, and Next picks them out by type. Test parallelization is
 * disabled because all tests share this folder, these environment variables and the one UI thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Lorrevio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lorrevio.Tests
{
    /// <summary>
    /// What the tests share: a ports folder and a settings folder of their own, a disabled log,
    /// the message loop, the program's private members, and a TCP peer that reads frames.
    /// </summary>
    static class Ui
    {
        /// <summary>
        /// A GUID name gives every run a folder of its own.
        /// </summary>
        public static readonly string Dir = Path.Combine(Path.GetTempPath(), "lorrevio-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Starts at a random number from 20000 to 39999 so that consecutive runs are less likely
        /// to reuse listener ports.
        /// </summary>
        static int nextPort = 20000 + new Random().Next(20000);

        static Ui()
        {
            Directory.CreateDirectory(Path.Combine(Dir, "ports"));
            // Set before any program code runs, as the static constructor runs on the first use of
            // Ui. Link expects the port files in this folder, and the config variable moves
            // ApplicationData, and with it SettingsFile, under Dir.
            Environment.SetEnvironmentVariable("VSPC_DIR", Path.Combine(Dir, "ports"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Dir, "config"));
        }

        public static string SettingsFile
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Lorrevio", "Settings.xml"); }
        }

        public static string Link(string com)
        {
            return Path.Combine(Dir, "ports", com);
        }

        public static int FreePort()
        {
            // Increments without checking whether the port is free. Interlocked keeps two callers
            // from getting the same number.
            return Interlocked.Increment(ref nextPort);
        }

        /// <summary>A main window with no saved ports and the log off.</summary>
        public static FormMain NewMain()
        {
            Debug debug = new Debug();
            // A fresh, disabled log instance keeps the log window closed during port tests.
            Debug.SetInstance(debug);
            debug.DisableDebug();
            if (File.Exists(SettingsFile))
                File.Delete(SettingsFile);
            FormMain main = new FormMain();
            main.Show();
            // Waits at most 2 s for the window handle, which later Invoke-based work needs.
            Pump(() => main.IsHandleCreated, 2000);
            return main;
        }

        /// <summary>Runs the message loop until the condition holds or the time is up.</summary>
        public static bool Pump(Func<bool> condition, int ms = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            // Each pass runs pending messages, then sleeps 10 ms. The condition is checked once
            // more after the loop, so a timeout still reports a success that came at the last
            // moment.
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return condition();
        }

        /// <summary>Acts on the next form of type T that opens, from within its modal loop.</summary>
        public static void WhenOpen<T>(Action<T> act, Func<Form, bool> match = null) where T : Form
        {
            // A WinForms timer ticks on the UI thread inside whatever modal loop is running, so it
            // can find a dialog that the calling code is blocked on.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (match == null || match(f)));
                if (form == null)
                    return;
                // The timer is stopped before act runs, so a dialog that act opens cannot trigger
                // it again.
                timer.Stop();
                timer.Dispose();
                act(form);
            };
            timer.Start();
        }

        /// <summary>Closes the next message box and hands back its text.</summary>
        public static Func<string> WhenMessageBox()
        {
            string text = null;
            WhenOpen<Form>(box =>
            {
                // Reads the box's text from a private field of the message box form, then closes
                // the box so that the blocked caller continues.
                text = (string)Get(box, "msgbox_text");
                box.Close();
            }, f => f.GetType().Name == "MessageBoxForm");
            // The text is null until the box has appeared, so the result has to be read after the
            // call that shows the box.
            return () => text;
        }

        /// <summary>Fills the settings dialog and presses OK.</summary>
        public static void WhenSettings(string com, string nickname, string ip, int port, Action<FormSettings> more = null)
        {
            WhenOpen<FormSettings>(f =>
            {
                f.listaCom.SelectedItem = com;
                f.textBoxNickname.Text = nickname;
                f.textBoxIp.Text = ip;
                f.textBoxPort.Text = port.ToString();
                if (more != null)
                    more(f);
                Call(f, "okButton_Click", null, EventArgs.Empty);
            });
        }

        public static ComboxUI CreatePort(FormMain main, string com, int port, Action<FormSettings> more = null)
        {
            // The nickname is left empty and the address is fixed to loopback.
            WhenSettings(com, "", "127.0.0.1", port, more);
            Call(main, "buttonCreate_Click", null, EventArgs.Empty);
            // The new port is found by its COM name, since a window can hold several ports.
            return main.comBox.Single(c => c.ftvspcPort.PortName == com);
        }

        public static object Get(object o, string name)
        {
            // Walks the base types because a private field declared on a base class is not found
            // through the derived type.
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null)
                    return f.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().Name, name);
        }

        public static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);
        }

        /// <summary>Opens the port's other end, as a serial program does.</summary>
        public static FileStream OpenPort(string com)
        {
            // FileShare.ReadWrite lets the program's own handle on the link stay open. A buffer of
            // one byte passes writes to the link almost at once.
            return new FileStream(Link(com), FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
        }

        public static byte[] Frame(byte type, byte arg, params byte[] payload)
        {
            // Layout: type, argument, payload length, payload, then two CRC bytes. The payload
            // length fits one byte, so payloads must stay under 256 bytes.
            byte[] frame = new byte[payload.Length + 5];
            frame[0] = type;
            frame[1] = arg;
            frame[2] = (byte)payload.Length;
            Array.Copy(payload, 0, frame, 3, payload.Length);
            Utils.Calcula_Add(ref frame);
            return frame;
        }
    }

    /// <summary>The far end of a link: reads whole frames, in the background, while the test pumps.</summary>
    class Peer
    {
        public TcpClient Client;
        public NetworkStream Stream;
        readonly List<byte[]> frames = new List<byte[]>();
        public bool Closed;

        public Peer(TcpClient client)
        {
            Client = client;
            Stream = client.GetStream();
            // A background thread, so that a peer that never closes does not keep the test process
            // alive.
            new Thread(Read) { IsBackground = true }.Start();
        }

        public static Peer Accept(TcpListener listener, int ms = 5000)
        {
            Task<TcpClient> accept = listener.AcceptTcpClientAsync();
            Assert.True(Ui.Pump(() => accept.IsCompleted, ms), "no connection");
            return new Peer(accept.Result);
        }

        void Read()
        {
            List<byte> pending = new List<byte>();
            byte[] buffer = new byte[4096];
            try
            {
                int n;
                while ((n = Stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    pending.AddRange(buffer.Take(n));
                    // The third byte gives the payload length, and a frame is that length plus 5.
                    // Several whole frames in one read are all taken, and a partial frame stays
                    // pending.
                    while (pending.Count >= 5 && pending.Count >= pending[2] + 5)
                    {
                        int size = pending[2] + 5;
                        lock (frames)
                            frames.Add(pending.Take(size).ToArray());
                        pending.RemoveRange(0, size);
                    }
                }
            }
            catch (Exception)
            {
            }
            // Set once the stream ends or fails, whatever the reason.
            Closed = true;
        }

        /// <summary>Waits for the next frame of the given type, dropping others before it.</summary>
        public byte[] Next(byte type, int ms = 5000)
        {
            byte[] found = null;
            Ui.Pump(() =>
            {
                lock (frames)
                {
                    // Frames before the match are dropped along with it, so a later Next for
                    // another type cannot see them. Returns null if no such frame arrives in time.
                    int i = frames.FindIndex(f => f[0] == type);
                    if (i < 0)
                        return false;
                    found = frames[i];
                    frames.RemoveRange(0, i + 1);
                    return true;
                }
            }, ms);
            return found;
        }

        public void Send(byte[] frame)
        {
            Stream.Write(frame, 0, frame.Length);
        }
    }
}
