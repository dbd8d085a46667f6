/*
 * Same sequence as BatteryRequest without sernumfulldatat, giving 38 packed bytes; BatteryContent
 * falls back to it when the longer layout does not match. Reordering or resizing any field shifts
 * every later value.
 */
using System;
using System.Runtime.InteropServices;

namespace ARMCommonUtils.Configuration
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BatteryRequestv114
    {
        public UInt16 flags;
        public UInt16 serialnumber;
        public UInt16 voltage;
        public UInt16 charge;
        public UInt16 temperature;
        public UInt16 cell1;
        public UInt16 cell2;
        public UInt16 cell3;
        public UInt16 cell4;
        public UInt16 cell5;
        public UInt16 cyclesCount;
        public UInt16 fullCapacity;
        public UInt32 fullSerialNum;
        public UInt32 expirationDate;
        public UInt16 cyclesCapacity;
        public UInt16 fullchargeexpired;
        public byte batteryType;
        public byte fastChargex100mA;
    }
}
