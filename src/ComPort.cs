/*
 * Holds one serial port's settings, including network address, line parameters and flags, as plain
 * settable properties with no checks on their values.
 */
namespace Lorrevio
{
    public class ComPort
    {
        public string portName
        {
            get; set;
        }

        public string nickname
        {
            get; set;
        }

        public string ipAddress
        {
            get; set;
        }

        public int port
        {
            get; set;
        }

        public byte parity
        {
            get; set;
        }

        public int baudrate
        {
            get; set;
        }

        public bool stopbits
        {
            get; set;
        }

        public byte databits
        {
            get; set;
        }

        public short flowControl
        {
            get; set;
        }
        public bool extConfig
        {
            get; set;
        }
        public bool modoConn
        {
            get; set;
        }

        /// <summary>
        /// Leaves string properties null and numeric and flag properties at zero or false until
        /// each is set.
        /// </summary>
        public ComPort()
        {

        }
    }
}
