/*
 * Holds the state of one attached controller board as settable properties, with no behavior of its
 * own. It groups the serial port and its online/busy flags, identity and serial numbers, the
 * firmware and bitmap versions reported locally next to the version, MD5 and URL fields for those
 * files, calibration bytes, sensor readings and error numbers. Several values come in pairs where
 * one copy carries a _db suffix, such as Calib_H and Calib_H_db. MCU_Calibration_Data holds one
 * set of horizontal, vertical and cutter calibration bytes with a read flag.
 */
using System.IO.Ports;
using System;

namespace BriroNix
{
    public class MCU
    {
        public bool bASKFWBMPUpdate { get; set; }
        public string sFWFileName { get; set; }
        public string sFWFileFullName { get; set; }
        public string sBMPFileName { get; set; }
        public string sBMPFileFullName { get; set; }


        public bool bMCUOnline { get; set; }
        public bool bMCUBusy { get; set; }
        public string sComPortName { get; set; }
        public string sFirmwareVer { get; set; }
        /// <summary>
        /// Null until assigned; reference-type properties here all default to null, so callers must
        /// set them before use.
        /// </summary>
        public SerialPort COMport { get; set; }
        public byte bIFType { get; set; }
        public byte bIFType_db { get; set; }
        public uint lMCUIDSN { get; set; }
        public uint lPCBIDSN { get; set; }
        public string sTPSNPR { get; set; }
        public string sCORESN { get; set; }
        public string sFWID { get; set; }
        public FWIDClass iFWIDClass { get; set; }

        public string sFWID_db { get; set; }

        public byte bModel { get; set; }
        public string sBMP_Version { get; set; }

        public uint lCTR { get; set; }


        /// <summary>
        /// FWDB_ and BMPDB_ fields sit beside sFirmwareVer and sBMP_Version; nothing in this class
        /// compares them, so any update decision is made by the code that fills them.
        /// </summary>
        public string FWDB_sFirmwareVer { get; set; }
        public string FWDB_sMDB5 { get; set; }
        public string FWDB_sURL { get; set; }
        public string BMPDB_sFirmwareVer { get; set; }
        public string BMPDB_sMDB5 { get; set; }
        public string BMPDB_sURL { get; set; }

        public string sFWBMPUpdateMsgWriteBack { get; set; }

        public string sMachine_Code { get; set; }
        public byte iDeviceLocation { get; set; }
        /// <summary>
        /// Array length is not fixed here; whatever array the caller assigns is kept.
        /// </summary>
        public byte[] iReserved { get; set; }
        public string sBuilt_Date { get; set; }
        public byte iHC { get; set; }
        public byte iFC { get; set; }
        public byte iPS { get; set; }
        public ushort iComp { get; set; }
        public ushort iCD { get; set; }
        public byte iTemp { get; set; }
        public byte iHB { get; set; }
        /// <summary>
        /// Jagged array whose outer and inner sizes are set by whoever assigns it; it is null until
        /// then, so indexing before assignment throws.
        /// </summary>
        public MCU_Calibration_Data[][] Cali { get; set; }

        public ushort iMotor1 { get; set; }
        public ushort iMotor2 { get; set; }
        public ushort iMotor3 { get; set; }
        public ushort iHCStep { get; set; }
        public ushort iFCStep { get; set; }
        public byte iCaliHCenter { get; set; }
        public byte iCaliVCenter { get; set; }
        public byte iCaliHStep { get; set; }
        public byte iCaliVStep { get; set; }
        public int iCheckSumErrorCount { get; set; }

        /// <summary>
        /// Three independent flags; this class never derives them from sFirmwareVer, so they stay
        /// false until set.
        /// </summary>
        public bool bFWGE0106 { get; set; }

        public bool bFWGE0120 { get; set; }
        public bool bFWGE0136 { get; set; }

        public byte Calib_H { get; set; }
        public byte Calib_V { get; set; }
        public byte Calib_Cutter_Half { get; set; }
        public byte Calib_Cutter_Full { get; set; }
        public byte Calib_Darkness { get; set; }
        public byte Calib_H_Tube { get; set; }

        /// <summary>
        /// The _db copies are separate fields; setting Calib_H does not change Calib_H_db or the
        /// reverse.
        /// </summary>
        public byte Calib_H_db { get; set; }
        public byte Calib_V_db { get; set; }
        public byte Calib_Cutter_Half_db { get; set; }
        public byte Calib_Cutter_Full_db { get; set; }
        public byte Calib_Darkness_db { get; set; }
        public byte Calib_H_Tube_db { get; set; }

        public string sPrinterName_db { get; set; }
        public uint lPrinterID { get; set; }
        public string sPrinterSN { get; set; }
        public string sPrinterName { get; set; }
        public string sSalesArea { get; set; }
        public String sMechnismSN { get; set; }

        public Byte Sensor_State { get; set; }
        public Byte Ribbon_State { get; set; }
        public Int32 Thermal_Head_T_Mul10 { get; set; }
        public string sNOTEdb { get; set; }
        public ushort iErrorNo { get; set; }
        public ushort iFactoryState { get; set; }

        public Byte BLEModuleType { get; set; }

        public Byte LanguageVersion { get; set; }
    }

    /// <summary>
    /// One calibration entry; the byte fields default to 0 and bMCURead to false when created, so a
    /// zero value alone does not show whether data was read.
    /// </summary>
    public class MCU_Calibration_Data
    {
        public byte bHorizontal { get; set; }
        public byte bVertical { get; set; }
        public byte bHalf_Cut { get; set; }
        public byte bFull_Cut { get; set; }

        public bool bMCURead { get; set; }
    }

}
