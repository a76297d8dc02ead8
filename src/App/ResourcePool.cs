using UnityEngine;

namespace App
{
    public class ResourcePool : MonoBehaviour
    {
        /// <summary>
        /// The JSON object of settings stored at each start (DataUtils.SaveSettings).
        /// </summary>
        public TextAsset DefaultSettingsAsset;
        /// <summary>
        /// Icons for a table row's move since the last round.
        /// </summary>
        public Sprite SameRank;
        public Sprite DownRank;
        public Sprite UpRank;

        private static ResourcePool _myInstance;

        public static ResourcePool Instance
        {
            get
            {
                if (_myInstance == null)
                {
                    _myInstance = FindObjectOfType(typeof(ResourcePool)) as ResourcePool;
                }
                return _myInstance;
            }
        }
    }
}
