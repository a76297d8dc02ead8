/*
 * Shows a finished match's status and the last match's coin, goal, save and miss counts, all read
 * from ProfileManager. Confetti is spawned when the status equals the localized win text. The
 * watch-video button stores the result of ControlCenter.ShowOfferVideo, and Update hides the
 * button once that result is true.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App
{
	public class PopupEndMatchLoader : PopupLoader
	{
		[Header("My Properties")]
		[SerializeField] public Text StatusTxt;
		[SerializeField] public Image CoinImg;
		[SerializeField] public Text CoinTxt;
		[SerializeField] public Text GoalTxt;
		[SerializeField] public Text SavedTxt;
		[SerializeField] public Text MissedTxt;
		[SerializeField] public Button WatchVideoBtn;

		private bool _isDoneWatchingVideo;

		public void Init(string status)
		{
			base.Init();

			// The status is compared by exact string to the localized win text, so callers must
			// pass that very text for confetti to appear.
			if (status == LanguageManager.Instance.CurModel.EffectText_Win)
			{
				MatchLoader.Instance.CreateConfettiObjs();
			}

			StatusTxt.text = status;
			CoinTxt.text = ProfileManager.Instance.LastCoin.ToString();
			GoalTxt.text = ProfileManager.Instance.LastGoalCount.ToString();
			SavedTxt.text = ProfileManager.Instance.LastSaveCount.ToString();
			MissedTxt.text = ProfileManager.Instance.LastMissCount.ToString();
			
			WatchVideoBtn.onClick.AddListener(() =>
			{
				_isDoneWatchingVideo = ControlCenter.Instance.ShowOfferVideo();
			});
		}

		/// <summary>
		/// Confetti is deleted whenever the popup is disabled or destroyed, whether the match was
		/// won or not; the base stops listening to UnloadPopup.
		/// </summary>
		protected override void OnDisable()
		{
			base.OnDisable();
			MatchLoader.Instance.DeleteConfettiObjs();
		}

		private void Update()
		{
			// Checked every frame; once the video call has returned true the button stays hidden,
			// since a hidden button can no longer reset the flag.
			if (_isDoneWatchingVideo)
			{
				WatchVideoBtn.gameObject.SetActive(false);
			}
		}
	}
}
