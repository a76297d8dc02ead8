/*
 * Popup that lists several promos. It destroys itself when another promo popup already exists.
 * After Start it adds one row per item as that item's image becomes ready, with a star rating
 * under each row.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;
namespace CrossPromoPopup
{
	public class PopupPromoMultiLoader : PopupLoader
	{
		public Button MyButton;
		public ScrollRect MyScrollRect;
		public Transform MyContent;		
		public Text Name { get; set; }		
		public List<PromoItem> PromoItems { get; set; }
		
		public override void Awake ()
		{ 
			base.Awake ();
			 // The count of its own kind includes this instance, so any other promo popup makes this
			 // one destroy itself.
			 if (FindObjectsOfType<PopupPromoMultiLoader>().Length > 1 || FindObjectsOfType<PopupPromoSingleLoader>().Length > 0) {
				Destroy (gameObject);
			}
		}
		
		public override void Start ()
		{			
			base.Start ();				
			StartCoroutine (IEInit ());
		}
		
		private IEnumerator IEInit ()
		{
			int count = 0;
			// Polls once per frame until every item has produced a row; IsReady is cleared after
			// use, so each item is counted once.
			while (count != PromoItems.Count) {
				foreach (PromoItem promoItem in PromoItems) {
					if (promoItem.IsReady) {
						count++;
						promoItem.IsReady = false;
						
						// Each row gets its sprite, its name, a button that opens the item's link,
						// and a star prefab placed under its stars holder.
						GameObject child = Instantiate (OverlayManager.Instance.PopupPromoMultiChildPrefab);
						child.transform.SetParent (MyContent, false);
						PopupPromoMultiChildLoader loader = child.GetComponent<PopupPromoMultiChildLoader> ();
						
						loader.MyImage.sprite = promoItem.MyImageSprite;
						loader.Name.text = promoItem.Name;
						loader.SetListener (promoItem.PromoUrl);
						
						GameObject rateStar = Instantiate (OverlayManager.Instance.PopupStarPrefab);
						rateStar.transform.SetParent (loader.StarsHolder, false);
						PopupStarsLoader starsLoader = rateStar.GetComponent<PopupStarsLoader> ();
						starsLoader.SetStarNumber (promoItem.Rate);
					}
				}				
				yield return null;
			}
		}
	}
}
