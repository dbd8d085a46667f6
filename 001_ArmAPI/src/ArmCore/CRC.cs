using System;

namespace ArmAPI.ArmCore
{
    /// <summary>
    /// CRC16 of the serial frames and files: polynomial 0x1021, no reflection, stored low byte
    /// first.
    /// </summary>
    public class CRC
    {
        public byte[] CRC16(byte[] data, int seed = 0xFFFF)
        {
            int crc = seed;
            foreach (byte b in data)
            {
                crc ^= b << 8;
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 0x8000) != 0 ? ((crc << 1) ^ 0x1021) & 0xFFFF : (crc << 1) & 0xFFFF;
            }
            return new byte[] { (byte)(crc & 0xFF), (byte)(crc >> 8) };
        }

        public byte[] AppendBytes(byte[] first, byte[] second)
        {
            byte[] result = new byte[first.Length + second.Length];
            Buffer.BlockCopy(first, 0, result, 0, first.Length);
            Buffer.BlockCopy(second, 0, result, first.Length, second.Length);
            return result;
        }

        /// <summary>
        /// True when the last two bytes are the CRC of the bytes before them.
        /// </summary>
        public bool CheckCRC(byte[] frame)
        {
            if (frame == null || frame.Length < 2)
                return false;
            byte[] data = new byte[frame.Length - 2];
            Array.Copy(frame, data, data.Length);
            byte[] crc = CRC16(data);
            return crc[0] == frame[frame.Length - 2] && crc[1] == frame[frame.Length - 1];
        }
    }
}
