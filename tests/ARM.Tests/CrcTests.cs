/*
 * Checks the CRC helper on fixed reply frames: each must pass CheckCRC, one altered byte must fail
 * it, and CRC16 of the session request must give its two bytes low byte first.
 */
using ArmAPI.ArmCore;
using Communication;
using Xunit;

namespace ARM.Tests
{
    public class CrcTests
    {
        [Fact]
        public void FixedRepliesCarryTheirCrcLowByteFirst()
        {
            var crc = new CRC();
            foreach (var reply in new[] { CONSTANTS.CMD_PING_RESPONSE, CONSTANTS.CMD_SESSION_AVAILABLE,
                CONSTANTS.CMD_SESSION_CONNECTED, CONSTANTS.CMD_STREAMING_SUCCESS })
                Assert.True(crc.CheckCRC(reply));
            Assert.Equal(new byte[] { 0x62, 0xB9 }, crc.CRC16(CONSTANTS.CMD_GET_SESSION));
        }

        [Fact]
        public void AFrameWithAChangedByteIsRefused()
        {
            // Cloned so that changing a byte leaves the shared constant frame intact for the other
            // test.
            var frame = (byte[])CONSTANTS.CMD_SESSION_CONNECTED.Clone();
            frame[4] = 0x02;
            Assert.False(new CRC().CheckCRC(frame));
        }
    }
}
