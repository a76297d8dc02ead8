/*
 * Scene-level entry point that turns raw promo JSON into a popup. For a single promo, IELoad picks
 * one item at random, waits for its image, and shows it only if a sprite resulted. For multiple
 * promos it starts every download at once and waits up to two seconds for the first image before
 * opening the list popup. It also holds the prefabs and the PopupHolder container that PopupUtil
 * and the popups reach through the lazily found Instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
namespace CrossPromoPopup
{
	public class OverlayManager : MonoBehaviour
	{
		public GameObject PopupPromoSinglePrefab;
		public GameObject PopupPromoMultiPrefab;
		public GameObject PopupPromoMultiChildPrefab;
		public GameObject PopupCloseButtonPrefab;
		public GameObject PopupStarPrefab;
		
		public enum PromoType
		{
			Single,
			Multiple
		}
		
		public Transform PopupHolder;
		private static OverlayManager _myInstance;
		
		public static OverlayManager Instance {
			get {
				if (_myInstance == null) {
					_myInstance = FindObjectOfType (typeof(OverlayManager)) as OverlayManager;
				}
				return _myInstance;
			}
		}
		
		void Awake ()
		{    
			// Moved to the end of its siblings so the overlay draws above the other UI; the holder
			// stays hidden until a popup loads.
			transform.SetAsLastSibling ();       
			PopupHolder.gameObject.SetActive (false);
		}

		public IEnumerator IELoad (string rawData, PromoType promoType)
		{
			if (string.IsNullOrEmpty (rawData)) {
				yield break;
			}
			
			List<PromoItem> promoItems = CrossPromoUtil.GetPromoItemsFromRawData (rawData);
			
			if (promoItems == null || promoItems.Count <= 0) {
				yield break;
			}
			
			switch (promoType) {
			case PromoType.Single:				
				int randomIndex = Random.Range (0, promoItems.Count);
				PromoItem promoItem = promoItems [randomIndex];
				yield return StartCoroutine (promoItem.IEDownloadSprite ());
				
				if (promoItem.MyImageSprite != null) {
					PopupUtil.LoadPopupPromoSingle (promoItem);
				} 				
				break;
			case PromoType.Multiple:
				// Reset so that the wait below counts only images from this batch, whether they
				// came from the cache or were saved after download.
				CrossPromoUtil.ImageLoadedCount = 0;
				foreach (PromoItem item in promoItems) {
					StartCoroutine (item.IEDownloadSprite ());
				}
				
				float spentTime = 0;
				// If no image is counted, the loop ends after about 2 seconds of frame time and no
				// popup opens.
				while (spentTime < 2  && CrossPromoUtil.ImageLoadedCount == 0) {
					spentTime += Time.deltaTime;
					yield return null;
				}
				
				Debug.Log ("spentTime:" + spentTime + "-imageloadedCount:" + CrossPromoUtil.ImageLoadedCount);
				if (CrossPromoUtil.ImageLoadedCount > 0) {
					PopupUtil.LoadPopupPromoMulti (promoItems);
				}
				break;
			}
		}
	}
}
