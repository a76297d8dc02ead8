using System.Globalization;

namespace App
{
    public static class UserData
    {
        /// <summary>
        /// Two-letter country code, by default the machine's region.
        /// </summary>
        public static DataField Country = new DataField("country", RegionInfo.CurrentRegion.TwoLetterISORegionName);
    }
}
