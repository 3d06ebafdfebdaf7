// Stand-in for the Ethernet-serial device on the other end of Lorrevio's TCP link (hardware that
// can't be had here). Frames are [type, arg, length, payload..., CRC low, CRC high] with the CRC
// of src/Utils.cs. Its serial side has a loopback plug (TX to RX, RTS to CTS): data (type 1) and
// CTS (type 2) frames go back as they came. It keeps a line configuration that a type 3 arg 2
// frame sets and a type 3 arg 0 frame asks for, and answers each heartbeat (type 4).
//   mono EthSerialDevice.exe listen PORT        accepts one connection on 127.0.0.1:PORT
//   mono EthSerialDevice.exe connect HOST PORT  connects to the program listening as a TCP server
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Lorrevio;

namespace EthSerialDevice
{
    static class Program
    {
        // Byte 3 of a configuration frame (0x60: 8 data bits, no parity, one stop bit) and the
        // baud rate, sent in bytes 4 to 6.
        static byte line = 0x60;
        static int baudrate = 9600;
        static NetworkStream stream;

        static int Main(string[] args)
        {
            TcpClient client;

            if (args.Length == 2 && args[0] == "listen")
            {
                TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[1]));
                listener.Start();
                Console.WriteLine("listening on 127.0.0.1:" + args[1]);
                client = listener.AcceptTcpClient();
                listener.Stop();
            }
            else if (args.Length == 3 && args[0] == "connect")
            {
                client = new TcpClient(args[1], int.Parse(args[2]));
            }
            else
            {
                Console.Error.WriteLine("usage: EthSerialDevice listen PORT | connect HOST PORT");
                return 2;
            }

            Console.WriteLine("connected to " + client.Client.RemoteEndPoint);
            client.NoDelay = true;
            stream = client.GetStream();

            List<byte> pending = new List<byte>();
            byte[] buffer = new byte[4096];
            int n;

            while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                pending.AddRange(new ArraySegment<byte>(buffer, 0, n));

                while (pending.Count >= 5)
                {
                    byte[] frame = Take(pending);
                    if (frame == null)
                        break;
                    Receive(frame);
                }
            }

            Console.WriteLine("connection closed");
            return 0;
        }

        /// <summary>
        /// The next whole frame of pending, by its length byte; the program's data frames wrap that
        /// byte past 255 bytes, so a read whose CRC checks as a whole is one frame too. A frame whose
        /// CRC is wrong is dropped with all that is pending.
        /// </summary>
        static byte[] Take(List<byte> pending)
        {
            int size = pending[2] + 5;
            byte[] all = pending.ToArray();

            if (pending.Count >= size && CrcOk(all, size))
            {
                byte[] frame = pending.GetRange(0, size).ToArray();
                pending.RemoveRange(0, size);
                return frame;
            }
            if (CrcOk(all, all.Length))
            {
                pending.Clear();
                return all;
            }
            if (pending.Count < size)
                return null;

            Console.WriteLine("CRC error, dropped: " + BitConverter.ToString(all));
            pending.Clear();
            return null;
        }

        static bool CrcOk(byte[] data, int size)
        {
            ushort crc = Utils.CalculaCRC(ref data, size - 2);
            return data[size - 2] == (crc & 0xFF) && data[size - 1] == (crc >> 8);
        }

        /// <summary>The 24-bit little-endian baud rate of a configuration frame, bytes 4 to 6.</summary>
        static int Baudrate(byte[] frame)
        {
            return frame[4] | (frame[5] << 8) | (frame[6] << 16);
        }

        static void Receive(byte[] frame)
        {
            Print("recv", frame);

            switch (frame[0])
            {
                case 1:
                case 2:
                    Send(frame);
                    break;

                case 3:
                    if (frame[1] == 2 && frame.Length >= 9)
                    {
                        line = frame[3];
                        baudrate = Baudrate(frame);
                    }
                    else if (frame[1] == 0)
                    {
                        Send(Frame(3, 1, new byte[] { line, (byte)baudrate, (byte)(baudrate >> 8), (byte)(baudrate >> 16) }));
                    }
                    break;

                case 4:
                    Send(Frame(4, 2, new byte[0]));
                    break;
            }
        }

        static byte[] Frame(byte type, byte arg, byte[] payload)
        {
            byte[] frame = new byte[payload.Length + 5];
            frame[0] = type;
            frame[1] = arg;
            frame[2] = (byte)payload.Length;
            Array.Copy(payload, 0, frame, 3, payload.Length);
            Utils.Calcula_Add(ref frame);
            return frame;
        }

        static void Send(byte[] frame)
        {
            Print("send", frame);
            stream.Write(frame, 0, frame.Length);
        }

        static void Print(string direction, byte[] frame)
        {
            string text = direction + " type " + frame[0] + " arg " + frame[1] + ": " + BitConverter.ToString(frame, 3, frame.Length - 5);

            if (frame[0] == 3 && frame.Length >= 9)
            {
                string parity;
                switch (frame[3] & 0x86)
                {
                    case 0x00: parity = "none"; break;
                    case 0x02: parity = "odd"; break;
                    case 0x06: parity = "even"; break;
                    case 0x82: parity = "mark"; break;
                    case 0x86: parity = "space"; break;
                    default: parity = "?"; break;
                }
                text += " (" + Baudrate(frame) + " baud, " + (((frame[3] & 0x60) >> 5) + 5) + " data bits, parity " + parity + ", " + ((frame[3] & 0x08) != 0 ? 2 : 1) + " stop bits)";
            }

            Console.WriteLine(text);
        }
    }
}
