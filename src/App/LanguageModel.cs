/*
 * Holds each game text as a public string field that Json.NET fills by matching field names to the
 * keys of the language JSON. A key absent from the file leaves its field null.
 */
namespace App
{
    /// <summary>
    /// The game's texts, read from Data/language. "{0}" marks where callers insert a value.
    /// </summary>
    public class LanguageModel
    {
        /// <summary>
        /// Renaming a field breaks its match with the JSON key unless the file is changed too.
        /// </summary>
        public string MsgLeagueNotAvailable;
        public string MsgConfirm_UnlockLeague;
        public string MsgLeagueNotEnoughCoin;
        public string MsgMaxSlotReached;
        public string EMInfo_1;
        public string MsgSaved;
        public string MsgConfirm_DeleteLeague;
        public string MsgConfirm_CreateCustomLeague;
        public string MsgConfirm_ExitLeague;
        public string EffectText_Saved;
        public string EffectText_Goal;
        public string EffectText_Missed;
        public string EffectText_Win;
        public string EffectText_Lose;
        public string EffectText_Draw;
        public string EffectText_Quit;
        public string PopupEndLeagueLoader_Title;
        public string PopupEndLeagueLoader_Description_1;
        public string PopupEndLeagueLoader_Description_2;
        public string GuideShoot;
        public string GuideSave;
    }
}
