/*
 * Shows the league result: a localized title, a placement message and the coin reward, each with
 * fixed colours. Init sets BotBgImg to Blue2, replacing the Red that the base Awake gives it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App
{
	public class PopupEndLeagueLoader : PopupLoader
	{
		[Header("My Properties")]
		[SerializeField] public Text Title;
		[SerializeField] public Text Message;
		[SerializeField] public Image TrophyBgImg;
		[SerializeField] public Image TrophyImg;
		[SerializeField] public Image CoinImg;
		[SerializeField] public Text CoinTxt;

		public void Init(int coin, int pos)
		{
			base.Init();

			Title.text = LanguageManager.Instance.CurModel.PopupEndLeagueLoader_Title;
			Message.text = GetMessage(pos);

			TrophyBgImg.color = ColorPool.Instance.Red;
			TrophyImg.color = ColorPool.Instance.Orange1;
			CoinImg.color = ColorPool.Instance.Orange1;

			CoinTxt.text = coin.ToString();
			CoinTxt.color = ColorPool.Instance.Green;
			BotBgImg.color = ColorPool.Instance.Blue2;
		}

		private string GetMessage(int pos)
		{
			// First place gets its own message; any other position, e.g. 3, is passed as the first
			// format argument of the second localized message.
			if (pos == 1)
			{
				return LanguageManager.Instance.CurModel.PopupEndLeagueLoader_Description_1;
			}
			else
			{
				return string.Format(LanguageManager.Instance.CurModel.PopupEndLeagueLoader_Description_2, pos);
			}
		}
	}
}
