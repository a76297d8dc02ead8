/*
 * Owns the player's Profile and keeps the on-screen coin label in step with it. While the
 * component is enabled it listens to the coin events in EventManager, and each event changes the
 * balance and starts a count effect on the label. IEInit must run before any coin event arrives,
 * since the handlers use MyProfile.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace App
{
    public class ProfileManager : MonoBehaviour
    {
        public Profile MyProfile { get; private set; }

        /// <summary>
        /// The last match's figures, shown by its end popup.
        /// </summary>
        public int LastCoin { get; set; }
        public int LastGoalCount { get; set; }
        public int LastSaveCount { get; set; }
        public int LastMissCount { get; set; }

        private static ProfileManager _myInstance;

        public static ProfileManager Instance
        {
            get
            {
                if (_myInstance == null)
                {
                    _myInstance = FindObjectOfType(typeof(ProfileManager)) as ProfileManager;
                }
                return _myInstance;
            }
        }

        private void OnEnable()
        {
            EventManager.IncreaseCoin += OnIncreaseCoin;
            EventManager.DecreaseCoin += OnDecreaseCoin;
        }

        private void OnDisable()
        {
            // Unsubscribing here stops a disabled or destroyed manager from receiving coin events
            // through the static delegates.
            EventManager.IncreaseCoin -= OnIncreaseCoin;
            EventManager.DecreaseCoin -= OnDecreaseCoin;
        }

        public IEnumerator IEInit()
        {
            // CanvasManager must already be findable here, because its coin label is set straight
            // away.
            MyProfile = new Profile();
            CanvasManager.Instance.CoinLabel.text = MyProfile.Coin.ToString();
            yield break;
        }

        private void OnIncreaseCoin(int amount)
        {
            ChangeCoin(amount, true);
        }

        private void OnDecreaseCoin(int amount)
        {
            ChangeCoin(amount, false);
        }

        /// <summary>
        /// The label restarts from the old balance, so it ends on the new one even when an
        /// earlier count-up was still running.
        /// </summary>
        private void ChangeCoin(int amount, bool isIncreased)
        {
            Text label = CanvasManager.Instance.CoinLabel;
            label.text = MyProfile.Coin.ToString();
            // Decreases pass a positive amount that is negated here. For example, with a balance
            // of 100, DecreaseCoin(30) stores 70 and hands the effect 30 with isIncreased false,
            // starting from the label text of 100.
            MyProfile.Coin += isIncreased ? amount : -amount;
            AppUtils.ChangeIntegerEffect(label, amount, 1f, isIncreased);
        }
    }
}
