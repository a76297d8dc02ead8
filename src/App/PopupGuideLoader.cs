/*
 * Guide popup that fills its shoot and save instructions from the current language model after the
 * base popup setup runs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App
{
	public class PopupGuideLoader : PopupLoader
	{
		public Text HowToShootTxt;
		public Text HowToSaveTxt;

		//Methods
		public override void Init()
		{
			base.Init();

			HowToShootTxt.text = LanguageManager.Instance.CurModel.GuideShoot;
			HowToSaveTxt.text = LanguageManager.Instance.CurModel.GuideSave;
		}
	}
}
