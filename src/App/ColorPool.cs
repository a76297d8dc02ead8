/*
 * Holds the game's palette as public Color fields with default values, and gives code a cached
 * Instance lookup for the scene's ColorPool.
 */
using UnityEngine;

namespace App
{
    /// <summary>
    /// The game's palette; the scene may override each colour.
    /// </summary>
    public class ColorPool : MonoBehaviour
    {
        public Color Grey = new Color(0.5f, 0.5f, 0.5f);
        public Color Blue1 = new Color(0.16f, 0.29f, 0.48f);
        public Color Blue2 = new Color(0.11f, 0.2f, 0.36f);
        public Color Blue3 = new Color(0.24f, 0.45f, 0.75f);
        public Color Red = new Color(0.85f, 0.2f, 0.2f);
        public Color Orange1 = new Color(1f, 0.65f, 0f);
        public Color Orange2 = new Color(1f, 0.5f, 0.1f);
        public Color Green = new Color(0.2f, 0.75f, 0.3f);
        public Color White = new Color(1f, 1f, 1f);
        public Color ShotResultPositive = new Color(0.4f, 0.9f, 0.4f);
        public Color ShotResultNegative = new Color(0.95f, 0.35f, 0.35f);
        public Color HighlightMatchItem = new Color(0.3f, 0.35f, 0.6f);
        public Color ItemHighlight_Table_Top3 = new Color(0.15f, 0.5f, 0.3f);
        public Color ItemHighlight_Table_Bot3 = new Color(0.5f, 0.15f, 0.15f);

        private static ColorPool _myInstance;

        /// <summary>
        /// The scene is searched only while the cache is null. A destroyed pool compares equal to
        /// null, so the next call searches again.
        /// </summary>
        public static ColorPool Instance
        {
            get
            {
                if (_myInstance == null)
                {
                    _myInstance = FindObjectOfType(typeof(ColorPool)) as ColorPool;
                }
                return _myInstance;
            }
        }
    }
}
