/*
 * Declares every locally stored setting as a static DataField built from a preference key and a
 * default value, grouped by nested classes. The type of each default (string, bool or int) sets
 * how the field is stored, and DataUtils.SaveSettings writes bools as the ints 1 and 0 so that
 * bool fields read them back. All fields share one preference store, so every key must stay unique
 * across the groups, since two fields with the same key would read and write the same value.
 */
namespace App
{
    /// <summary>
    /// Locally stored settings and profile figures, each a DataField kept in player preferences.
    /// </summary>
    public static class Settings
    {
        public static class Local
        {
            /// <summary>
            /// An empty default means no league id has been stored yet.
            /// </summary>
            public static DataField LastLeagueId = new DataField("last_league_id", string.Empty);
            public static DataField IsChapterEnabled = new DataField("is_chapter_enabled", false);
            public static DataField IsMusicOn = new DataField("is_music_on", true);
            public static DataField IsSoundOn = new DataField("is_sound_on", true);

            /// <summary>
            /// Test switches edited by the test panel.
            /// </summary>
            public static class Sim
            {
                /// <summary>
                /// Each test switch defaults to false, and once set its value persists across runs
                /// because it lives in preferences.
                /// </summary>
                public static DataField IsLeagueSimulated = new DataField("is_league_simulated", false);
                public static DataField IsMatchSimulated = new DataField("is_match_simulated", false);
                /// <summary>
                /// The three IsUserAlways flags are separate keys, and nothing here stops more than
                /// one of them from being true at once.
                /// </summary>
                public static DataField IsUserAlwaysWin = new DataField("is_user_always_win", false);
                public static DataField IsUserAlwaysDraw = new DataField("is_user_always_draw", false);
                public static DataField IsUserAlwaysLose = new DataField("is_user_always_lose", false);
                public static DataField IsUsingOtherResult = new DataField("is_using_other_result", false);
                /// <summary>
                /// "mine,oppo" once saved.
                /// </summary>
                public static DataField IsUsingOtherResultDetail = new DataField("is_using_other_result_detail", string.Empty);
                public static DataField IsKeeperNeverStupid = new DataField("is_keeper_never_stupid", false);
                public static DataField IsOfferVideo = new DataField("is_offer_video", false);
                public static DataField IsEasyShoot = new DataField("is_easy_shoot", false);
            }

            /// <summary>
            /// SGK keys carry an sgk_ prefix and SRR keys an srr_ prefix, so same-named fields such
            /// as CustomLeagueIds do not share storage.
            /// </summary>
            public static class SGK
            {
                public static DataField CustomLeagueIds = new DataField("sgk_custom_league_ids", string.Empty);
                public static DataField LastGroupId = new DataField("sgk_last_group_id", string.Empty);
                public static DataField LastTeamId = new DataField("sgk_last_team_id", string.Empty);
            }

            public static class SRR
            {
                /// <summary>
                /// A JSON list of ids, empty until the first custom league.
                /// </summary>
                public static DataField CustomLeagueIds = new DataField("srr_custom_league_ids", string.Empty);
            }

            public static class Profile
            {
                /// <summary>
                /// Each counter defaults to 0 on a device with no stored value.
                /// </summary>
                public static DataField Coin = new DataField("coin", 0);
                public static DataField MaxCoin = new DataField("max_coin", 0);
                public static DataField Cup = new DataField("cup", 0);
                public static DataField TotalShoot = new DataField("total_shoot", 0);
                public static DataField TotalGoal = new DataField("total_goal", 0);
                public static DataField TotalMiss = new DataField("total_miss", 0);
                public static DataField TotalSave = new DataField("total_save", 0);
                public static DataField TotalMatch = new DataField("total_match", 0);
                public static DataField TotalMatch_Finished = new DataField("total_match_finished", 0);
                /// <summary>
                /// '/'-joined league ids.
                /// </summary>
                public static DataField UnlockedLeagueIds = new DataField("unlocked_league_ids", string.Empty);
                public static DataField AchievedLeagueIds = new DataField("achieved_league_ids", string.Empty);
            }
        }
    }
}
