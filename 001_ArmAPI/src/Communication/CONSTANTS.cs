using System;

namespace Communication
{
    /// <summary>
    /// Holds the raw command frames and fixed replies of the unit's serial protocol; changing a
    /// byte changes what is sent on the wire.
    /// </summary>
    public static class CONSTANTS
    {

        /// <summary>
        /// Commands the host sends start with the success prefix byte; queries further down start
        /// with the failure prefix byte.
        /// </summary>
        public static readonly byte[] CMD_ENABLE_STREAMING = { 0x21, 0x13, 0x02, 0x00, 0x01, 0x00 };

        /// <summary>
        /// Differs from the enable command only in the value byte, which is zero here.
        /// </summary>
        public static readonly byte[] CMD_DISABLE_STREAMING = { 0x21, 0x13, 0x02, 0x00, 0x00, 0x00 };

        public static readonly byte[] CMD_MAINTENANCE_MODE = { 0x21, 0x10, 0x02, 0x00, 0x01, 0x00 };

        public static readonly byte[] CMD_NORMAL_MODE = { 0x21, 0x10, 0x02, 0x00, 0x00, 0x00 };

        /// <summary>
        /// Only the header is held here; the caller appends the four byte rate value, matching the
        /// length byte of four.
        /// </summary>
        public static readonly byte[] CMD_BAUD_RATE = { 0x21, 0x2D, 0x04, 0x00 };

        /// <summary>
        /// A ping carries no payload, so the length byte is zero; the expected reply is
        /// CMD_PING_RESPONSE.
        /// </summary>
        public static readonly byte[] CMD_PING = { 0x21, 0x00, 0x00, 0x00 };

        /// <summary>
        /// Opening and closing a session differ only in the value byte, one to open and zero to
        /// close.
        /// </summary>
        public static readonly byte[] CMD_SESSION_OPEN = { 0x21, 0x30, 0x02, 0x00, 0x01, 0x00 };

        public static readonly byte[] CMD_SESSION_CLOSE = { 0x21, 0x30, 0x02, 0x00, 0x00, 0x00 };

        public static readonly byte[] CMD_SET_UNIT_DATETIME = { 0x21, 0x05, 0x04, 0x00 }; // + 4 byte binary value

        public static readonly byte[] CMD_SET_UNIT_CONFIG = { 0x21, 0x02 }; // + 2 byte length + cfgdata(2 bytes each)

        // SUCCESS/FAILURE FORMAT
        //  2 identifier bytes
        //  1 byte error/failed
        //  1 byte high/low byte indicator
        //  1 byte length of payload or length of failure code
        //  payload
        //  2 byte CRC

        // bit in first position indicates SUCCESS
        public static readonly byte CMD_SUCCESS_PREFIX = 0x21;

        // bit in first position indicates FAILURE
        public static readonly byte CMD_FAILURE_PREFIX = 0x3F;

        // byte 0x06 is the ACK
        public static readonly byte CMD_RESPONSE_ACK = 0x06;

        // byte 0x15 is the NAK
        public static readonly byte CMD_RESPONSE_NAK = 0x15;

        // 1 byte failure code
        public static readonly byte[] CMD_UNIT_SERIALNUMBER = { 0x3F, 0x02, 0x01, 0x00, 0x01 };

        // 1 byte low rpm count
        // 1 byte high rpm count
        // 1 byte low site load count
        // 1 byte high site load count
        // 1 byte low ship count
        // 1 byte high ship count
        public static readonly byte[] CMD_MOTOR_TALLY = { 0x3F, 0x28, 0x01, 0x00, 0x06 };

        // 1 byte number of miliseconds to wait between each triggering
        public static readonly byte[] CMD_MOTOR_CONFIG = { 0x3F, 0x02, 0x01, 0x00, 0x05 };

        /// <summary>
        /// Shares the header of the serial number and motor config queries; only the trailing
        /// selector byte differs.
        /// </summary>
        public static readonly byte[] CMD_UNIT_PROTOCOL = { 0x3F, 0x02, 0x01, 0x00, 0x03 };

        // 1 byte percentage
        // 1 byte voltage = 1 + (voltageByte * 0.2)
        public static readonly byte[] CMD_BATTERY_INFO = { 0x3F, 0x18, 0x00, 0x00 };

        // 4 bytes in little endian order as binary data containing the numbers of seconds since January 1st, 1970 (unix epoch)
        public static readonly byte[] CMD_GET_UNIT_DATETIME = { 0x3F, 0x05, 0x00, 0x00 };

        // Software Version 's' length characters yeilding "#.#"
        public static readonly byte[] CMD_UNIT_SW_VERSION = { 0x3F, 0x28, 0x01, 0x00, 0x07 };

        // Boot Version 's' length characters yeilding "#.#"
        public static readonly byte[] CMD_UNIT_BOOTLOADER = { 0x3F, 0x28, 0x01, 0x00, 0x0D };

        // length of unit config
        public static readonly byte[] CMD_UNIT_CONFIG = { 0x3F, 0x02, 0x01, 0x00 };

        // 1 byte pointer
        public static readonly byte[] CMD_LOG_WRITE_POINTER = { 0x3F, 0x28, 0x01, 0x00, 0x01 };

        // 1 byte hi pointer
        // 1 byte low pointer
        public static readonly byte[] CMD_LOG_READ_POINTER = { 0x3F, 0x28, 0x01, 0x00, 0x02 };

        // 1 byte to begin transfer
        public static readonly byte[] CMD_RETRIEVE_LOG = { 0x3F, 0x0C, 0x01, 0x00, 0x01 };

        // 2 bytes length 20 to 0xFF where value limited what devices can handle
        public static readonly byte[] CMD_DATA_BLOCK = { 0x3F, 0x0D, 0x00, 0x00 };

        // CMD_RETRIEVE_LOG with 0x00 instead of 0x01 to end retrieval
        public static readonly byte[] CMD_RETRIEVE_LOG_TERMINATE = { 0x3F, 0x0C, 0x01, 0x00, 0x00 };

        // 1 byte pointer
        public static readonly byte[] CMD_HISTORY_POINTER = { 0x3F, 0x28, 0x01, 0x00, 0x00 };

        // 1 byte to begin transfer
        public static readonly byte[] CMD_RETRIEVE_HISTORY = { 0x3F, 0x0B, 0x01, 0x00, 0x01 };

        // CMD_RETRIEVE_HISTORY with 0x00 instead of 0x01 to end retrieval
        public static readonly byte[] CMD_RETRIEVE_HISTORY_TERMINATE = { 0x3F, 0x0B, 0x01, 0x00, 0x00 };

        // 1 byte - 0x00 normal, 0x01 maintenance
        public static readonly byte[] CMD_GET_MODE = { 0x3F, 0x10, 0x00, 0x00 };

        // 1 byte - 0x00 open, 0x01 connected, 0x02 busy
        public static readonly byte[] CMD_GET_SESSION = { 0x3F, 0x30, 0x00, 0x00 };


        ////////////////////////////////////////////////////////////////////
        // STATIC RMU RESPONSES
        public static readonly byte[] CMD_PING_RESPONSE = { 0x21, 0x00, 0x00, 0x00, 0x3A, 0xC5 };

        // if maintenencemode is already enabled
        public static readonly byte[] CMD_MAINTENANCE_MODE_SUCCESS = { 0x21, 0x10, 0x01, 0x00, 0x01 };

        // if maintenencemode is already disabled
        public static readonly byte[] CMD_NORMAL_MODE_SUCCESS = { 0x21, 0x10, 0x01, 0x00, 0x00 };

        /// <summary>
        /// Full session replies including their trailing checksum bytes, so they can be compared
        /// byte for byte against what the unit returns.
        /// </summary>
        public static readonly byte[] CMD_SESSION_AVAILABLE = { 0x21, 0x30, 0x01, 0x00, 0x00, 0x30, 0xA8 };

        public static readonly byte[] CMD_SESSION_CONNECTED = { 0x21, 0x30, 0x01, 0x00, 0x01, 0x11, 0xB8 };

        /// <summary>
        /// Unlike the available and connected replies, this one carries no checksum bytes, so only
        /// a prefix of the reply can match it.
        /// </summary>
        public static readonly byte[] CMD_SESSION_BUSY = { 0x21, 0x30, 0x01, 0x00, 0x02 };

        /// <summary>
        /// Fixed reply including checksum that the unit sends when a streaming command is accepted.
        /// </summary>
        public static readonly byte[] CMD_STREAMING_SUCCESS = { 0x21, 0x13, 0x00, 0x00, 0x09, 0xDF };


        ////////////////////////////////////////////////////////////////////////////
        // Specific BAUD RATES
        public static readonly int BAUD_RATE_19200 = 19200;
        public static readonly int BAUD_RATE_57600 = 57600;
        public static readonly int BAUD_RATE_115200 = 115200;
        public static readonly int BAUD_RATE_576000 = 576000;

    }
}
