/*
 * Popup showing one message, set before the base popup setup runs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App
{
	public class PopupMessageLoader : PopupLoader
	{
		public Text MessageTxt;
		
		public void Init(string message)
		{
			MessageTxt.text = message;

			base.Init();
		}
	}
}
