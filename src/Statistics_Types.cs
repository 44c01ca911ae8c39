/*
 * Plain value records for cassette, device and material usage, a used-cassette entry and a pair of
 * uint identifiers, with no behaviour. As structs, assigning one copies its scalar fields, while
 * arrays such as Machine and lDevice_Statistics stay shared by both copies.
 */
using System;

namespace BriroNix
{
    /// <summary>
    /// The ribbon cassette as its RFID tag describes it, with its use on up to MAX_Machine printers.
    /// </summary>
    public struct struct_RFID
    {
        public uint lRSN;
        public uint lDTM;
        public uint lLENC;
        public uint lLENU;
        public uint lDTF;
        public uint lDTL;
        public uint lLENUdb;
        public uint lLENUdb2;
        public uint lRBLOGSN;
        public uint lRBUPD_PX;
        public uint lRBUPD_SEC;
        public string sRSNPR;
        /// <summary>
        /// In a default struct this is DateTime.MinValue and bLENUdb_Read_OK is false.
        /// </summary>
        public DateTime dTSF1;
        public bool bLENUdb_Read_OK;
        /// <summary>
        /// MAX_Machine sits beside Machine; nothing here ties it to Machine.Length, and Machine
        /// stays null until an array is assigned.
        /// </summary>
        public int MAX_Machine;
        public struct_Machane_Ribbon_Usage[] Machine;
    }

    public struct struct_Machane_Ribbon_Usage
    {
        public uint lMCUIDSN;
        public uint lLENU;
        public uint lLENUdb;
        public uint lLENUdb2;
        public uint lRBMLOGSN;
        public string sMCUIDSN;
        public DateTime dTSF1;
    }

    public struct struct_Statistics_Summary
    {
        public string sPowerOn_Time;
        public uint lTotal_Length;
        public uint lOperation_Hour;
        public uint lLength_Tube;
        public uint lLength_Label;
        public uint lLength_Plate;
        public uint lLength_Shrinkable;
        public uint lTotal_Lengthdb;
        public uint lOperation_Hourdb;
        public uint lLength_Tubedb;
        public uint lLength_Labeldb;
        public uint lLength_Platedb;
        public uint lLength_Shrinkabledb;
        public uint lHalfCut_Count;
        public uint lFullCut_Count;
        public uint lTPSTSUMLOGSN;
        public uint lTotal_Lengthdb2;
        /// <summary>
        /// Null until assigned; its length is set by whatever fills it, not by this struct.
        /// </summary>
        public uint[] lDevice_Statistics;
        public DateTime dTSF1;
        public bool bTotal_Length_Read_OK;
    }

    public struct struct_Material_Statistics
    {
        public uint lHalfCut_Count;
        public uint lFullCut_Count;
        public uint lPrinting_Times;
        public uint lPrinting_Length;
        public uint lPrinting_Lengthdb;
        public uint lPrinting_Lengthdb2;
        public uint lMSLOGSN;
        public DateTime dTSF1;
        /// <summary>
        /// false in a default struct, like the other Read_OK flags.
        /// </summary>
        public bool bPrinting_Length_Read_OK;
    }

    public struct struct_Used_Cassette_List
    {
        public uint CassetteID;
        public uint UsedTotal;
        public uint UsedInDevice;
        public uint TimeStamp;
    }

    public struct struct_MCUCode_MCUIDSN_Table
    {
        /// <summary>
        /// Pairs two uint identifiers; nothing here enforces uniqueness of either.
        /// </summary>
        public uint lMCUID_MCUCode;
        public uint lMCUIDSN;
    }
}
