using System.Collections.Generic;
using Newtonsoft.Json;

namespace App
{
    public static class CountryCodeUtils
    {
        /// <summary>
        /// data is a JSON object mapping two-letter country codes to team ids, e.g. {"BR":"bra"}.
        /// </summary>
        public static string GetFIFACode(string data, string country)
        {
            var codes = JsonConvert.DeserializeObject<Dictionary<string, string>>(data);
            string teamId;
            if (country != null && codes != null && codes.TryGetValue(country, out teamId))
                return teamId;

            return null;
        }
    }
}
