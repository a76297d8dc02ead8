/*
 * Holds the cross-promo tuning values as static DataField entries, each pairing a storage key with
 * a default value. SettingsField gathers them so that CrossPromoUtil.StorePromoSettings can
 * overwrite any field whose key appears in fetched data. The class also carries the endpoint and
 * the request headers used to fetch those settings.
 */
using UnityEngine;
using System.Collections.Generic;
namespace CrossPromoPopup
{
	public class CrossPromoSettings
	{
		public CrossPromoSettings ()
		{
		}

		public static DataField TurnLeftToShow = new DataField ("promo_turn_left_to_show", 1);
		public static DataField ShowSinglePromoInterval = new DataField ("show_single_promo_interval", 1);
		
		public static DataField ShowMoreGameInterval = new DataField ("show_more_game_interval", -1);
		
		public static DataField LimitSinglePromoTime = new DataField ("limit_single_promo_time", 300);
		public static DataField LimitMoreGameTime = new DataField ("limit_more_game_time", 400);
		
		public static DataField SyncPromoteDataInterval = new DataField ("sync_promo_data_interval", 3600);
		
		
		public static DataField IsAutoShowCrossPromo = new DataField ("is_auto_show_cross_promo", true);
		public static DataField IsCrossPromoEnable = new DataField ("is_cross_promo_enable", true);
		public static DataField ImageDownloadCount = new DataField ("image_download_count", 10);
		
		/// <summary>
		/// StorePromoSettings matches entries by key, so their order here does not matter. A field
		/// left out of this array is never updated from fetched data.
		/// </summary>
		public static DataField[] SettingsField = new DataField[] {
			TurnLeftToShow,
			ShowSinglePromoInterval,
			ShowMoreGameInterval,
			LimitSinglePromoTime,
			LimitMoreGameTime,
			SyncPromoteDataInterval,
			IsAutoShowCrossPromo,
			IsCrossPromoEnable,
			ImageDownloadCount
		};
		
		public static readonly string CrossPromoteSettingsUrl = "https://api.parse.com/1/classes/PromoSettings";
		public static readonly Dictionary<string, string> CrossPromoteSettingsHeader = new Dictionary<string, string> () {
			{"X-Parse-Application-Id", "YOUR_PARSE_APPLICATION_ID"},
			{"X-Parse-REST-API-Key", "YOUR_PARSE_REST_API_KEY"},
		};
	}	
}
