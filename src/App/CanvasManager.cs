using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace App
{
    public class CanvasManager : MonoBehaviour
    {
        public Transform PopupHolder;
        public Transform MessageHolder;
        /// <summary>
        /// The backdrop behind popups; popups that close on a backdrop tap add their listener.
        /// </summary>
        public Button PopupHolderBtn;
        public Transform BotMenu_InGame_EffectHolder;
        public RuntimeAnimatorController PopupAnimatorController;
        /// <summary>
        /// Shows the profile's coins; ProfileManager keeps it up to date.
        /// </summary>
        public Text CoinLabel;
        /// <summary>
        /// The canvas's CanvasGroup, made not interactable while CanvasEvent.Lock is in force.
        /// </summary>
        public CanvasGroup MyCanvasGroup;

        private static CanvasManager _myInstance;

        public static CanvasManager Instance
        {
            get
            {
                if (_myInstance == null)
                {
                    _myInstance = FindObjectOfType(typeof(CanvasManager)) as CanvasManager;
                }
                return _myInstance;
            }
        }

        private void OnEnable()
        {
            EventManager.CanvasEvent.Lock += OnLock;
            EventManager.CanvasEvent.Unlock += OnUnlock;
        }

        private void OnDisable()
        {
            EventManager.CanvasEvent.Lock -= OnLock;
            EventManager.CanvasEvent.Unlock -= OnUnlock;
        }

        private void OnLock()
        {
            MyCanvasGroup.interactable = false;
        }

        private void OnUnlock()
        {
            MyCanvasGroup.interactable = true;
        }

        /// <summary>
        /// After delay seconds, slides obj's anchoredPosition to position in 0.3 s; ends when it
        /// is there.
        /// </summary>
        public IEnumerator IEMoveObject(GameObject obj, Vector2 position, float delay)
        {
            yield return new WaitForSeconds(delay);

            RectTransform rt = obj.GetComponent<RectTransform>();
            bool done = false;

            iTween.ValueTo(obj, iTween.Hash(
                "from", rt.anchoredPosition,
                "to", position,
                "time", 0.3f,
                "onupdate", (System.Action<object>)(x => rt.anchoredPosition = (Vector2)x),
                "oncomplete", (System.Action<object>)(x => done = true),
                "easetype", iTween.EaseType.linear));

            while (!done)
            {
                yield return null;
            }
        }
    }
}
