/*
 * Opens a promo popup: it activates the overlay's holder, instantiates the single or multi prefab
 * under it, and hands the loader its data. The data is assigned in the same frame as Instantiate,
 * before the loader's Start reads it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
namespace CrossPromoPopup
{
	public static class PopupUtil
	{
		public static void LoadPopupPromoSingle (PromoItem promoItem)
		{
			OverlayManager.Instance.PopupHolder.gameObject.SetActive (true);
			Debug.Log ("LoadPopupPromoSingle");
			GameObject childObject = UnityEngine.Object.Instantiate (OverlayManager.Instance.PopupPromoSinglePrefab);
			childObject.transform.SetParent (OverlayManager.Instance.PopupHolder, false);
			PopupPromoSingleLoader loader = childObject.GetComponent<PopupPromoSingleLoader> ();
			loader.PromoItem = promoItem;
		}
		
		public static void LoadPopupPromoMulti (List<PromoItem> promoItems)
		{
			OverlayManager.Instance.PopupHolder.gameObject.SetActive (true);
			Debug.Log ("LoadPopupPromoMulti");
			GameObject childObject = UnityEngine.Object.Instantiate (OverlayManager.Instance.PopupPromoMultiPrefab);
			childObject.transform.SetParent (OverlayManager.Instance.PopupHolder, false);
			PopupPromoMultiLoader loader = childObject.GetComponent<PopupPromoMultiLoader> ();
			loader.PromoItems = promoItems;
		}
	}
}
