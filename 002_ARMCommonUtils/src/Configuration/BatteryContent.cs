/*
 * Turns a raw battery reply into typed battery readings. Bytes, either a slice of a larger reply
 * or a whole payload, go through SetBatteryContent, which tries the BatteryRequest layout first
 * and the shorter BatteryRequestv114 layout second. It unpacks the first match into its private
 * struct field and copies each member into a property that only this assembly can set. The
 * properties reflect the most recent successful call and hold defaults until one succeeds, so
 * callers should check the returned bool before reading them.
 */
using System;
using System.ComponentModel;


namespace ARMCommonUtils.Configuration
{
    public class BatteryContent
    {
        /// <summary>
        /// Last payload decoded with the 42-byte layout; it stays unchanged when a later call
        /// matches the v114 layout instead.
        /// </summary>
        private BatteryRequest battRequest;
        /// <summary>
        /// Last payload decoded with the 38-byte layout; the constructor never assigns it, so it
        /// keeps the struct default until a v114 payload arrives.
        /// </summary>
        private BatteryRequestv114 battReq114;


        public BatteryContent()
        {
            battRequest = new BatteryRequest();
        }

        /// <summary>
        /// Extract the bytes and place them in a structure.
        /// </summary>
        /// <param name="buffer"> Byte array of the entire device response. </param>
        /// <param name="buffindex">  Starting index where the info begins. </param>
        /// <param name="bufflength"> Length of bytes containing the info. </param>
        /// <returns></returns>
        public bool SetBatteryContent(byte[] buffer, int buffindex, int bufflength)
        {
            // create a temporary buffer and attempt to extract the data into the appropriate variables according to the identifier
            byte[] _buffer = new byte[bufflength];
            // Copies only the bufflength bytes starting at buffindex, so the layout check sees the
            // payload alone; a range past the end of buffer makes Array.Copy throw, and a negative
            // length throws when the array is allocated.
            Array.Copy(buffer, buffindex, _buffer, 0, bufflength);

            return SetBatteryContent(_buffer);
        }

        /// <summary>
        /// Returns true and refreshes every property when the bytes match either layout; returns
        /// false and changes nothing otherwise.
        /// </summary>
        public bool SetBatteryContent(byte[] bytes)
        {
            // The longer layout is tried first; with Pack = 1 it is 42 bytes, four more than
            // BatteryRequestv114 because of sernumfulldatat.
            if ((CommonUtils.CheckBytesAndStructSize(bytes, battRequest)))
            {
                // Boxing lets the helper fill the struct through a ref object; the unboxing cast
                // below copies the filled values back into the field, and without it the field
                // would keep its old contents.
                object _battRequest = battRequest;
                CommonUtils.ByteArrayToStruct(bytes, ref _battRequest);
                battRequest = (BatteryRequest)_battRequest;

                // Expiration is held as seconds since midnight on 1 January 2000, so 86400 gives 2
                // January 2000; the invariant culture keeps the month/day order of the epoch
                // string independent of the machine's locale.
                DateTime _epoch = DateTime.ParseExact("1/1/2000 00:00:00", "M/d/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                BatteryExpiration = _epoch.AddSeconds((int)battRequest.expirationDate);

                Charge = battRequest.charge;
                FullSerialNumber = battRequest.fullSerialNum;
                RawSerialNumber = battRequest.serialnumber;
                Flags = battRequest.flags;
                // Raw and short serial numbers are both taken from the same serialnumber field.
                ShortSerialNumber = battRequest.serialnumber;
                Voltage = battRequest.voltage;
                Temperature = battRequest.temperature;
                Cell1 = battRequest.cell1;
                Cell2 = battRequest.cell2;
                Cell3 = battRequest.cell3;
                Cell4 = battRequest.cell4;
                Cell5 = battRequest.cell5;
                CyclesCount = battRequest.cyclesCount;
                FullCapacity = battRequest.fullCapacity;
                SerNumFullDatat_v2Only = battRequest.sernumfulldatat;
                ExpirationDate = battRequest.expirationDate;
                CyclesCapacity = battRequest.cyclesCapacity;
                FullChargeExpired = battRequest.fullchargeexpired;
                BatteryType = battRequest.batteryType;
                FastChargex100mA = battRequest.fastChargex100mA;



                return true;



            }
            else if((CommonUtils.CheckBytesAndStructSize(bytes, battReq114)))
            {
                object _battReq114 = battReq114;
                CommonUtils.ByteArrayToStruct(bytes, ref _battReq114);
                battReq114 = (BatteryRequestv114)_battReq114;

                DateTime _epoch = DateTime.ParseExact("1/1/2000 00:00:00", "M/d/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                BatteryExpiration = _epoch.AddSeconds((int)battReq114.expirationDate);

                Charge = battReq114.charge;
                FullSerialNumber = battReq114.fullSerialNum;
                RawSerialNumber = battReq114.serialnumber;
                Flags = battReq114.flags;
                ShortSerialNumber = battReq114.serialnumber;
                Voltage = battReq114.voltage;
                Temperature = battReq114.temperature;
                Cell1 = battReq114.cell1;
                Cell2 = battReq114.cell2;
                Cell3 = battReq114.cell3;
                Cell4 = battReq114.cell4;
                Cell5 = battReq114.cell5;
                CyclesCount = battReq114.cyclesCount;
                FullCapacity = battReq114.fullCapacity;
                // BatteryRequestv114 has no sernumfulldatat field, so this property gets a fixed
                // value instead; every other assignment mirrors the first branch.
                SerNumFullDatat_v2Only = 9999;
                ExpirationDate = battReq114.expirationDate;
                CyclesCapacity = battReq114.cyclesCapacity;
                FullChargeExpired = battReq114.fullchargeexpired;
                BatteryType = battReq114.batteryType;
                FastChargex100mA = battReq114.fastChargex100mA;

                return true;

            }

            // Neither layout matched, so the properties and both struct fields keep what the
            // previous successful call left.
            return false;
        }


        #region Properties
        /// <summary>
        /// Hidden from property grids; exposes the raw struct from the last 42-byte decode, which
        /// can be older than the current properties if a v114 payload was decoded later.
        /// </summary>
        [Browsable(false)]
        public BatteryRequest BatteryInfo
        {
            get { return battRequest; }
        }

        /// <summary>
        /// Hidden from property grids; raw struct from the last 38-byte decode.
        /// </summary>
        [Browsable(false)]
        public BatteryRequestv114 BatteryInfoV114
        {
            get { return battReq114; }
        }

        // fullSerialNo
        [Description("")]
        [Category("battery_manufacturer_data_t Item")]
        public UInt32 FullSerialNumber { get; internal set; }


        /// <summary>
        /// Has no Category, so a property grid shows it outside the battery groups; it always holds
        /// the same value as ShortSerialNumber.
        /// </summary>
        public UInt16 RawSerialNumber { get; internal set; }

        // charge
        [Description("")]
        [Category("Battery_Data_t Item")]
        public UInt16 Charge { get; internal set; }

        // batteryExpiration
        public DateTime BatteryExpiration { get; internal set; }

        // flags
        [Description("")]
        [Category("Battery_Data_t Item")]
        public UInt16 Flags { get; internal set; }

        // shortSerialNumber
        [Description("")]
        [Category("Battery_Data_t Item")]
        public UInt16 ShortSerialNumber { get; internal set; }

        // voltage
        [Description("")]
        [Category("Battery_Data_t Item")]
        public UInt16 Voltage { get; internal set; }

        // temperature
        [Description("")]
        [Category("Battery_Data_t Item")]
        public UInt16 Temperature { get; internal set; }

        // cell1
        [Description("")]
        [Category("Battery_Data_t Item")]
        public UInt16 Cell1 { get; internal set; }

        // cell2
        [Description("")]
        [Category("Battery_Data_t Item")]
        public UInt16 Cell2 { get; internal set; }

        // cell3
        [Description("")]
        [Category("Battery_Data_t Item")]
        public UInt16 Cell3 { get; internal set; }

        // cell4
        [Description("")]
        [Category("Battery_Data_t Item")]
        public UInt16 Cell4 { get; internal set; }

        // cell5
        [Description("")]
        [Category("Battery_Data_t Item")]
        public UInt16 Cell5 { get; internal set; }

        // cyclesCount
        [Description("")]
        [Category("Battery_Data_t Item")]
        public UInt16 CyclesCount { get; internal set; }

        // fullCapacity
        [Description("")]
        [Category("Battery_Data_t Item")]
        public UInt16 FullCapacity { get; internal set; }

        // SerNumFullDatat_v2Only
        [Description("")]
        [Category("Battery_Data_t Item")]
        public UInt32 SerNumFullDatat_v2Only { get; internal set; }

        // expirationDate
        [Description("")]
        [Category("battery_manufacturer_data_t Item")]
        public UInt32 ExpirationDate { get; internal set; }

        // cyclesCapacity
        [Description("")]
        [Category("battery_manufacturer_data_t Item")]
        public UInt16 CyclesCapacity { get; internal set; }

        // fullChargeExpired
        [Description("")]
        [Category("battery_manufacturer_data_t Item")]
        public UInt16 FullChargeExpired { get; internal set; }

        // batteryType
        [Description("")]
        [Category("battery_manufacturer_data_t Item")]
        public byte BatteryType { get; internal set; }

        // fastChargex100mA
        [Description("")]
        [Category("battery_manufacturer_data_t Item")]
        public byte FastChargex100mA { get; internal set; }

        #endregion Properties
    }
}
