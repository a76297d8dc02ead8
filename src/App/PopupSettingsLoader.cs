/*
 * Settings popup whose buttons resume, toggle the music and sound flags in local settings, open
 * the guide, or quit the match. Awake wires the buttons once. Init refreshes the ON/OFF labels.
 * Outside a match, Init also swaps the resume and quit buttons for the close button and lets a
 * holder click dismiss the popup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App
{
	public class PopupSettingsLoader : PopupLoader
	{
		[Header("PopupSettingsLoader Properties")]
		public Button ResumeBtn;
		public Text ResumeBtnText;

		public Button MusicBtn;
		public Text MusicBtnText;
		
		public Button SoundBtn;
		public Text SoundBtnText;

		public Button GuideBtn;
		public Text GuideBtnText;
		
		public Button QuitBtn;
		public Text QuitBtnText;

		//MonoBehaviour
		public override void Awake()
		{
			base.Awake();

			ResumeBtn.onClick.AddListener(() =>
			{
				// Resume unloads through the event rather than calling Unload directly, so the
				// base handler also calls EventManager.Resume.
				EventManager.UnloadPopup();
			});

			MusicBtn.onClick.AddListener(() =>
			{
				// Each toggle flips the stored flag and raises the matching volume event so
				// listeners apply it. It then relabels the button from the new value.
				Settings.Local.IsMusicOn.Value = !(bool)Settings.Local.IsMusicOn.Value;
				EventManager.ChangeMusicVol();
				UpdateMusicBtn();
			});

			SoundBtn.onClick.AddListener(() =>
			{
				Settings.Local.IsSoundOn.Value = !(bool)Settings.Local.IsSoundOn.Value;
				EventManager.ChangeSFXVol();
				UpdateSoundBtn();
			});

			GuideBtn.onClick.AddListener(() =>
			{
				PopupUtils.LoadGuide();
			});

			QuitBtn.onClick.AddListener(() =>
			{
				ControlCenter.Instance.QuitMatch();
			});
		}

		public void Init(bool isInGame)
		{
			base.Init();

			UpdateMusicBtn();
			UpdateSoundBtn();
			
			// The close button is hidden by default and shown only outside a match, where there is
			// no resume button to leave the popup.
			CloseButton.gameObject.SetActive(false);

			if (!isInGame)
			{
				QuitBtn.gameObject.SetActive(false);
				ResumeBtn.gameObject.SetActive(false);
				CloseButton.gameObject.SetActive(true);
			
				// Outside a match, clicking the popup holder unloads the popup. The handler then
				// removes all holder listeners, including those added by other popups.
				CanvasManager.Instance.PopupHolderBtn.onClick.AddListener(() =>
				{
					EventManager.UnloadPopup();
					CanvasManager.Instance.PopupHolderBtn.onClick.RemoveAllListeners();
				});
			}
		}

		private void UpdateMusicBtn()
		{
			if ((bool)Settings.Local.IsMusicOn.Value)
			{
				MusicBtnText.text = "Music: ON";
			}
			else
			{
				MusicBtnText.text = "Music: OFF";
			}
		}

		private void UpdateSoundBtn()
		{
			if ((bool)Settings.Local.IsSoundOn.Value)
			{
				SoundBtnText.text = "Sound: ON";
			}
			else
			{
				SoundBtnText.text = "Sound: OFF";
			}
		}
	}
}
