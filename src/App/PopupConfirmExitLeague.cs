/*
 * Asks the user how to leave a league. Awake wires both buttons and hides them. Init then shows
 * only the quit button in Default mode, or both buttons in SaveQuit mode. Init must therefore run
 * after Awake for any button to appear.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App
{
	public class PopupConfirmExitLeague : PopupLoader
	{
		public enum InitMode
		{
			Default,		//Quit
			SaveQuit		//Save and quit
		}

		private InitMode mode;
		[Header("PopupConfirmExitLeague Properties")]
		[SerializeField] public Text MessageTxt;
		[SerializeField] public Button QuitBtn;
		[SerializeField] public Button SaveQuitBtn;

		//MonoBehaviour
		public override void Awake()
		{
			base.Awake();

			//Quit
			QuitBtn.onClick.AddListener(() =>
			{
				ControlCenter.Instance.QuitLeague();
				Unload();
			});

			//SaveQuit
			SaveQuitBtn.onClick.AddListener(() =>
			{
				ControlCenter.Instance.CleanSMs();
				Unload();
			});

			QuitBtn.gameObject.SetActive(false);
			SaveQuitBtn.gameObject.SetActive(false);
		}

		public void Init(InitMode mode, string message)
		{
			base.Init();

			MessageTxt.text = message;

			switch (mode)
			{
				case InitMode.Default:
					QuitBtn.gameObject.SetActive(true);
					break;
				case InitMode.SaveQuit:
					QuitBtn.gameObject.SetActive(true);
					SaveQuitBtn.gameObject.SetActive(true);
					break;
				default:
					break;
			}

			CloseButton.gameObject.SetActive(true);
			// A click on the shared popup holder also unloads this popup through the UnloadPopup
			// event. It then clears every listener on that holder button so the next popup starts
			// without this handler.
			CanvasManager.Instance.PopupHolderBtn.onClick.AddListener(() =>
			{
				EventManager.UnloadPopup();
				CanvasManager.Instance.PopupHolderBtn.onClick.RemoveAllListeners();
			});
		}
	}
}
