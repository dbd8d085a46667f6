// Stand-in RMU unit (not the product): the unit's end of the serial line, a pseudo-terminal
// opened through libc, and the speed the program's end of the line is set to.
using System;
using System.Runtime.InteropServices;

namespace RmuUnit
{
    public class Line
    {
        [DllImport("libc", SetLastError = true)] static extern int open(string path, int flags);
        [DllImport("libc", SetLastError = true)] static extern int close(int fd);
        [DllImport("libc", SetLastError = true)] static extern IntPtr read(int fd, byte[] buf, IntPtr count);
        [DllImport("libc", SetLastError = true)] static extern IntPtr write(int fd, byte[] buf, IntPtr count);
        [DllImport("libc", SetLastError = true)] static extern int poll(PollFd[] fds, UIntPtr nfds, int timeout);
        [DllImport("libc", SetLastError = true)] static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] static extern uint cfgetospeed(byte[] termios);

        [StructLayout(LayoutKind.Sequential)]
        struct PollFd { public int fd; public short events; public short revents; }

        const int O_RDWR = 2, O_NOCTTY = 0x100, O_NONBLOCK = 0x800;

        private int fd;
        private int hostFd = -1;
        private string hostPath;

        /// <param name="unitEnd">The unit's end of the pty pair.</param>
        /// <param name="hostEnd">The program's end (the COMn link), read only for its speed.</param>
        public Line(string unitEnd, string hostEnd)
        {
            fd = open(unitEnd, O_RDWR | O_NOCTTY);
            if (fd < 0)
                throw new InvalidOperationException("cannot open " + unitEnd + " (errno " + Marshal.GetLastWin32Error() + ")");
            hostPath = hostEnd;
        }

        /// <summary>Waits up to timeoutms for bytes and returns what arrived (empty when none).</summary>
        public byte[] Read(int timeoutms)
        {
            PollFd[] fds = { new PollFd { fd = fd, events = 1 } };
            if (poll(fds, (UIntPtr)1, timeoutms) <= 0 || (fds[0].revents & 1) == 0)
                return new byte[0];
            byte[] buf = new byte[4096];
            long n = (long)read(fd, buf, (IntPtr)buf.Length);
            if (n <= 0)
                return new byte[0];
            Array.Resize(ref buf, (int)n);
            return buf;
        }

        public void Write(byte[] data)
        {
            write(fd, data, (IntPtr)data.Length);
        }

        /// <summary>
        /// The speed the program has set on its end, or 0 when it cannot be read. Linux speed
        /// codes: B19200 14, B38400 15, B57600 0x1001, B115200 0x1002, B576000 0x1006.
        /// </summary>
        public int HostSpeed()
        {
            if (hostFd < 0)
                hostFd = open(hostPath, O_RDWR | O_NOCTTY | O_NONBLOCK);
            byte[] tio = new byte[64];
            if (hostFd < 0 || tcgetattr(hostFd, tio) != 0)
                return 0;
            switch (cfgetospeed(tio))
            {
                case 14: return 19200;
                case 15: return 38400;
                case 0x1001: return 57600;
                case 0x1002: return 115200;
                case 0x1003: return 230400;
                case 0x1004: return 460800;
                case 0x1006: return 576000;
                default: return 0;
            }
        }

        public void Close()
        {
            close(fd);
            if (hostFd >= 0)
                close(hostFd);
        }
    }
}
