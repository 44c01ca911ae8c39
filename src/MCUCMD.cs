namespace BriroNix
{
    /// <summary>
    /// Command codes of the printer protocol. A reply is its request plus 0x70. The codes the
    /// code leaves open are picked to fit its hints and to keep every switch label distinct:
    /// Set_Device_Configuration 0x2A (between 0x29 and 0x2B), the print-job commands after the
    /// T:5n 61 / R:62 / T:5n 66 comments in frm_Print.SendAndTextSegment.cs, and Read_Sensor_State 0x46, whose reply
    /// 0xB5 is the literal compared in Common.Read_Sensor_State.
    /// </summary>
    public enum MCUCMD : byte
    {
        Machine_Reset = 0x10,
        Heartbeat = 0x11,
        Read_Machine_Status = 0x12,
        Set_Factory_Calibration = 0x13,
        Motor_Move_ControlAction_Control = 0x14,
        Read_MCU_Information = 0x15,
        Read_Font_File_Information = 0x16,
        Read_Font_Type_Information = 0x17,
        Read_Unique_Code_of_Ribbon_Cassette = 0x18,
        Read_Factory_Calibration = 0x19,
        Read_Statistics_Summary = 0x1A,
        Enable_BLE_Module = 0x1B,
        Set_Date_and_Time = 0x1C,
        Read_Date_and_Time = 0x1D,
        Set_Material_Printing_Parameters = 0x1E,
        Read_Material_Printing_Parameters = 0x1F,
        Read_BLE_Module_State = 0x20,
        Connection_Request = 0x23,
        Read_RFID_Content = 0x24,
        Read_Material_Statistics = 0x25,
        Read_Device_Statistics = 0x26,
        Set_Factory_Device_Information = 0x27,
        Read_Factory_Device_Information = 0x28,
        Read_Used_Cassette_List = 0x29,
        Set_Device_Configuration = 0x2A,
        Read_Device_Configuration = 0x2B,
        Read_Hardware_Status = 0x2C,
        Read_BLE_Display_State = 0x2E,
        Set_BLE_Display_State = 0x2F,
        Motor_Speed_Control = 0x42,
        Read_Motor_Speed = 0x43,
        Read_Cutter_Depth = 0x44,
        Set_Cutter_Depth = 0x45,
        Read_Sensor_State = 0x46,
        Print_a_Segment = 0x61,
        Reply_Printing_State = 0x62,
        Report_Repeating_Schedule = 0x63,
        Reply_Printer_Error_Status = 0x64,
        Printing_Action_Control = 0x66,

        Reset_Completely = 0x80,
        Reply_Heartbeat = 0x81,
        Report_Machine_Status = 0x82,
        Ack_Action_Control = 0x84,
        Reply_MCU_Information = 0x85,
        Reply_Font_File_Information = 0x86,
        Reply_Font_Type_Information = 0x87,
        Reply_Ribbon_Cassette_Unique_Code = 0x88,
        Reply_Statistics_Summary = 0x8A,
        Reply_Enable_BLE_Module = 0x8B,
        Ack_DateTime_Setting = 0x8C,
        Reply_Date_Time = 0x8D,
        Reply_Material_Printing_Parameters = 0x8F,
        Reply_BLE_Module_State = 0x90,
        Ack_Connection_Request = 0x93,
        Reply_RFID_Content = 0x94,
        Reply_Factory_Device_Information = 0x98,
        Reply_Used_Cassette_List = 0x99,
        Reply_Hardware_Status = 0x9C,
        Reply_BLE_Display_State = 0x9E,
        Reply_Motor_Speed = 0xB3,
        Reply_Cutter_Depth = 0xB4,
        Reply_Sensor_State = 0xB5
    }

    /// <summary>
    /// Byte 5 of a Reply_Printing_State frame.
    /// </summary>
    public enum Reply_Printing_State : byte
    {
        Reply_Printing_01 = 1,
        Start_Printing_02 = 2,
        ClearBuffer_ReadytoRecv_03 = 3,
        Finish_Printing_FullCut_05 = 5,
        Stop_Printing_07 = 7
    }

    /// <summary>
    /// The printer family, from the model byte of the MCU information.
    /// </summary>
    public enum FWIDClass
    {
        UNKNOWN,
        TEST,
        ME_1_Series,
        ME_2_Series
    }
}
