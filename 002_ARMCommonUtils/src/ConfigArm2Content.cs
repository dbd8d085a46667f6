/*
 * Holds the seven ARM2 blocks (protocol, mechanical calibration, motor, soft start, therapy, flex
 * compensation and product) on top of the shared blocks in ConfigContent. It converts each block
 * between its marshalled byte image and a typed property. Every setter checks the byte count
 * against the marshalled size of the current value, unmarshals the bytes into a new object and
 * assigns it. Every getter marshals the current value, so a Get after a successful Set returns
 * bytes of the same length.
 */
using System;

namespace ARMCommonUtils
{
    [Serializable]
    public class ConfigArm2Content : ConfigContent
    {
        #region Protocol Cfg

        public ARM2ProtocolCfg ProtocolCfg { get; set; }
        #endregion

        #region mech cal cfg
        public ARM2MechCalCfg MechCalCfg { get; set; }
        #endregion

        #region motor cfg
        public ARM2MotorCfg MotorCfg { get; set; }
        #endregion

        #region soft start cfg
        public ARM2SoftStartCfg SoftStartCfg { get; set; }
        #endregion

        #region therapy cfg
        public ARM2TherapyCfg TherapyCfg { get; set; }
        #endregion

        #region flex comp cfg
        public ARM2FlexCompCfg FlexCompCfg { get; set; }
        #endregion

        #region product cfg
        public ARM2ProductCfg ProductCfg { get; set; }
        #endregion

        #region General ARM2

        public ConfigArm2Content()
        { 
        }
        #endregion

        #region InitConfig
        #region Therapy Cfg
        /// <summary>
        /// A null current ProtocolCfg, or a length that differs from its marshalled size, fails
        /// here before any unmarshalling and keeps the old value.
        /// </summary>
        public override bool SetProtocol(byte[] bytes)
        {
            if (CheckBytesAndStructSize(bytes, ProtocolCfg) == false)
            {
                return false;
            }

            object tempObj = ProtocolCfg;
            CommonUtils.ByteArrayToStruct(bytes, ref tempObj);
            this.ProtocolCfg = (ARM2ProtocolCfg)tempObj;

            return true;
        }

        /// <summary>
        /// Returns null when ProtocolCfg is null, through StructToByteArray.
        /// </summary>
        public override byte[] GetProtocol()
        {
            return CommonUtils.StructToByteArray(ProtocolCfg);
        }
        #endregion

        #region Mech Cal
        public override bool SetMechCal(byte[] bytes)
        {
            if (CheckBytesAndStructSize(bytes, MechCalCfg) == false)
            {
                return false;
            }

            object tempObj = MechCalCfg;
            CommonUtils.ByteArrayToStruct(bytes, ref tempObj);
            this.MechCalCfg = (ARM2MechCalCfg)tempObj;

            return true;
        }

        public override byte[] GetMechCal()
        {
            return CommonUtils.StructToByteArray(MechCalCfg);
        }
        #endregion

        #region motor cfg
        /// <summary>
        /// Follows the same validate, unmarshal and assign sequence; the new object replaces
        /// MotorCfg only after the size check passes.
        /// </summary>
        public override bool SetMotorConfig(byte[] bytes)
        {
            if (CheckBytesAndStructSize(bytes, MotorCfg) == false)
            {
                return false;
            }

            object tempObj = MotorCfg;
            CommonUtils.ByteArrayToStruct(bytes, ref tempObj);
            this.MotorCfg = (ARM2MotorCfg)tempObj;

            return true;
        }

        public override byte[] GetMotorConfig()
        {
            return CommonUtils.StructToByteArray(MotorCfg);
        }
        #endregion

        #region soft start cfg
        /// <summary>
        /// ConfigContent only stubs out the soft start block, so this override is what makes it
        /// settable for ARM2.
        /// </summary>
        public override bool SetSoftStartCfg(byte[] bytes)
        {
            if (CheckBytesAndStructSize(bytes, SoftStartCfg) == false)
            {
                return false;
            }

            object tempObj = SoftStartCfg;
            CommonUtils.ByteArrayToStruct(bytes, ref tempObj);
            this.SoftStartCfg = (ARM2SoftStartCfg)tempObj;

            return true;
        }

        public override byte[] GetSoftStartCfg()
        {
            return CommonUtils.StructToByteArray(SoftStartCfg);
        }
        #endregion

        #region therapy cfg
        /// <summary>
        /// The therapy block follows the same path, and its bytes must match the marshalled size of
        /// the current TherapyCfg exactly.
        /// </summary>
        public override bool SetTherapyCfg(byte[] bytes)
        {
            if (CheckBytesAndStructSize(bytes, TherapyCfg) == false)
            {
                return false;
            }

            object tempObj = TherapyCfg;
            CommonUtils.ByteArrayToStruct(bytes, ref tempObj);
            this.TherapyCfg = (ARM2TherapyCfg)tempObj;

            return true;
        }

        public override byte[] GetTherapyCfg()
        {
            return CommonUtils.StructToByteArray(TherapyCfg);
        }
        #endregion

        #region flex comp cfg
        /// <summary>
        /// The flex compensation block is also stubbed in ConfigContent and is accepted here under
        /// the same exact-size rule.
        /// </summary>
        public override bool SetFlexCompCfg(byte[] bytes)
        {
            if (CheckBytesAndStructSize(bytes, FlexCompCfg) == false)
            {
                return false;
            }

            object tempObj = FlexCompCfg;
            CommonUtils.ByteArrayToStruct(bytes, ref tempObj);
            this.FlexCompCfg = (ARM2FlexCompCfg)tempObj;

            return true;
        }

        public override byte[] GetFlexCompCfg()
        {
            return CommonUtils.StructToByteArray(FlexCompCfg);
        }
        #endregion

        #region product cfg
        /// <summary>
        /// The product block, also stubbed in the base class, is replaced as a whole from a byte
        /// image of its marshalled size.
        /// </summary>
        public override bool SetProductCfg(byte[] bytes)
        {
            if (CheckBytesAndStructSize(bytes, ProductCfg) == false)
            {
                return false;
            }

            object tempObj = ProductCfg;
            CommonUtils.ByteArrayToStruct(bytes, ref tempObj);
            this.ProductCfg = (ARM2ProductCfg)tempObj;

            return true;
        }

        /// <summary>
        /// Marshals the current ProductCfg, and SetProductCfg accepts these same bytes back.
        /// </summary>
        public override byte[] GetProductCfg()
        {
            return CommonUtils.StructToByteArray(ProductCfg);
        }
        #endregion
        #endregion

    }
}
