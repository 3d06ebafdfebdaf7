// Stand-in for the FabulaTech.VSPC library (a closed Windows driver library that can't be had
// here): its virtual serial ports are Linux pseudo-terminals, each linked as $VSPC_DIR/COMn (else
// in the system temp folder), so any serial program opens the link as it would a serial device.
// Only the members that Lorrevio calls are here. No licence is checked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace FabulaTech.VSPC
{
    public enum FTVSPCDataBits { Five = 5, Six = 6, Seven = 7, Eight = 8 }

    public enum FTVSPCParity { None = 0, Odd = 1, Even = 2, Mark = 3, Space = 4 }

    public enum FTVSPCStopBits { One = 0, OnePointFive = 1, Two = 2 }

    public class FTVSPCControl
    {
        /// <summary>The ports of this process, by name; FTVSPCPort.Attach looks its port up here.</summary>
        internal static readonly List<VirtualPort> Ports = new List<VirtualPort>();

        public string LicensedCompany { get; set; } = "";

        /// <summary>
        /// Opens a pseudo-terminal in raw mode and links its slave end as the port's name in the
        /// ports folder, replacing a link of that name. Throws when this process has the port.
        /// </summary>
        public void CreatePortEx(string name, string description, string licensedCompany)
        {
            lock (Ports)
            {
                if (Find(name) != null)
                    throw new InvalidOperationException("The port " + name + " already exists.");

                int master = Native.posix_openpt(Native.O_RDWR | Native.O_NOCTTY);
                if (master < 0 || Native.grantpt(master) != 0 || Native.unlockpt(master) != 0)
                    throw new IOException("posix_openpt failed: " + Marshal.GetLastWin32Error());

                byte[] termios = new byte[Native.TermiosSize];
                Native.tcgetattr(master, termios);
                Native.cfmakeraw(termios);
                Native.tcsetattr(master, 0, termios);

                // The master reports POLLHUP only once the slave end has been closed: open and
                // close it once, so that the port reads as not opened until a program opens it.
                string slave = Marshal.PtrToStringAnsi(Native.ptsname(master));
                Native.close(Native.open(slave, Native.O_RDWR | Native.O_NOCTTY));

                string link = Path.Combine(Environment.GetEnvironmentVariable("VSPC_DIR") ?? Path.GetTempPath(), name);
                Native.unlink(link);
                if (Native.symlink(slave, link) != 0)
                {
                    Native.close(master);
                    throw new IOException("Cannot create " + link + ": " + Marshal.GetLastWin32Error());
                }

                Ports.Add(new VirtualPort { Name = name, Master = master, Link = link });
            }
        }

        public uint EnumVirtual()
        {
            lock (Ports)
                return (uint)Ports.Count;
        }

        /// <summary>The name of the port at index; busy while an FTVSPCPort is attached to it.</summary>
        public string GetVirtual(uint index, ref bool isBusy)
        {
            lock (Ports)
            {
                VirtualPort port = Ports[(int)index];
                isBusy = port.Attached != null;
                return port.Name;
            }
        }

        /// <summary>Closes the port's pseudo-terminal and deletes its link.</summary>
        public void RemovePort(string name)
        {
            lock (Ports)
            {
                VirtualPort port = Find(name);
                if (port == null)
                    throw new InvalidOperationException("The port " + name + " does not exist.");

                Ports.Remove(port);
                Native.unlink(port.Link);
                Native.close(port.Master);
            }
        }

        internal static VirtualPort Find(string name)
        {
            return Ports.Find(p => p.Name == name);
        }
    }

    internal class VirtualPort
    {
        public string Name;
        public int Master;
        public string Link;
        public FTVSPCPort Attached;
    }

    internal static class Native
    {
        public const int O_RDWR = 2, O_NOCTTY = 0x100;
        public const short POLLIN = 1, POLLHUP = 0x10;
        public const int TermiosSize = 256, CflagOffset = 8;

        [StructLayout(LayoutKind.Sequential)]
        public struct PollFd
        {
            public int fd;
            public short events;
            public short revents;
        }

        [DllImport("libc", SetLastError = true)] public static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] public static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] public static extern int unlockpt(int fd);
        [DllImport("libc", SetLastError = true)] public static extern IntPtr ptsname(int fd);
        [DllImport("libc", SetLastError = true)] public static extern int open(string path, int flags);
        [DllImport("libc", SetLastError = true)] public static extern int close(int fd);
        [DllImport("libc", SetLastError = true)] public static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)] public static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)] public static extern int poll(ref PollFd fds, uint nfds, int timeout);
        [DllImport("libc", SetLastError = true)] public static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc", SetLastError = true)] public static extern int tcsetattr(int fd, int actions, byte[] termios);
        [DllImport("libc", SetLastError = true)] public static extern void cfmakeraw(byte[] termios);
        [DllImport("libc", SetLastError = true)] public static extern int symlink(string target, string link);
        [DllImport("libc", SetLastError = true)] public static extern int unlink(string path);
    }
}
