/*
 * Static helpers shared by the promo flow. They parse promo JSON into PromoItem lists and cache
 * downloaded images as flat files under the temporary cache path. They also keep each cached file
 * name and its pixel size in ExtendedPlayerPrefs. StoreImageInfo records an image's size and adds
 * its name to the semicolon-separated DownloadedFileIDs list; GetCachedImage checks that list
 * before reading the file and uses the stored size to build the texture. ImageLoadedCount is a
 * shared counter that both SaveFile and GetCachedImage raise, and OverlayManager resets and polls
 * it to learn whether any image is ready.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
namespace CrossPromoPopup
{
	public static class CrossPromoUtil
	{
		/// <summary>
		/// Files are named by the last segment of their URL, so two URLs that end in the same file
		/// name share one cache entry.
		/// </summary>
		private static string ImageStoredDir = Application.temporaryCachePath + "/tmp/";
		public static int ImageLoadedCount = 0;
		
		/// <summary>
		/// Semicolon-joined list of cached names that starts empty, so after the first add the
		/// stored value begins with ";".
		/// </summary>
		public static DataField DownloadedFileIDs = new DataField ("key_downloaded_file_id", string.Empty);
		
		public static Sprite ConvertTextureToSprite (Texture2D _texture)
		{
			Rect rect = new Rect (0, 0, _texture.width, _texture.height);
			Vector2 pivot = new Vector2 (0.5f, 0.5f);
			
			return Sprite.Create (_texture, rect, pivot);
		}
		
		public static List<PromoItem> GetPromoItemsFromRawData (string _rawData)
		{
			try {
				// On malformed JSON this logs and returns null instead of throwing; callers treat
				// null the same as an empty list.
				return JsonConvert.DeserializeObject <List<PromoItem>> (_rawData);
			} catch (System.Exception e) {
				Debug.Log ("<color='red'>Error - GetPromoItemsFromRawData: </color>" + e.Message);
			}
			return null;
		}
		
		public static string GetFileName (string source)
		{
			string fileName = string.Empty;
			try {
				// Example: "img/promo/a.png" gives "a.png". No slash, a slash only at index 0, or
				// a trailing slash all yield an empty string; a null source throws, is caught, and
				// also yields empty.
				int startIndex = source.LastIndexOf ("/");
				if (startIndex > 0) {
					fileName = source.Substring (startIndex + 1);
				}
			} catch (System.Exception e) {
				Debug.Log ("GetFileName-err:" + e.Message);
			}
			return fileName;
		}
		
		public static bool SaveFile (byte[] bytes, string fileId, int width, int height, bool imageCount = true)
		{
			// The image is counted before the write, so the count rises even when the bytes are
			// empty or the write throws.
			if (imageCount) {
				ImageLoadedCount++;			
			}
			
			string dir = ImageStoredDir;
			if (!Directory.Exists (dir)) {
				Directory.CreateDirectory (dir);
			}
			
			try {
				string path = dir + fileId;
				Debug.Log ("SaveFile-fileName:" + fileId + "-width:" + width + "-height:" + height + "-path:" + path);
				
				if (bytes != null && bytes.Length > 0) {
					File.WriteAllBytes (path, bytes);
					return true;
				}
			} catch (System.Exception error) {
				Debug.Log (error.Message);
				return false;
			}
			// Null or empty bytes write nothing and return false.
			return false;
		}
		
		public static Texture2D GetCachedImage (string fileId)
		{
			Texture2D importedImage = null;
			try {
				// The file is read only if its name is listed; a listed name whose file is missing
				// makes ReadAllBytes throw, which is logged and yields null.
				if (IsFileDownloaded (fileId)) {
					string path = ImageStoredDir + fileId;	
					byte[] bytes = File.ReadAllBytes (path);
					if (bytes != null && bytes.Length > 0) {
						int[] sizes = GetImageSizes (fileId);
						// The starting size comes from the stored info, and LoadImage then resizes
						// the texture to the decoded image.
						importedImage = new Texture2D (sizes [0], sizes [1], TextureFormat.RGB24, false);
						importedImage.LoadImage (bytes);
					}
				} 
			} catch (System.Exception e) {
				Debug.Log ("GetImage-err:" + fileId + "-" + e.Message);
			}
			
			if (importedImage != null) {
				// Each cache hit counts as a loaded image, on the same counter that SaveFile
				// raises.
				ImageLoadedCount++;
			}
			
			return importedImage;
		}
		
		public static void StoreImageInfo (string imageId, int width, int height)
		{
			// Stored as "width-height", so 512 by 250 becomes "512-250", which GetImageSizes
			// splits back apart.
			string sizes = width + "-" + height;
			ExtendedPlayerPrefs.SetString (imageId, sizes);
			
			string downloadedIds = DownloadedFileIDs.Value.ToString ();
			// A name already in the list is not appended a second time.
			if (!IsFileDownloaded (imageId)) {
				downloadedIds += ";" + imageId;
				DownloadedFileIDs.Value = downloadedIds;
			}
		}
		
		public static bool IsFileDownloaded (string fileID)
		{
			string downloadedIds = DownloadedFileIDs.Value.ToString ();
			// Matches whole pieces only, so "a.png" does not match "ba.png".
			return System.Array.IndexOf (downloadedIds.Split (';'), fileID) != -1;
		}
		
		public static int[] GetImageSizes (string imageId)
		{
			int width = 512, height = 250;/* default sizes */
			// A missing entry splits into one piece and keeps the 512x250 defaults; a piece that
			// fails to parse makes TryParse set that dimension to 0.
			string[] sizes = ExtendedPlayerPrefs.GetString (imageId, string.Empty).Split ('-');
			if (sizes.Length == 2) {
				int.TryParse (sizes [0], out width);
				int.TryParse (sizes [1], out height);
				Debug.Log ("Parsed image size:" + width + "-" + height);
			} else {
				Debug.Log ("Get default image size:" + width + "-" + height);
			}
				
			return new int[2] {
				width,
				height
			};
		}
		
		public static void StorePromoSettings (Hashtable data)
		{
			List<DataField> promoSettings = new List<DataField> ();
			promoSettings.AddRange (CrossPromoSettings.SettingsField);
			
			// For a null or empty table nothing changes; keys absent from the data keep their
			// current values.
			if (data == null || data.Count == 0) {
				return;
			}
			
			try {
				for (int i = 0; i < promoSettings.Count (); i++) {
					DataField field = promoSettings [i];
					if (data.ContainsKey (field.Key)) {
						field.Value = data [field.Key];
					}
				}
			} catch (System.Exception e) {
				Debug.Log ("StorePromoSettings-err:" + e.Message);
			}
		}
		
		/// <summary>
		/// Gets the current second time.
		/// </summary>
		/// <returns>The current second time.</returns>
		public static int GetCurrentSecondTime ()
		{
			// Seconds since the Unix epoch, truncated to a whole number.
			TimeSpan span = (DateTime.UtcNow - new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
			return (int)span.TotalSeconds;
		}
		
		/// <summary>
		/// Gets the name of the package.
		/// </summary>
		/// <returns>The package name.</returns>
		public static string GetPackageName ()
		{
			return UniRatePlugin.GetPackageName ();
		}
	}
}
