/*
 * Defines the connection states carried by ping results and the 16-bit operation codes that name
 * each message exchanged with the gauge. Op-codes mostly come in request/response pairs where the
 * response is the request with 0xF000 added; for example, GET_LEVEL_CMD 0x0009 pairs with
 * GET_LEVEL_RES 0xF009. Bootloader (BL_) codes reuse the values of application codes, so a numeric
 * code alone does not tell which set it belongs to. ACK, NACK and error replies use fixed values
 * outside this pairing.
 */
using System;


namespace ValleTor.PCGauger.Source.Enums
{
    /// <summary>
    /// MainFormBase maps Disconnected, BootLoader and Connected to a red, yellow and green dot.
    /// </summary>
    public enum GaugerConnectionState
    {
        /// <summary>
        /// Disconnected is 0, the enum default, so a state that was never assigned reads as
        /// Disconnected.
        /// </summary>
        Disconnected = 0,
        BootLoader = 1,
        Connected = 2,
    }


    /// <summary>
    /// Backing the enum with ushort matches a two-byte code; a ushort with no matching member still
    /// casts without error and is simply unnamed.
    /// </summary>
    public enum OpCodes : ushort
    {
        /// <summary>
        /// BL_PROGRAM_CMD and its response share 0x0501/0xF501 with SET_BIT_CMD and SET_BIT_RES.
        /// </summary>
        BL_PROGRAM_CMD = 0x0501,           //0x0501
        BL_PROGRAM_RES = 0xF501,           //0xF501
        BL_ERASE_FLASH_CMD = 0x0302,           //0x0302
        BL_ERASE_FLASH_RES = 0xF302,           //0xF302

        /// <summary>
        /// Duplicate values such as 0x0001 here and GET_SOFTWARE_VER_CMD are legal in a C# enum,
        /// but both names are one value: ToString may return either name, and one switch cannot
        /// list both as case labels.
        /// </summary>
        BL_GET_SW_VER_CMD = 0x0001,                   // Get Software Version Request
        BL_GET_SW_VER_RES = 0xF001,                   // Get Software Version Response

        BL_GET_HW_VER_CMD = 0x0002,                   // Get Serial Number Request
        BL_GET_HW_VER_RES = 0xF002,                   // Get Serial Number Response

        BL_SWITCH_TO_APP_CMD = 0x0003,                    // Switch to Application Request
        BL_SWITCH_TO_APP_RES = 0xF003,

        BL_SET_DEVICE_INFO_CMD = 0x0004,
        BL_SET_DEVICE_INFO_RES = 0xF004,

        /// <summary>
        /// These equal ACK_MSG, NACK_MSG and ERR_MSG and, like them, do not follow the 0xF000
        /// response pattern.
        /// </summary>
        BL_ACK_MSG = 0x9999,                 //SC_ACK
        BL_NACK_MSG = 0x8888,                 //SC_NACK
        BL_ERR_MSG = 0x7777,              //SC_ERR


        /// <summary>
        /// NO_CMD is 0, the enum default, so an OpCodes field that was never set compares equal to
        /// NO_CMD.
        /// </summary>
        NO_CMD = 0x0000,                    // Invalid Op-Code

        GET_SOFTWARE_VER_CMD = 0x0001,                   // Get Software Version Request
        GET_SOFTWARE_VER_RES = 0xF001,                   // Get Software Version Response

        GET_HARDWARE_VER_CMD = 0x0002,                   // Get Serial Number Request
        GET_HARDWARE_VER_RES = 0xF002,                   // Get Serial Number Response

        GET_LEVEL_CMD = 0x0009,                   // Get Level Request
        GET_LEVEL_RES = 0xF009,                   // Get Level Response

        GET_DISTANCE_CMD = 0x000A,                   // Get Distance Request
        GET_DISTANCE_RES = 0xF00A,                   // Get Distance Response

        GET_TEMP_CMD = 0x000B,                   // Get Temperature Request
        GET_TEMP_RES = 0xF00B,

        GET_CURRENT_CMD = 0x000C,
        GET_CURRENT_RES = 0xF00C,


        READ_FLASH_CMD = 0x0300,                    // Read Program Flash Request
        READ_FLASH_RES = 0xF300,                    // Read Program Flash Response

        WRITE_FLASH_CMD = 0x0301,                    // Write Program Flash Request
        WRITE_FLASH_RES = 0xF301,                    // Write Program Flash Response


        SET_CONFIGURATION_CMD = 0x0304,                   // Set Sensor Configuration Parameters Request
        SET_CONFIGURATION_RES = 0xF304,                   // Set Sensor Configuration Parameters Response

        SET_HART_ADDRESS_CMD = 0x0305,                   // Set HART Address Request
        SET_HART_ADDRESS_RES = 0xF305,                  // Set HART Address Response

        GET_CONFIGURATION_CMD = 0x0306,                   // Get Sensor Configuration Parameters Request
        GET_CONFIGURATION_RES = 0xF306,                   // Get Sensor Configuration Parameters Response

        SET_FACTORY_DEFAULTS_CMD = 0x0307,                   // Set default configuration
        SET_FACTORY_DEFAULTS_RES = 0xF307,

        GET_DEVICE_INFO_CMD = 0x0308,
        GET_DEVICE_INFO_RES = 0xF308,

        SET_TIMER_COUNTER_RESET_CMD = 0x0309,
        SET_TIMER_COUNTER_RESET_RES = 0xF309,

        SET_PARTIAL_TOT_COUNTER_RESET_CMD = 0x030A,
        SET_PARTIAL_TOT_COUNTER_RESET_RES = 0xF30A,

        SET_TEMPERATURE_RESET_CMD = 0x030B,
        SET_TEMPERATURE_RESET_RES = 0xF30B,

        WRITE_RAM_CMD = 0x0330,
        WRITE_RAM_RES = 0xF330,

        READ_RAM_CMD = 0x0331,
        READ_RAM_RES = 0xF331,


        SET_CU_CHANNEL_CMD = 0x0335,
        SET_CU_CHANNEL_RES = 0xF335,

        GET_CU_CHANNEL_CMD = 0x0336,
        GET_CU_CHANNEL_RES = 0xF336,

        MU_DOWNLOAD_CMD = 0x0337,
        MU_DOWNLOAD_RES = 0xF337,


        GET_ERR_LIST_CMD = 0x0360,
        GET_ERR_LIST_RES = 0xF360,

        SET_BIT_CMD = 0x0501,
        SET_BIT_RES = 0xF501,

        GET_LAST_DAMAGED_INSTRUC_ADDRESS_CMD = 0x0502,
        GET_LAST_DAMAGED_INSTRUC_ADDRESS_RES = 0xF502,



        /// <summary>
        /// Codes written with three hex digits equal their four-digit forms; 0x402 is 0x0402, so
        /// its response is 0xF402.
        /// </summary>
        START_TRANSMIT_MEASUREMENT_CMD = 0x402,
        START_TRANSMIT_MEASUREMENT_RES = 0xF402,

        STOP_TRANSMIT_MEASUREMENT_CMD = 0x403,
        STOP_TRANSMIT_MEASUREMENT_RES = 0xF403,

        MEASUREMENT_DATA_CMD = 0x404,
        MEASUREMENT_DATA_RES = 0xF404,

        /// <summary>
        /// Listing order does not matter because every member has an explicit value; for example,
        /// HW_GET_SYSTEM_FREQ_CMD 0x619 appears after 0x61B.
        /// </summary>
        HW_SET_SYSTEM_FREQ_CMD = 0x600,
        HW_SET_SYSTEM_FREQ_RES = 0xF600,

        HW_DRAW_LCD_CMD = 0x601,
        HW_DRAW_LCD_RES = 0x601,

        HW_POWER_MODE_CMD = 0x602,
        HW_POWER_MODE_RES = 0xF602,

        HW_SET_GPIO_PIN_CMD = 0x603,
        HW_SET_GPIO_PIN_RES = 0xF603,

        HW_GET_GPIO_PIN_CMD = 0x604,
        HW_GET_GPIO_PIN_RES = 0xF604,

        HW_SET_4_20_CURRENT_CMD = 0x605,
        HW_SET_4_20_CURRENT_RES = 0xF605,

        HW_SET_4_20_ALARM_CMD = 0x606,
        HW_SET_4_20_ALARM_RES = 0xF606,

        HW_TEST_START_CMD = 0x607,
        HW_TEST_START_RES = 0xF607,

        HW_TEST_STOP_CMD = 0x608,
        HW_TEST_STOP_RES = 0xF608,

        HW_SET_PERIPH_STATUS_CMD = 0x609,
        HW_SET_PERIPH_STATUS_RES = 0xF609,

        HW_GET_PERIPH_STATUS_CMD = 0x60B,
        HW_GET_PERIPH_STATUS_RES = 0xF60B,

        HW_SET_EXT_POWERS_CMD = 0x60C,
        HW_SET_EXT_POWERS_RES = 0xF60C,

        HW_GET_EXT_POWERS_CMD = 0x60D,
        HW_GET_EXT_POWERS_RES = 0xF60D,

        HW_GET_4_20_CURRENT_CMD = 0x61B,
        HW_GET_4_20_CURRENT_RES = 0xF61B,

        HW_GET_SYSTEM_FREQ_CMD = 0x619,
        HW_GET_SYSTEM_FREQ_RES = 0xF619,

        EN_GET_LOOP_VOLTAGE_REQ = 0x622,
        EN_GET_LOOP_VOLTAGE_RES = 0xF622,

        HW_SET_BACKLIGHT_CMD = 0x620,
        HW_SET_BACKLIGHT_RES = 0xF620,

        HW_GET_BACKLIGHT_CMD = 0x621,
        HW_GET_BACKLIGHT_RES = 0xF621,
        
        HW_DRAW_SCREEN_CMD = 0x623,
        HW_DRAW_SCREEN_RES = 0xF623,

        HW_SET_FONTSIZE_CMD = 0x624,
        HW_SET_FONTSIZE_RES = 0xF624,

        /// <summary>
        /// These filter and false-echo codes share the 0x01xx range with the ultrasonics block
        /// below; their responses again add 0xF000, so 0x010F gives 0xF10F.
        /// </summary>
        CMD_US_FILTER_1 = 0x010E,
        RES_US_FILTER_1 = 0xF10E,

        CMD_US_FALSE_ECHO_SCAN = 0x010F,
        RES_US_FALSE_ECHO_SCAN = 0xF10F,

        US_FALSE_ECHO_LIST_ERASE_CMD = 0x0110,
        US_FALSE_ECHO_LIST_ERASE_RES = 0xF110,

        CMD_US_SELECT_FALSE_ECHOES = 0x0113,
        RES_US_SELECT_FALSE_ECHOES = 0xF113,

        HW_SET_LCD_BRIGHTNESS_PARAMS_CMD = 0x115,
        HW_SET_LCD_BRIGHTNESS_PARAMS_RES = 0xF115,

        HW_GET_LCD_BRIGHTNESS_PARAMS_CMD = 0x118,
        HW_GET_LCD_BRIGHTNESS_PARAMS_RES = 0xF118,




        ///////////////////////////////////// Ultrasonics Application ///////////////////////////////////////////
        US_GET_MEASUREMENT_CMD =  0x0101,
        /// <summary>
        /// The ultrasonics codes are interleaved by value with the filter and brightness codes
        /// above, such as 0x0115 and 0x0118.
        /// </summary>
        US_GET_MEASUREMENT_RES = 0xF101,

        US_SET_TX_DATA_CMD = 0x102,
        US_SET_TX_DATA_RES = 0xF102,

        US_SET_RX_DATA_CMD = 0x103,
        US_SET_RX_DATA_RES = 0xF103,

        US_GET_TX_DATA_CMD = 0x104,
        US_GET_TX_DATA_RES = 0xF104,

        US_GET_RX_DATA_CMD = 0x105,
        US_GET_RX_DATA_RES = 0xF105,

        US_TEST_START_CMD = 0x106,
        US_TEST_START_RES = 0xF106,

        US_TEST_STOP_CMD = 0x107,
        US_TEST_STOP_RES = 0xF107,

        US_SET_RTC_TICKS_FOR_MEASURMENT_CMD = 0x10A,
        US_SET_RTC_TICKS_FOR_MEASURMENT_RES = 0xF10A,

        US_GET_RTC_TICKS_FOR_MEASURMENT_CMD = 0x10B,
        US_GET_RTC_TICKS_FOR_MEASURMENT_RES = 0xF10B,

        US_SET_SEARCH_DURATION_CMD = 0x10C,
        US_SET_SEARCH_DURATION_RES = 0xF10C,

        US_GET_SEARCH_DURATION_CMD = 0x10D ,
        US_GET_SEARCH_DURATION_RES = 0xF10D,

        US_SET_CURRENT_TEST_MODE_CMD = 0x116,
        US_SET_CURRENT_TEST_MODE_RES = 0xF116,

        US_SET_CURRENT_TEST_CMD = 0x117,
        US_SET_CURRENT_TEST_RES = 0xF117,






        /////////////////////////////////////   Embedded Checksum    ///////////////////////////////////////////
        BURN_MODE_READY_CMD = 0x81,
        /// <summary>
        /// Short literals widen to ushort: 0x81 is 0x0081, so the response is 0x0081 plus 0xF000,
        /// which is 0xF081.
        /// </summary>
        BURN_MODE_READY_RES = 0xF081,

        BURN_MODE_COMPLETED_CMD = 0x82,
        BURN_MODE_COMPLETED_RES = 0xF082,

        CHECK_FLASH_CHECKSUM_CMD = 0x83,
        CHECK_FLASH_CHECKSUM_RES = 0xF083,

        CHECKSUM_STATUS_CMD = 0x84,
        /// <summary>
        /// CHECKSUM_STATUS_CMD pairs with CHECK_FLASH_STATUS_RES by value, 0x84 and 0xF084, despite
        /// their differing names.
        /// </summary>
        CHECK_FLASH_STATUS_RES = 0xF084,

        SET_RUN_MODE_CMD = 0x85,
        SET_RUN_MODE_RES = 0xF085,



        // ------------------- GaugerUS App ---------------------//
        GAUGER_US_APP_JUMP_TO_BL_APP_CMD = 0x500, GAUGER_US_APP_JUMP_TO_BL_APP_RES = 0xF500,



        // ------------------- Static Messages------------------//
        ACK_MSG = 0x9999,            
        /// <summary>
        /// The status replies use the fixed values 0x9999, 0x8888 and 0x7777, whose top hex digit
        /// is not F, so they do not read as a response to any request.
        /// </summary>
        NACK_MSG = 0x8888,               
        ERR_MSG = 0x7777,                 
    }

}
