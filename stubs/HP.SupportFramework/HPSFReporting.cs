// Stand-in for the maker's support framework, which can't be had: the opt-in setting and the
// CRC-32 that names the event file, handed on to System.IO.Hashing.
using System.IO.Hashing;

namespace HP.SupportFramework.HPSFReporting
{
    public static class HPSFReporting
    {
        /// <summary>
        /// "1" when the user opted in to reporting.
        /// </summary>
        public static string CIPOptin
        {
            get
            {
                return StandInSettings.Get("CIPOptin", "0");
            }
        }
    }

    public class CRC32Util
    {
        public long getCRC32(byte[] data)
        {
            return Crc32.HashToUInt32(data);
        }
    }
}
