/*
 * Shows a confirm prompt; IsConfirmed turns true only when the yes button is clicked, which also
 * unloads the popup, so callers can poll it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App
{
	public class PopupConfirmLoader : PopupLoader
	{
		[Header("My Properties")]
		[SerializeField] public Text MessageTxt;
		[SerializeField] public Button YesBtn;

		public bool IsConfirmed { get; private set; }

		public void Init(string message)
		{
			MessageTxt.text = message;

			YesBtn.onClick.AddListener(() =>
			{
				IsConfirmed = true;
				Unload();
			});

			base.Init();
		}
	}
}
