/*
 * Spawns confetti under this object and later removes it, tracking the spawned objects in a list
 * so that the create and delete calls pair up. The scene's instance is found by type on first
 * access and then cached.
 */
using System.Collections.Generic;
using UnityEngine;

namespace App
{
    public class MatchLoader : MonoBehaviour
    {
        public GameObject ConfettiPrefab;

        private List<GameObject> _confettiObjs = new List<GameObject>();

        private static MatchLoader _myInstance;

        public static MatchLoader Instance
        {
            get
            {
                if (_myInstance == null)
                {
                    _myInstance = FindObjectOfType(typeof(MatchLoader)) as MatchLoader;
                }
                return _myInstance;
            }
        }

        /// <summary>
        /// Confetti for a won match, kept until DeleteConfettiObjs.
        /// </summary>
        public void CreateConfettiObjs()
        {
            // Three copies per call, so calling twice before deleting leaves six in the list.
            for (int i = 0; i < 3; i++)
            {
                GameObject obj = Instantiate(ConfettiPrefab);
                // Passing false keeps the prefab's local position, rotation and scale relative to
                // the new parent instead of its world placement.
                obj.transform.SetParent(transform, false);
                _confettiObjs.Add(obj);
            }
        }

        public void DeleteConfettiObjs()
        {
            foreach (GameObject obj in _confettiObjs)
            {
                Destroy(obj);
            }
            // Clearing drops the references, which would otherwise point at destroyed objects
            // after the frame ends.
            _confettiObjs.Clear();
        }
    }
}
