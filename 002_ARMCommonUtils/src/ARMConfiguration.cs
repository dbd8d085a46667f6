using System.Linq;
using System.Runtime.InteropServices;

namespace ARMCommonUtils
{
    /// <summary>
    /// Pack = 1 lays fields end to end with no padding, so each struct's size is the sum of its
    /// fields and can match the unit's byte image. This one is 1 byte.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ARM1MechCalCfg
    {
        public byte reference_position;
    }

    /// <summary>
    /// 6 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ARM2MechCalCfg
    {
        public ushort reference_position;
        public ushort cup_distance_correction_mils;
        public ushort home_to_backboard_mils;
    }

    /// <summary>
    /// 28 bytes: uint, two ushorts, then five uints.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ARM2MotorCfg
    {
        public uint service_strokes_limit;    	// Maximum strokes before service needed
        public ushort AC_off_advance_ms;          // Time in advance of setting the AC demand lines to zero
        public ushort holding_current_threshold_mA;    // Current hold limit threshold where it is considered the spring broke during an upstroke
        public uint max_compressions_in_air;      // Maximum attempts to stop compressions in the air
	    // Re-compression speed and profile
	    public uint adjust_start_speed;           // PWM demand scalar must start at this value
        public uint adjust_end_speed;             // PWM demand scalar must end at this value
        public uint adjust_ramp_delay_ms;         // Time in ms to wait after chest is released
        public uint adjust_ramp_duration_ms;      // The duration of the ramp from adjust_start_speed to adjust_end_speed
    }

    /// <summary>
    /// 12 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ARM1MotorCfg
    {
        public uint service_strokes_limit;    	// Maximum strokes before service needed
        public uint coast_count_limit;    		// Number of coast sensor activations before service needed
        public uint hold_pwm_limit;         		// Motor hold PWM limit threshold
    }

    /// <summary>
    /// 12 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ARM1ProtocolCfg
    {
        public byte compressions_rate;           //cpm
        public byte compressions_per_cycle;
        public ushort compressions_depth;         // Maximum depth within rect ***
        public ushort compressions_duration;
        public ushort breaths_duration;
        public ushort breaths_per_cycle;
        public ushort ventilation_rate;
    }

    /// <summary>
    /// 10 bytes. Unlike ARM1ProtocolCfg it has no compressions_duration and has
    /// decompressions_height instead of compressions_depth, so the two protocol layouts are not
    /// interchangeable.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ARM2ProtocolCfg
    {
        public byte compressions_rate;           // Compressions per minute
        public byte compressions_per_cycle;      // Number of compressions in series
        public ushort decompressions_height;      // Max separation below ATS of chest and cup at top of chest	***
        // Breathing
        public ushort breaths_duration;           // Time at to hold open airway for each breath	***
        public ushort breaths_per_cycle;          // Number of breaths to give at one time
        public ushort ventilation_rate;           // Ventilations per minute between cycle	***
    }

    /// <summary>
    /// 4 bytes. It has no StructLayout attribute, but two shorts leave no padding under the default
    /// sequential layout.
    /// </summary>
    public struct LUTVertexCfg                  // Point on a piece-wise look-up table line - AP:Depth/flex
    {
        public short x;	                            // Independent variable
        public short y;                            // Dependent variable
    }

    /// <summary>
    /// 8 bytes plus the size of ErrorTypeCfg.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ADCCfg                       // ADC channel settings
    {
        public int min;                       // ADC value minimum limit
        public int max;                       // ADC value maximum limit
        public ConfigContent.ErrorTypeCfg error_type;       // ADC error banner type if limits exceeded
    }

    /// <summary>
    /// 12 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ARMxChargerCfg                    // Charging control parameters
    {
        public byte hysteresis_low;          // Prevent chaffing level - disabled if set to 0                	***
        public byte hysteresis_high;         // Maximum recharge level - disabled if set to 0                	***
        public ushort flags;                      // Namely enable bit  and CCCT hysteresis_low applies to
        public ushort PVDD_threshold_idle;        // minimum limit PVDD fault detection when IDLE                 ***
        public ushort PVDD_threshold_running;     // minimum limit PVDD fault detection when RUNNING                	***
        public ushort threshold_active_charging;  // Maximum limit PVDD to restart charging according hysteresis	***
        public ushort threshold_display_full;     // Maximum value to display batteryB_CHARGED state              ***
    }

    /// <summary>
    /// 4 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ARMxUICfg                         // Configuration by commands only
    {
        public uint battery_swap_delay_ms;   // Amount of time to refrain from charging after power-off
    }

    /// <summary>
    /// 11 bytes; depths is marshalled as exactly 10 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ARM2SoftStartCfg               // CPR + Ventilation during rescue base - depth
    {
        public byte compressions_count_per_depth;// Compression count before move to next depth value				***
        // Software handles the step size so that progress is even along the steps
        // All steps together count must normalize to the count for the final depth
        // Valid depths are all whole integers from 2 to the depth_mils value
        // Software ignore steps which are not at least 2mm less than the previous.
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] depths;                  // 2,4,…,(ATS to AP Compression Distance Limit-2)
    }

    /// <summary>
    /// 52 bytes: six shorts, then ten 4-byte vertices.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ARM2TherapyCfg                   // CPR limits during a shock delivery along chest depth
    {
        public short minimum_compression_mils;		// Minimum signed displacement must be lower than this point	***
        public short minimum_decompression_mils;		// Minimum signed displacement must be higher than this point                	***
        public short minimum_dwell_time_ms;		// Minimum dwell time                	***
        public short minimum_cpm;      // Rate below that software will notify user of deficient CPR                   	***
        public short cpm_increment;      // Steps along compressions-per-minute to display notifying user
        public short dist_increment_mils;     // Step along depth distance to displayed notifying user
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]

        public LUTVertexCfg[] AP_mils_to_depth_mils;   // AP sensor point-to-point transformation to chest compression limit
    }

    /// <summary>
    /// 40 bytes: ten shorts, then five 4-byte vertices.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ARM2FlexCompCfg                  // Chest modulus characterization settings ***
    {
        public short default_flex_mils;		// The initial flex setting to continue CPR with no confidence
        public short weak_chest_pstall_to_prest_min_mils;	// Minimum data point used to identify weak chest
        public short stiff_chest_pstall_to_prest_max_mils;	// Maximum data point used to identify stiff chest
        public short weak_chest_flex_mils;	// The resultant flex setting if the chest is weak
        public short normal_chest_flex_mils;                // The resultant flex setting if the chest is normal
        public short stiff_chest_flex_mils;
        public short flex_adjustment_margin_mils;
        public short flex_adjustment_up_mils;
        public short flex_adjustment_down_mils;
        public short reserved;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public LUTVertexCfg[] lbf_to_flex_mils;        // The LUT point to point look up table to determine the proper flex setting	***
    }

    /// <summary>
    /// Five ADCCfg entries back to back.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ARMxADCLimits              // 	***
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public ADCCfg[] limits;                // ADC limits
    }

    /// <summary>
    /// 8 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ARM2ProductCfg             // 	***
    {
        public uint burn_in_duration_ms;		// Time to stay on and watch for faults before entering service mode			***
        public uint flags;
    }


    /// <summary>
    /// ARM configuration tags - the configuration structures must match unit structures exactly and shall not exceed 512 bytes
    /// make sure a datastructure does not exceed 512 bytes within the "device configuration"
    /// </summary>
    public enum ConfigCTAG
    {
        /// <summary>
        /// Values are tag numbers set implicitly by order, from CONFIG_VERSION 0 through BLUETOOTH
        /// 12. Inserting or reordering members shifts every later number.
        /// </summary>
        CTAG_CONFIG_VERSION,
        CTAG_SERIAL_NUMBER,
        CTAG_MANUFACTURING_DATE,
        CTAG_DEFAULT_PROTOCOL,
        CTAG_ADC_LIMITS,
        CTAG_MOTOR_CONFIG,
        CTAG_UI,
        CTAG_CHARGER,
        CTAG_MODEL_NUMBER,
        CTAG_MECHANICAL,
        CTAG_MAINTENANCE,
        CTAG_SOFT_START,
        CTAG_BLUETOOTH,
        /// <summary>
        /// 13 is skipped, and FLEX follows as 15.
        /// </summary>
        CTAG_THERAPY = 14,
        CTAG_FLEX,
        /// <summary>
        /// UNIT_NAME is 30 and PRODUCTION 31, so CTAG_COUNT is 32. That is one past the highest
        /// tag, not the number of tags.
        /// </summary>
        CTAG_UNIT_NAME = 30,
        CTAG_PRODUCTION,
        CTAG_COUNT
    };

    public enum PreservedDataIndex
    {
        /// <summary>
        /// Explicit register indexes; 10 and 11 are not assigned.
        /// </summary>
        HISTORY_WR_INDEX = 0,
        LOG_WR_INDEX = 1,
        LOG_RD_INDEX = 2,
        LAST_BATT_SN = 3,
        TRAP_LINE = 4,
        SYSTEM_FLAGS = 5,
        MOTOR_STROKES_COUNT = 6,
        SW_VERSION = 7,
        REBOOT_COUNT = 8,
        TRAP_FILE = 9,
        CONSOLE_VALID_SINCE = 12,
        BOOTLOADER_ID = 13, // As of ARM2 Release3
        DEBUG_CONFIG = 14, // ARM2 Release5
        PRESERVED_CRC = 15, // As of ARM2 Release3
        /// <summary>
        /// Takes 16, one past PRESERVED_CRC.
        /// </summary>
        REGISTERS_COUNT
    }

}
