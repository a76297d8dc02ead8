/*
 * One row in the multi-promo list; PopupPromoMultiLoader fills its fields, and SetListener makes
 * its button open the given link.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PopupPromoMultiChildLoader : MonoBehaviour
{
	public Image MyImage;
	public Button MyButton;
	public Text Name;
	public Transform StarsHolder;

	public void SetListener (string promoUrl)
	{
		MyButton.onClick.AddListener (() => {
			Application.OpenURL (promoUrl);
		});
	}
}
