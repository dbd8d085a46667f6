/*
 * Holds the ARM1 protocol, mechanical calibration and motor blocks on top of the shared blocks in
 * ConfigContent, and moves each block between its marshalled byte image and a typed property. Each
 * setter checks the byte count against the marshalled size of the current value, unmarshals the
 * bytes into a new object and stores it back. Each getter marshals the current value.
 */
using System;


namespace ARMCommonUtils
{
    [Serializable]
    public class ConfigArm1Content : ConfigContent
    {

        #region Protocol Cfg

        public ARM1ProtocolCfg ProtocolCfg { get; set; }
        #endregion

        #region mech cal cfg
        public ARM1MechCalCfg MechCalCfg { get; set; }
        #endregion

        #region motor cfg
        public ARM1MotorCfg MotorCfg { get; set; }
        #endregion

        #region General ARM1
        public ConfigArm1Content()
        { 
        }
        #endregion

        #region InitConfig
        #region Mech Cal
        /// <summary>
        /// The size check uses the current MechCalCfg, so a null value or a byte count that differs
        /// from its marshalled size returns false and leaves the value unchanged.
        /// </summary>
        public override bool SetMechCal(byte[] bytes)
        {
            if (CheckBytesAndStructSize(bytes, MechCalCfg) == false)
            {
                return false;
            }

            object tempObj = MechCalCfg;
            CommonUtils.ByteArrayToStruct(bytes, ref tempObj);
            // The cast turns the freshly unmarshalled object back into the property's type, and
            // assigning it replaces the old value as a whole.
            this.MechCalCfg = (ARM1MechCalCfg)tempObj;

            return true;
        }

        public override byte[] GetMechCal()
        {
            return CommonUtils.StructToByteArray(MechCalCfg);
        }
        #endregion

        #region motor cfg
        public override bool SetMotorConfig(byte[] bytes)
        {
            if (CheckBytesAndStructSize(bytes, MotorCfg) == false)
            {
                return false;
            }

            object tempObj = MotorCfg;
            CommonUtils.ByteArrayToStruct(bytes, ref tempObj);
            this.MotorCfg = (ARM1MotorCfg)tempObj;

            return true;
        }

        public override byte[] GetMotorConfig()
        {
            return CommonUtils.StructToByteArray(MotorCfg);
        }
        #endregion

        #region Therapy Cfg
        public override bool SetProtocol(byte[] bytes)
        {
            if (CheckBytesAndStructSize(bytes, ProtocolCfg) == false)
            {
                return false;
            }

            object tempObj = ProtocolCfg;
            CommonUtils.ByteArrayToStruct(bytes, ref tempObj);
            this.ProtocolCfg = (ARM1ProtocolCfg)tempObj;

            return true;
        }

        public override byte[] GetProtocol()
        {
            return CommonUtils.StructToByteArray(ProtocolCfg);
        }
        #endregion
        #endregion

    }
}
