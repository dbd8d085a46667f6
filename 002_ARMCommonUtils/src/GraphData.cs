/*
 * Holds one timestamped sample of stroke, pressure, voltage, temperature and battery readings.
 * Setters store a value as given, and most getters convert it on each read. Writing a getter's
 * result back through its setter therefore converts it a second time. The two bool flags are set
 * only by callers and never from the stored values.
 */
using System;
using System.Collections.Generic;

namespace ARMCommonUtils
{
    public class GraphData
    {
        public DateTime timestamp { get; set; }
        bool numerical = false;
        bool numericalCompression = false;
        private double stroke_start;
        private double stroke_depth;
        private double stroke_initial_pos;
        private double stroke_down_pwm;
        private double stroke_dec_down;
        private double stroke_down_duration;
        private double stroke_hold_pwm;
        private double stroke_hold_duration;
        private double stroke_down_position;
        private double stroke_hold_pos;
        private double stroke_acc_up;
        private double stroke_dec_up;
        private double stroke_up_pwm;
        private double stroke_up_duration;
        private double stroke_end_pos;
        private double stroke_data_1;
        private double stroke_data_2;
        private double stroke_data_3;
        private double stroke_data_4;
        private double stroke_decomp_mils;
        private double prest_mils;
        private double pstall_mils;
        private double stroke_flex_mils;
        private double stroke_hold_pvdd;
        private double stroke_hold_current;
        private double pvdd;
        private double temperature_1;
        private double temperature_2;
        private double temperature_3;
        private double battid;
        private double battery_charge;
        private double battery_temperature;
        /// <summary>
        /// Empty means no compression type. CompressionIdentifier only compares this against "", so
        /// null also counts as a type being present.
        /// </summary>
        public string compressionType = "";
        /// <summary>
        /// Kept unconverted; getBatteryData converts a copy on each call.
        /// </summary>
        private List<double> battery_data = new List<double>();

        /// <summary>
        /// Sets timestamp to DateTime.MinValue, the same value an unset DateTime holds.
        /// </summary>
        public GraphData()
        {
            this.timestamp = DateTime.MinValue;
        }

        public GraphData(DateTime _timestamp)
        {
            this.timestamp = _timestamp;
        }

        public bool ContainsNumericalData { set { numerical = value; } get { return numerical; } }

        public bool ContainsCompressionData { set { numericalCompression = value; } get { return numericalCompression; } }

        /// <summary>
        /// Computed from compressionType on every read rather than stored.
        /// </summary>
        public bool CompressionIdentifier
        {
            get
            {
                if (compressionType != "")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Distance getters scale through Translate_PistonDistance, so a stored 12 reads as 50.
        /// </summary>
        public double Stroke_start { set { stroke_start = value; } get { return Translate_PistonDistance(stroke_start); } }

        public double Stroke_depth { set { stroke_depth = value; } get { return Translate_PistonDistance(stroke_depth); } }

        public double Stroke_initial_pos { set { stroke_initial_pos = value; } get { return Translate_PistonDistance(stroke_initial_pos); } }

        /// <summary>
        /// PWM, the four stroke_data values, battid and battery charge are returned exactly as
        /// stored.
        /// </summary>
        public double Stroke_down_pwm { set { stroke_down_pwm = value; } get { return stroke_down_pwm; } }

        public double Stroke_dec_down { set { stroke_dec_down = value; } get { return Translate_PistonDistance(stroke_dec_down); } }

        /// <summary>
        /// Duration getters call Translate_MotorDuration with its default ticks = true, which
        /// returns the value unchanged. The divide-by-60 branch is never reached from this class.
        /// </summary>
        public double Stroke_down_duration { set { stroke_down_duration = value; } get { return Translate_MotorDuration(stroke_down_duration); } }

        public double Stroke_hold_pwm { set { stroke_hold_pwm = value; } get { return stroke_hold_pwm; } }

        public double Stroke_hold_duration { set { stroke_hold_duration = value; } get { return Translate_MotorDuration(stroke_hold_duration); } }

        public double Stroke_down_position { set { stroke_down_position = value; } get { return Translate_PistonDistance(stroke_down_position); } }

        public double Stroke_hold_pos { set { stroke_hold_pos = value; } get { return Translate_PistonDistance(stroke_hold_pos); } }

        public double Stroke_acc_up { set { stroke_acc_up = value; } get { return Translate_PistonDistance(stroke_acc_up); } }

        public double Stroke_dec_up { set { stroke_dec_up = value; } get { return Translate_PistonDistance(stroke_dec_up); } }

        public double Stroke_up_pwm { set { stroke_up_pwm = value; } get { return stroke_up_pwm; } }

        public double Stroke_up_duration { set { stroke_up_duration = value; } get { return Translate_MotorDuration(stroke_up_duration); } }

        public double Stroke_end_pos { set { stroke_end_pos = value; } get { return Translate_PistonDistance(stroke_end_pos); } }

        public double Stroke_data_1 { set { stroke_data_1 = value; } get { return stroke_data_1; } }

        public double Stroke_data_2 { set { stroke_data_2 = value; } get { return stroke_data_2; } }

        public double Stroke_data_3 { set { stroke_data_3 = value; } get { return stroke_data_3; } }

        public double Stroke_data_4 { set { stroke_data_4 = value; } get { return stroke_data_4; } }

        /// <summary>
        /// Mils, millivolt and milliamp values are divided by 1000 when read. For example, 3300
        /// reads as 3.3.
        /// </summary>
        public double Stroke_decomp_mils { set { stroke_decomp_mils = value; } get { return Translate_mils(stroke_decomp_mils); } }

        public double Prest_mils { set { prest_mils = value; } get { return Translate_mils(prest_mils); } }

        public double Pstall_mils { set { pstall_mils = value; } get { return Translate_mils(pstall_mils); } }

        public double Stroke_flex_mils { set { stroke_flex_mils = value; } get { return Translate_mils(stroke_flex_mils); } }

        public double Stroke_hold_pvdd { set { stroke_hold_pvdd = value; } get { return Translate_mV(stroke_hold_pvdd); } }

        /// <summary>
        /// The current reading uses the same divide-by-1000 as the voltage readings.
        /// </summary>
        public double Stroke_hold_current { set { stroke_hold_current = value; } get { return Translate_mV(stroke_hold_current); } }

        public double Pvdd { set { pvdd = value; } get { return Translate_mV(pvdd); } }

        /// <summary>
        /// The three temperature getters keep only the last three digits and then divide by 10, so
        /// 1253 becomes 253 and reads as 25.3. C# % keeps the sign, so -1253 reads as -25.3.
        /// </summary>
        public double Temperature_1 { set { temperature_1 = value; } get { return Translate_Unit_Temp(temperature_1); } }

        public double Temperature_2 { set { temperature_2 = value; } get { return Translate_Unit_Temp(temperature_2); } }

        public double Temperature_3 { set { temperature_3 = value; } get { return Translate_Unit_Temp(temperature_3); } }

        public double Battid { set { battid = value; } get { return battid; } }

        public double Battery_charge { set { battery_charge = value; } get { return battery_charge; } }

        /// <summary>
        /// Reads through Translate_Battery_Temp with b_unit = true, so a stored 253 reads as 25.3.
        /// </summary>
        public double Battery_temperature { set { battery_temperature = value; } get { return Translate_Battery_Temp(battery_temperature); } }

        public void clearBatteryData()
        {
            battery_data.Clear();
        }

        public void addBatteryData(double _battData)
        {
            battery_data.Add(_battData);
        }

        /// <summary>
        /// Builds a new list on every call, with each stored value divided by 1000, so 4150 reads
        /// as 4.15. Edits to the returned list do not change the stored data.
        /// </summary>
        public List<double> getBatteryData()
        {
            List<double> conv = new List<double>();
         
            foreach(double val in battery_data)
            {
                conv.Add(Translate_mV(val));
            }
            
            return conv;

        }

        /// <summary>
        /// This method takes the convention in Stroke format and does a translation to CPR format
        /// </summary>
        /// <param name="value">the mm value of travel</param>
        /// <returns></returns>
        private double Translate_PistonDistance(double value)
        {
            // Multiplies before dividing, so 12 gives 12000 / 240 = 50. The arithmetic is in
            // double, so nothing is rounded.
            return value * 1000 / 240;
        }

        /// <summary>
        /// this method takes the convention from a Stroke file and converts it to the convention for CPR file
        /// </summary>
        /// <param name="value">ticks of the motor value</param>
        /// <param name="ticks">If ticks is false, the return value is divided by 60</param>
        /// <returns></returns>
        private double Translate_MotorDuration(double value, bool ticks = true)
        {
            // A bool has only two values, so default adds no case beyond false.
            switch (ticks)
            {
                case true:
                    return value;
                case false:
                default:
                    return (value / 60);
            }
        }

        private double Translate_mils(double value)
        {
            return value / 1000;
        }

        /// <summary>
        /// Used for voltage, current and battery readings alike.
        /// </summary>
        private double Translate_mV(double value)
        {
            return value / 1000;
        }

        /// <summary>
        /// With b_unit false, 2731 is subtracted before dividing by 10, so 2981 reads as 25.0.
        /// Every caller in this class uses the default of true.
        /// </summary>
        private double Translate_Battery_Temp(double value, bool b_unit = true)
        {
            if (b_unit)
            {
                return value / 10;
            }

            return (value - 2731) / 10;
        }

        private double Translate_Unit_Temp(double value)
        {
            return (value % 1000) / 10;
        }
    }
}
