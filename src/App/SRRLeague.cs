/*
 * Holds one league's teams, rounds and flags, and keeps them as JSON in ExtendedPlayerPrefs under
 * keys built from Id: saved_data_ for the whole object and saved_progress_ for the fraction of
 * finished rounds. Save writes both keys. Load copies the saved object back over this instance.
 * DeleteSaveData blanks both keys. HasSavedData tests for a non-empty save and loads the stored
 * progress into Progress. Properties marked JsonIgnore are runtime state and are not written to
 * the saved JSON.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace App
{
    public class SRRLeague : ILeague
    {
        public SRRLeague() { }

        public string Id { get; set; }
        public string Name { get; set; }
        public List<Team> Teams { get; set; }
        public int Price { get; set; }
        /// <summary>
        /// Short JSON names keep the stored strings compact; renaming one makes earlier saves load
        /// that field with its default value.
        /// </summary>
        [JsonProperty(PropertyName = "RC")]
        public string RequiredCup { get; set; }
        [JsonProperty(PropertyName = "IC")]
        public bool IsCompleted { get; set; }
        [JsonProperty(PropertyName = "ICU")]
        public bool IsCustom { get; set; }
        [JsonProperty(PropertyName = "IPd")]
        public bool IsPlayed { get; set; }
        [JsonProperty(PropertyName = "MT")]
        public string MyTeamId { get; set; }
        [JsonProperty(PropertyName = "R")]
        public List<SRRRound> Rounds { get; set; }

        [JsonIgnore]
        public bool IsAvailable { get; set; }
        [JsonIgnore]
        public bool IsUnlocked { get; set; }
        [JsonIgnore]
        public bool IsAchieved { get; set; }
        [JsonIgnore]
        public float Progress { get; set; }

        /// <summary>
        /// Fraction of rounds marked done, rounded to two places: 7 of 38 gives 0.1842 and returns
        /// 0.18. With no rounds the float division is 0/0, so it returns NaN.
        /// </summary>
        public float GetProgress()
        {
            int doneRoundCount = Rounds.Where(x => x.IsDone).Count();
            float p = (float)doneRoundCount / Rounds.Count;
            return (float)Math.Round(p, 2);
        }

        public void Save()
        {
            Debug.Log("[Save]");
            string json = JsonConvert.SerializeObject(this);
            ExtendedPlayerPrefs.SetString("saved_data_" + Id, json);
            ExtendedPlayerPrefs.SetFloat("saved_progress_" + Id, GetProgress());
            Debug.Log("[Save] IsPlayed=" + this.IsPlayed + " IsCustom=" + this.IsCustom);
            // Runs only while IsPlayed is false, so once it flips the flag later saves skip it;
            // the saved_data_ JSON written above still carries the earlier IsPlayed until the next
            // Save.
            if (!IsPlayed && IsCustom) // for star advance
            {
                IsPlayed = true;
                string customData = ExtendedPlayerPrefs.GetString("saved_custom_data_" + Id, string.Empty);
                SRRLeague league = JsonConvert.DeserializeObject<SRRLeague>(customData);
                league.IsPlayed = true;
                customData = JsonConvert.SerializeObject(league);
                ExtendedPlayerPrefs.SetString("saved_custom_data_" + Id, customData);
                Debug.Log("[Save] Save custom league league.IsPlayed=" + league.IsPlayed);
            }
        }

        public void Load()
        {
            string json = ExtendedPlayerPrefs.GetString("saved_data_" + Id, string.Empty);
            SRRLeague league = JsonConvert.DeserializeObject<SRRLeague>(json);
            Id = league.Id;
            Name = league.Name;
            Teams = league.Teams;
            Price = league.Price;
            RequiredCup = league.RequiredCup;
            IsCompleted = league.IsCompleted;
            IsCustom = league.IsCustom;
            IsPlayed = league.IsPlayed;
            MyTeamId = league.MyTeamId;
            Rounds = league.Rounds;
        }

        public void DeleteSaveData()
        {
            // Blanks the keys rather than removing them, and HasSavedData reads the empty string
            // as no save.
            ExtendedPlayerPrefs.SetString("saved_data_" + Id, string.Empty);
            ExtendedPlayerPrefs.SetFloat("saved_progress_" + Id, 0);
            Debug.Log("[DeleteSaveData]");
        }

        public bool HasSavedData()
        {
            string data = ExtendedPlayerPrefs.GetString("saved_data_" + Id, string.Empty);
            if (data != string.Empty)
            {
                // Also fills Progress as a side effect, so callers get the stored progress without
                // loading the whole league.
                Progress = ExtendedPlayerPrefs.GetFloat("saved_progress_" + Id, 0);
                return true;
            }
            return false;
        }
    }
}
