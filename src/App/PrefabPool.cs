/*
 * Holds prefab references assigned in the Unity inspector, so other code can instantiate popups,
 * effects and icons through one scene object that is found by type on first access and then
 * cached.
 */
using UnityEngine;

namespace App
{
    public class PrefabPool : MonoBehaviour
    {
        public GameObject EffectIncreaseCoin;
        public GameObject EffectIncreaseCoin_WorldSpace;
        public GameObject EffectShootResult;
        public GameObject PopupMessage;
        public GameObject PopupConfirm;
        public GameObject PopupConfirmExitLeague;
        public GameObject PopupSettings;
        public GameObject PopupGuide;
        public GameObject PopupEndMatch;
        public GameObject PopupEndLeague;
        public GameObject MatchInfo;
        public GameObject GreenKickIcon;
        public GameObject RedKickIcon;

        private static PrefabPool _myInstance;

        public static PrefabPool Instance
        {
            get
            {
                if (_myInstance == null)
                {
                    // FindObjectOfType searches only active objects. When none exists it returns
                    // null, and the next access searches again.
                    _myInstance = FindObjectOfType(typeof(PrefabPool)) as PrefabPool;
                }
                return _myInstance;
            }
        }
    }
}
