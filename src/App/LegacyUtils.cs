/*
 * Generic helpers with no shared state, each standing alone.
 */
using System;
using System.Collections.Generic;

namespace App
{
    public static class LegacyUtils
    {
        public static string GetUUID()
        {
            return Guid.NewGuid().ToString();
        }

        public static bool IsListNullOrEmpty<T>(List<T> list)
        {
            return list == null || list.Count == 0;
        }

        /// <summary>
        /// Fisher-Yates, in place.
        /// </summary>
        public static void Shuffle<T>(List<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                // Range with int arguments excludes its maximum, so i + 1 lets j equal i and an
                // element may stay where it is. For a list of 3, i takes 2 and then 1.
                int j = UnityEngine.Random.Range(0, i + 1);
                T temp = list[i];
                list[i] = list[j];
                list[j] = temp;
            }
        }

        public static T ConvertStringToEnum<T>(string value)
        {
            // Enum.Parse here is case-sensitive and throws on null or an unknown name.
            return (T)Enum.Parse(typeof(T), value);
        }
    }
}
