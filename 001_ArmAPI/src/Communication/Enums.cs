/*
 * Baud rates stored as their bit-per-second values, and the .rml, .rmh and .rmc file kinds
 * numbered 0 to 2.
 */
using ArmAPI.ArmCore;

namespace Communication
{
    public enum ValidBaudRates : int
    {
        Baud19200 = 19200,
        Baud57600 = 57600,
        Baud115200 = 115200,
        Baud576000 = 576000
    };
    public enum FileType : int
    {
        rml = 0,
        rmh = 1,
        rmc = 2
    }
}
