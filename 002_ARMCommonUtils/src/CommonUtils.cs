/*
 * Static helpers that convert device byte layouts to .NET values and back: little-endian four-byte
 * integers, seconds counted from a fixed epoch, byte/int array widening and narrowing, and
 * marshalled struct images. They also clamp percentages and turn time spans into text. The only
 * shared state is buffSD, which ConvertArrayToInt locks around each use. The config content
 * classes build their serial numbers, versions and config blocks on these helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace ARMCommonUtils
{
    public class CommonUtils
    {
        public CommonUtils() { }

        /// <summary>
        /// Scratch buffer for ConvertArrayToInt; each call overwrites it under a lock on it.
        /// </summary>
        private static int[] buffSD = new int[4];

        public static byte[] ConvertIntToBytes(int intval)
        {
            return BitConverter.GetBytes(intval);
        }

        /// <summary>
        /// Each element is taken as one byte, least significant first, and any length other than
        /// four yields -999. Example: {0x10, 0x0E, 0, 0} gives 16 + 14*256 = 3600.
        /// </summary>
        public static int ConvertDateBytesToSeconds(int[] buffDate)
        {
            if (buffDate.Length != 4)
            {
                return -999;
            }
            int secs = buffDate[0] + (buffDate[1] << 8) + (buffDate[2] << 16) + (buffDate[3] << 24);
            return secs;
        }

        /// <summary>
        /// Uses the same little-endian sum as ConvertDateBytesToSeconds, then adds it as seconds to
        /// the epoch parsed below; a wrong length yields DateTime.MinValue. Example: 3600 seconds
        /// gives one hour past the epoch.
        /// </summary>
        public static DateTime ConvertDateBytesFromSecondsToDT(int[] buffDate)
        {
            if (buffDate.Length != 4)
            {
                return DateTime.MinValue;
            }

            int secs = buffDate[0] + (buffDate[1] << 8) + (buffDate[2] << 16) + (buffDate[3] << 24);

            DateTime dt = DateTime.ParseExact("1/1/2000 00:00:00", "M/d/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            dt = dt.AddSeconds(secs);

            return dt;
        }

        /// <summary>
        /// The serial text is the decimal form of the first four bytes read little-endian, e.g.
        /// {0x39, 0x30, 0, 0} gives "12345"; a null or shorter array yields the text of
        /// int.MinValue.
        /// </summary>
        public static string CreateSerialNumber(byte[] buffSN)
        {
            int value = CommonUtils.ConvertArrayToInt(buffSN, 0);
            return value.ToString();
        }

        /// <summary>
        /// Reads four bytes from startindex, least significant first, and returns int.MinValue when
        /// data is null or fewer than four bytes remain. Example: {0x01, 0x02, 0, 0} at 0 gives 1 +
        /// 2*256 = 513.
        /// </summary>
        public static int ConvertArrayToInt(byte[] data, int startindex)
        {
            int value = int.MinValue;
            if (data == null || data.Length < (startindex + 4))
            {
                return value;
            }

            // Array.Copy widens each byte into an int slot of the shared buffer, held by one
            // caller at a time.
            lock (buffSD)
            {
                Array.Copy(data, startindex, buffSD, 0, 4);
                value = buffSD[0] + (buffSD[1] << 8) + (buffSD[2] << 16) + (buffSD[3] << 24);
            }

            return value;
        }

        /// <summary>
        /// Keeps only the first byte BitConverter yields for each int, which is the low byte on
        /// little-endian hosts, so 0x1234 becomes 0x34; the output length equals the input length.
        /// </summary>
        public static byte[] ConvertIntArrayToByteArray(int[] data)
        {
            if (data == null)
            {
                return null;
            }

            List<byte> list = new List<byte>(data.Length);
            foreach (int d in data)
            {
                list.Add(BitConverter.GetBytes(d)[0]);
            }

            return list.ToArray();
        }

        public static byte[] ConvertIntArrayToByteArray(List<int> data)
        {
            List<byte> list = new List<byte>();

            if (data == null)
            {
                return null;
            }
            foreach (int d in data)
            {
                list.Add(BitConverter.GetBytes(d)[0]);
            }

            return list.ToArray();
        }

        public static int[] ConvertByteArrayToIntArray(byte[] data)
        {
            if (data == null)
            {
                return null;
            }

            List<int> list = new List<int>();
            foreach (byte b in data)
            {
                list.Add(b);
            }

            return list.ToArray();
        }

        public static bool CheckBytesAndStructSize(byte[] bytes, object obj)
        {
            if (bytes == null || obj == null)
            {
                return false;
            }

            return bytes.Length == Marshal.SizeOf(obj);
        }

        /// <summary>
        /// Marshals through a temporary unmanaged block of exactly the struct's size; fDeleteOld is
        /// false because the freshly allocated block holds no earlier structure to release.
        /// </summary>
        public static byte[] StructToByteArray(object p)
        {
            if (p == null)
            {
                return null;
            }

            int size = Marshal.SizeOf(p);
            byte[] bytes = new byte[size];

            IntPtr pTemp = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(p, pTemp, false);
            Marshal.Copy(pTemp, bytes, 0, size);
            Marshal.FreeHGlobal(pTemp);

            return bytes;
        }

        /// <summary>
        /// obj must be non-null, since its runtime type and size drive the unmarshalling. On
        /// success obj is replaced by a new object built from the bytes; on a length mismatch it is
        /// left untouched and the method returns false.
        /// </summary>
        public static bool ByteArrayToStruct(byte[] bytes, ref object obj)
        {
            if (bytes == null)
            {
                return false;
            }

            int size = Marshal.SizeOf(obj);
            if (size != bytes.Length)
            {
                return false;
            }

            IntPtr pTemp = Marshal.AllocHGlobal(size);
            Marshal.Copy(bytes, 0, pTemp, size);
            obj = Marshal.PtrToStructure(pTemp, obj.GetType());
            Marshal.FreeHGlobal(pTemp);

            return true;

        }

        /// <summary>
        /// Clamps to 0..100, e.g. 120 becomes 100 and -5 becomes 0; NaN passes through because both
        /// comparisons are false.
        /// </summary>
        public static double boundPercent(double tempPercent)
        {
            if (tempPercent > 100.0)
                tempPercent = 100.0;

            if (tempPercent < 0.0)
                tempPercent = 0.0;

            return tempPercent;
        }

        /// <summary>
        /// Joins the nonzero day, hour and minute parts with commas, e.g. 26 h 5 min gives "1 day,
        /// 2 hours, 5 minutes"; seconds are dropped, and a zero span gives an empty string.
        /// </summary>
        public static string TimeSpanToLongString(TimeSpan _timeSpan)
        {
            List<string> stringList = new List<string>();
            int totalDays = (int)_timeSpan.TotalHours / 24;
            int totalHours = (int)_timeSpan.TotalHours % 24;

            if ((_timeSpan.TotalMinutes > 0) && (_timeSpan.TotalMinutes < 1))
            {
                return "< 1 minute";
            }

            if (totalDays == 1)
            {
                stringList.Add("1 day");
            }
            else if (totalDays > 1)
            {
                stringList.Add(totalDays.ToString() + " days");
            }

            if (totalHours == 1)
            {
                stringList.Add("1 hour");
            }
            else if (totalHours > 1)
            {
                stringList.Add(_timeSpan.Hours.ToString() + " hours");
            }

            if (_timeSpan.Minutes == 1)
            {
                stringList.Add("1 minute");
            }
            else if (_timeSpan.Minutes > 1)
            {
                stringList.Add(_timeSpan.Minutes.ToString() + " minutes");
            }
            return String.Join(", ", stringList);
        }

        /// <summary>
        /// One inch is exactly 2.54 cm, so 10 in gives 25.4 cm; CentimetersToInches divides by the
        /// same factor.
        /// </summary>
        public static double InchesToCentimeters(double _inches)
        {
            return _inches * 2.54;
        }

        public static double CentimetersToInches(double _centimeters)
        {
            return _centimeters / 2.54;
        }

    }

}
