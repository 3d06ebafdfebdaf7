// Stand-in for the FabulaTech.VSPC library's port object, on a Linux pseudo-terminal: while
// attached, a background thread watches the pty and raises the port's events through the
// SynchronizationContext of the thread that called Attach. A pty has no modem lines, so the line
// properties are plain stored values and OnRts is never raised.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace FabulaTech.VSPC
{
    public class FTVSPCPort : Component
    {
        public delegate void _ONOPEN(uint pid, string path);
        public delegate void _ONCLOSE();
        public delegate void _ONRXCHAR();
        public delegate void _ONRTS(bool value);
        public delegate void _ONBAUDRATE(uint value);
        public delegate void _ONDATABITS(FTVSPCDataBits value);
        public delegate void _ONPARITY(FTVSPCParity value);
        public delegate void _ONSTOPBITS(FTVSPCStopBits value);

        public event _ONOPEN OnOpen;
        public event _ONCLOSE OnClose;
        public event _ONRXCHAR OnRxChar;
        public event _ONRTS OnRts;
        public event _ONBAUDRATE OnBaudRate;
        public event _ONDATABITS OnDataBits;
        public event _ONPARITY OnParity;
        public event _ONSTOPBITS OnStopBits;

        public bool BitrateEmulation { get; set; }
        public bool Break { get; set; }
        public bool Cts { get; set; }
        public bool Dcd { get; set; }
        public bool Dsr { get; set; }
        public bool Framing { get; set; }
        public bool Overrun { get; set; }
        public bool Parity { get; set; }
        public bool Permanent { get; set; }
        public bool QueryOpen { get; set; }
        public bool Ring { get; set; }
        public string PortName { get; set; } = "";

        // termios c_cflag bits (Linux)
        const uint CBAUD = 0x100F, CBAUDEX = 0x1000, CSIZE = 0x30, CSTOPB = 0x40, PARENB = 0x100, PARODD = 0x200, CMSPAR = 0x40000000;
        const uint LineBits = CBAUD | CSIZE | CSTOPB | PARENB | PARODD | CMSPAR;
        static readonly uint[] Speeds = { 0, 50, 75, 110, 134, 150, 200, 300, 600, 1200, 1800, 2400, 4800, 9600, 19200, 38400 };
        static readonly uint[] SpeedsEx = { 0, 57600, 115200, 230400, 460800, 500000, 576000, 921600, 1000000, 1152000, 1500000, 2000000, 2500000, 3000000, 3500000, 4000000 };

        readonly List<byte> queue = new List<byte>();
        VirtualPort port;
        Thread watcher;
        volatile bool stopping;
        SynchronizationContext context;

        /// <summary>Attaches to the port named PortName; throws when there is none.</summary>
        public void Attach()
        {
            lock (FTVSPCControl.Ports)
            {
                VirtualPort found = FTVSPCControl.Find(PortName);
                if (found == null)
                    throw new InvalidOperationException("The port " + PortName + " does not exist.");
                if (found.Attached != null && found.Attached != this)
                    throw new InvalidOperationException("The port " + PortName + " is busy.");
                found.Attached = this;
                port = found;
            }

            context = SynchronizationContext.Current;
            stopping = false;
            watcher = new Thread(Watch) { IsBackground = true, Name = "VSPC " + PortName };
            watcher.Start();
        }

        public void Detach()
        {
            if (port == null)
                return;

            stopping = true;
            watcher.Join();
            lock (FTVSPCControl.Ports)
                port.Attached = null;
            port = null;
        }

        public uint InQueueBytes
        {
            get { lock (queue) return (uint)queue.Count; }
        }

        public void ReadArray(ref byte[] data, uint len)
        {
            lock (queue)
            {
                int n = Math.Min((int)len, queue.Count);
                queue.CopyTo(0, data, 0, n);
                queue.RemoveRange(0, n);
            }
        }

        /// <summary>Writes to the pty: the bytes come out of the port to the program that opened it.</summary>
        public void WriteArray(byte[] data, uint len)
        {
            if (port == null)
                throw new InvalidOperationException("The port is not attached.");

            byte[] rest = data;
            int left = (int)len;
            while (left > 0)
            {
                int n = (int)Native.write(port.Master, rest, (IntPtr)left);
                if (n < 0)
                    throw new System.IO.IOException("write failed on " + PortName);
                left -= n;
                byte[] next = new byte[left];
                Array.Copy(rest, n, next, 0, left);
                rest = next;
            }
        }

        void Raise(Action action)
        {
            if (context != null)
                context.Post(_ => action(), null);
            else
                action();
        }

        void Watch()
        {
            int master = port.Master;
            string link = port.Link;
            byte[] buffer = new byte[4096];
            byte[] termios = new byte[Native.TermiosSize];
            Native.tcgetattr(master, termios);
            uint line = BitConverter.ToUInt32(termios, Native.CflagOffset) & LineBits;
            bool opened = false;

            while (!stopping)
            {
                Native.PollFd fd = new Native.PollFd { fd = master, events = Native.POLLIN };
                Native.poll(ref fd, 1, 50);

                // POLLHUP on the master: no program holds the slave end open.
                bool hungUp = (fd.revents & Native.POLLHUP) != 0;
                if (hungUp == opened)
                {
                    opened = !hungUp;
                    if (opened)
                        Raise(() => OnOpen?.Invoke(0, link));
                    else
                        Raise(() => OnClose?.Invoke());
                }

                if ((fd.revents & Native.POLLIN) != 0)
                {
                    int n = (int)Native.read(master, buffer, (IntPtr)buffer.Length);
                    if (n > 0)
                    {
                        lock (queue)
                            queue.AddRange(new ArraySegment<byte>(buffer, 0, n));
                        Raise(() => OnRxChar?.Invoke());
                    }
                }
                else if (hungUp)
                {
                    Thread.Sleep(50);
                }

                // The master reads the slave's line settings, as a program set them.
                Native.tcgetattr(master, termios);
                uint cflag = BitConverter.ToUInt32(termios, Native.CflagOffset);
                if ((cflag & LineBits) != line)
                {
                    line = cflag & LineBits;
                    uint speed = ((cflag & CBAUDEX) != 0 ? SpeedsEx : Speeds)[cflag & 0xF];
                    FTVSPCDataBits dataBits = (FTVSPCDataBits)(5 + ((cflag & CSIZE) >> 4));
                    FTVSPCParity parity = (cflag & PARENB) == 0 ? FTVSPCParity.None
                        : (cflag & CMSPAR) != 0 ? ((cflag & PARODD) != 0 ? FTVSPCParity.Mark : FTVSPCParity.Space)
                        : ((cflag & PARODD) != 0 ? FTVSPCParity.Odd : FTVSPCParity.Even);
                    FTVSPCStopBits stopBits = (cflag & CSTOPB) != 0 ? FTVSPCStopBits.Two : FTVSPCStopBits.One;

                    Raise(() =>
                    {
                        OnBaudRate?.Invoke(speed);
                        OnDataBits?.Invoke(dataBits);
                        OnParity?.Invoke(parity);
                        OnStopBits?.Invoke(stopBits);
                    });
                }
            }
        }
    }
}
