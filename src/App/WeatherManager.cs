using System.Collections;
using UnityEngine;

namespace App
{
    /// <summary>
    /// Started with the other managers while loading; nothing in the game reads a weather yet.
    /// </summary>
    public class WeatherManager : MonoBehaviour
    {
        private static WeatherManager _myInstance;

        public static WeatherManager Instance
        {
            get
            {
                if (_myInstance == null)
                {
                    _myInstance = FindObjectOfType(typeof(WeatherManager)) as WeatherManager;
                }
                return _myInstance;
            }
        }

        public IEnumerator IEInit()
        {
            yield break;
        }
    }
}
