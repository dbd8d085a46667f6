/*
 * Command handler that sets no command bytes and overrides nothing.
 */
namespace ArmAPI.ArmCore
{
    public class ARMCmdXXX : ARMCmdHandler
    {

        public ARMCmdXXX()
        {
            
        }

    }
}
