namespace Lorrevio
{
    /// <summary>
    /// The frame CRC: CRC-16/MODBUS (initial value 0xFFFF, reflected polynomial 0xA001), sent low
    /// byte first.
    /// </summary>
    public static class Utils
    {
        public static ushort CalculaCRC(ref byte[] buffer, int count)
        {
            ushort crc = 0xFFFF;

            for (int i = 0; i < count; i++)
            {
                crc ^= buffer[i];

                for (int bit = 0; bit < 8; bit++)
                    crc = (ushort)(((crc & 1) != 0) ? ((crc >> 1) ^ 0xA001) : (crc >> 1));
            }

            return crc;
        }

        /// <summary>
        /// Writes the CRC of all but the last two bytes into those two, low byte first.
        /// </summary>
        public static void Calcula_Add(ref byte[] frame)
        {
            ushort crc = CalculaCRC(ref frame, frame.Length - 2);

            frame[frame.Length - 2] = (byte)(crc & 0xFF);
            frame[frame.Length - 1] = (byte)(crc >> 8);
        }
    }
}
