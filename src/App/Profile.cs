/*
 * Exposes the player's persisted stats as int properties with no backing fields, so every get and
 * set goes straight to Settings.Local.Profile. League progress is kept twice: as '/'-separated id
 * strings in settings, and as in-memory lists loaded once in the constructor. IsLeagueUnlocked and
 * AchieveLeague each append a new id to both stores, skipping ids already present.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace App
{
    public class Profile
    {
        /// <summary>
        /// Both lists are read once here, so later changes reach them only through
        /// IsLeagueUnlocked, AchieveLeague or the public setters.
        /// </summary>
        public Profile()
        {
            AchievedLeaguesIds = LoadAchievedLeaguesIds();
            UnlockedLeaguesIds = LoadUnlockedLeaguesIds();
        }

        public int Coin
        {
            get { return (int)Settings.Local.Profile.Coin.Value; }
            set { Settings.Local.Profile.Coin.Value = value; }
        }

        public int MaxCoin
        {
            get { return (int)Settings.Local.Profile.MaxCoin.Value; }
            set { Settings.Local.Profile.MaxCoin.Value = value; }
        }

        public int Cup
        {
            get { return (int)Settings.Local.Profile.Cup.Value; }
            set { Settings.Local.Profile.Cup.Value = value; }
        }

        public int TotalShoot
        {
            get { return (int)Settings.Local.Profile.TotalShoot.Value; }
            set { Settings.Local.Profile.TotalShoot.Value = value; }
        }

        public int TotalGoal
        {
            get { return (int)Settings.Local.Profile.TotalGoal.Value; }
            set { Settings.Local.Profile.TotalGoal.Value = value; }
        }

        public int TotalMiss
        {
            get { return (int)Settings.Local.Profile.TotalMiss.Value; }
            set { Settings.Local.Profile.TotalMiss.Value = value; }
        }

        public int TotalSave
        {
            get { return (int)Settings.Local.Profile.TotalSave.Value; }
            set { Settings.Local.Profile.TotalSave.Value = value; }
        }

        public int TotalMatch
        {
            get { return (int)Settings.Local.Profile.TotalMatch.Value; }
            set { Settings.Local.Profile.TotalMatch.Value = value; }
        }

        public int TotalMatch_Finished
        {
            get { return (int)Settings.Local.Profile.TotalMatch_Finished.Value; }
            set { Settings.Local.Profile.TotalMatch_Finished.Value = value; }
        }

        public List<string> AchievedLeaguesIds { get; set; }

        public List<string> UnlockedLeaguesIds { get; set; }

        /// <summary>
        /// Coin is checked on every call, so a league unlocked earlier still returns false once
        /// Coin drops below requiredCoin. For example, Coin 500 with requiredCoin 300 returns true
        /// and records the id, while Coin 200 returns false and leaves storage untouched.
        /// </summary>
        public bool IsLeagueUnlocked(string leagueId, int requiredCoin)
        {
            if (Coin >= requiredCoin)
            {
                var ids = (string)Settings.Local.Profile.UnlockedLeagueIds.Value;
                // Whole ids are compared, and each id is stored and cached once.
                if (!ids.Split('/').Contains(leagueId))
                {
                    ids += "/" + leagueId;
                    Settings.Local.Profile.UnlockedLeagueIds.Value = ids;
                }
                if (!UnlockedLeaguesIds.Contains(leagueId))
                    UnlockedLeaguesIds.Add(leagueId);
                return true;
                
            }
            return false;
        }

        private List<string> LoadUnlockedLeaguesIds()
        {
            var ids = (string)Settings.Local.Profile.UnlockedLeagueIds.Value;
            return ids.Split('/').ToList();
        }

        /// <summary>
        /// The league comes from Settings.Local.LastLeagueId, so that setting must hold the current
        /// league before this call; a cupAmount of zero or less records nothing.
        /// </summary>
        public void AchieveLeague(int cupAmount)
        {
            if (cupAmount <= 0)
            {
                return;
            }

            var leagueId = (string)Settings.Local.LastLeagueId.Value;
            var ids = (string)Settings.Local.Profile.AchievedLeagueIds.Value;
            if (!ids.Split('/').Contains(leagueId))
            {
                ids += "/" + leagueId;
                Settings.Local.Profile.AchievedLeagueIds.Value = ids;
            }

            // The per-league counter starts at 0, so a stored 2 plus a cupAmount of 3 saves 5.
            var cupCount = ExtendedPlayerPrefs.GetInt(leagueId + "_cup_count", 0);
            cupCount += cupAmount;
            ExtendedPlayerPrefs.SetInt(leagueId + "_cup_count", cupCount);
            if (!AchievedLeaguesIds.Contains(leagueId))
                AchievedLeaguesIds.Add(leagueId);

            Debug.Log("[AchieveLeague] leagueId=" + leagueId);
        }

        private List<string> LoadAchievedLeaguesIds()
        {
            var ids = (string)Settings.Local.Profile.AchievedLeagueIds.Value;
            return ids.Split('/').ToList();
        }
    }
}
