using Newtonsoft.Json.Linq;

namespace App
{
    public static class DataUtils
    {
        /// <summary>
        /// Stores each key of a flat JSON object as DataField reads it back: strings, ints and
        /// floats as they are, bools as the ints 1 and 0.
        /// </summary>
        public static void SaveSettings(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;

            foreach (var pair in JObject.Parse(text))
            {
                switch (pair.Value.Type)
                {
                    case JTokenType.Boolean:
                        ExtendedPlayerPrefs.SetInt(pair.Key, (bool)pair.Value ? 1 : 0);
                        break;
                    case JTokenType.Integer:
                        ExtendedPlayerPrefs.SetInt(pair.Key, (int)pair.Value);
                        break;
                    case JTokenType.Float:
                        ExtendedPlayerPrefs.SetFloat(pair.Key, (float)pair.Value);
                        break;
                    default:
                        ExtendedPlayerPrefs.SetString(pair.Key, pair.Value.ToString());
                        break;
                }
            }
        }
    }
}
