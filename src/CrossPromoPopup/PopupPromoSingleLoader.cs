/*
 * Popup for one promo that destroys itself when any other promo popup exists. Otherwise, on Start
 * it shows the item's sprite, opens its promo link on click, and adds a star rating.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace CrossPromoPopup
{
	public class PopupPromoSingleLoader : PopupLoader
	{
		public Image MyImage;
		public Button MyButton;

		public Transform RatingStarsHolder;

		public Text Name { get; set; }
		
		public PromoItem PromoItem { get; set; }
		
		public override void Awake ()
		{ 
			base.Awake ();
			
			// The count of its own type includes this instance, so more than one means another
			// single popup is already present.
			if (FindObjectsOfType<PopupPromoMultiLoader>().Length > 0
				|| FindObjectsOfType<PopupPromoSingleLoader>().Length > 1) {
				Destroy (gameObject);
			}
		}
		
		public override void Start ()
		{			
			base.Start ();
			// PromoItem must be set before Start runs; PopupUtil sets it right after
			// instantiating.
			Init ();
		}

		private void Init ()
		{
			MyImage.sprite = PromoItem.MyImageSprite;
			MyButton.onClick.AddListener (() => {					
				Application.OpenURL (PromoItem.PromoUrl);
			});

			GameObject rateStar = Instantiate (OverlayManager.Instance.PopupStarPrefab);
			rateStar.transform.SetParent (RatingStarsHolder, false);
			PopupStarsLoader starsLoader = rateStar.GetComponent<PopupStarsLoader> ();
			starsLoader.SetStarNumber (PromoItem.Rate);
		}
	}
}
