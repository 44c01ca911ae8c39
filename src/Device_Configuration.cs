/*
 * Holds device settings as single-byte values, with only the low-speed flag checked on assignment.
 */
namespace BriroNix
{
    public class Device_Configuration
    {
        public byte OffsetDarkness { get; set; }
        public byte LCDBrightness { get; set; }
        public byte Language { get; set; }
        private byte _EnableLowSpeed;
        public byte EnableLowSpeed
        {
            get { return _EnableLowSpeed; }
            set
            {
                // Values above 1 are stored as 0, not rejected, so setting 5 reads back as 0 and
                // the flag stays 0 or 1.
                if (value < 0 || value > 1)
                {
                    this._EnableLowSpeed = 0x00;
                }
                else
                {
                    this._EnableLowSpeed = value;
                }
            }
        }
        public byte EnableBeeper { get; set; }
        public byte PowerSavingMode { get; set; }
    }
}
