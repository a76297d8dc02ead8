/*
 * One promo entry deserialized from JSON, plus the sprite built for it. IEDownloadSprite names the
 * image by the last segment of ImageUrl and tries the local cache first. On a miss it downloads
 * the image, records its size and name, and writes PNG bytes on a background thread. Either way
 * the texture becomes MyImageSprite and IsReady is set for the popups to pick up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using UnityEngine.Networking;
using Newtonsoft.Json.Converters;
namespace CrossPromoPopup
{
	public class PromoItem
	{
		public string Name;
		public string ImageUrl;
		public string AndroidPromoUrl;
		public string iOSPromoUrl;
		
		public float Rate;		
		
		public Sprite MyImageSprite;
		public Sprite MyIconSprite;
		
		public string PromoUrl {
			get {
				// Always returns the Android link; the setter discards whatever it is given.
				return AndroidPromoUrl;
			}
			set { }
		}
		
		public bool IsReady;
		
		public IEnumerator IEDownloadSprite ()
		{ 			
			string url = ImageUrl;
			
			string fileName = CrossPromoUtil.GetFileName (url);
			
			Texture2D texture = CrossPromoUtil.GetCachedImage (fileName);
			
			if (texture == null) {
				//load from server
				WWW www = new WWW (url);
				yield return www;
				
				if (!string.IsNullOrEmpty (www.error)) {
					Debug.Log ("<color='red'> IEDownloadIconSprite " + www.error + "</color>");
					yield break;
				} else {
					Debug.Log (fileName + " downloaded from server");
					texture = www.texture;	
					
					//store new image locally
					byte[] data = texture.EncodeToPNG ();
					int width = texture.width;
					int height = texture.height;
					
					// The name is listed before the file exists, so a cache read before the write
					// finishes gets null from GetCachedImage and downloads the image again.
					CrossPromoUtil.StoreImageInfo (fileName, width, height);
					System.Threading.Thread t = new System.Threading.Thread (delegate() {
						//write to local cache
						CrossPromoUtil.SaveFile (data, fileName, width, height, true);
					});
					
					t.Start ();	
				}
			} else {
				Debug.Log (fileName + " loaded from local");
			}
			
			if (texture != null) {
				MyImageSprite = CrossPromoUtil.ConvertTextureToSprite (texture);
				IsReady = true;
			}
		}
	}
}
