/*
 * Base behaviour for promo popups. The close button stays hidden for one second after Start.
 * Closing sets the Animator's hide flag, destroys the popup 0.25 s later, and hides the shared
 * holder.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
namespace CrossPromoPopup
{
	public class PopupLoader : MonoBehaviour
	{
		public CanvasGroup MyCanvasGroup;
		public Button CloseButton;
		
		private bool _isUnloaded;
		
		public virtual void Awake ()
		{            
			CloseButton.onClick.AddListener (() => {
				Unload ();
			});
			CloseButton.gameObject.SetActive (false);
		}
		
		public virtual void Start ()
		{			
			StartCoroutine (IEDelayCloseButton ());
		}   
		
		private IEnumerator IEDelayCloseButton ()
		{
			yield return new WaitForSeconds (1);
			CloseButton.gameObject.SetActive (true);
		}
		
		
		public void Unload ()
		{
			// Ignores repeated clicks so the hide animation and Destroy run only once.
			if (_isUnloaded) {
				return;
			} else {
				_isUnloaded = true;
			}			
			StartCoroutine (IEUnload ());
		}
		
		private IEnumerator IEUnload ()
		{
			GetComponent<Animator> ().SetBool ("isHide", true);
			yield return new WaitForSeconds (0.25f);
			Destroy (gameObject);
			OverlayManager.Instance.PopupHolder.gameObject.SetActive (false);
		}
	}
}
