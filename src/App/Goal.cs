using UnityEngine;

namespace App
{
    /// <summary>
    /// The goal in the match scene; world-space coin effects appear under it.
    /// </summary>
    public class Goal : MonoBehaviour
    {
        private static Goal _myInstance;

        public static Goal Instance
        {
            get
            {
                if (_myInstance == null)
                {
                    _myInstance = FindObjectOfType(typeof(Goal)) as Goal;
                }
                return _myInstance;
            }
        }
    }
}
