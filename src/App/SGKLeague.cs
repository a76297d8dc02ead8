/*
 * Holds one league's groups and rounds, loads its round schedule from a resource sized by the
 * group count, and saves itself as JSON plus a separate progress value under keys built from Id.
 * Init needs Groups already set, because it sizes the schedule from Groups and marks the player's
 * group before the player's team, which the team lookups depend on. Save, Load, HasSavedData and
 * DeleteSaveData share the same two keys, and HasSavedData also fills Progress, which is not
 * serialised. Round lookups index Rounds by CurRoundId minus one, so round ids start at 1.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using ud = UnityEngine.Debug;
using Newtonsoft.Json;

namespace App {
	public class SGKLeague : ILeague {
		public string Id { get; set; }

		public string Name { get; set; }

		public int Price { get; set; }

		[JsonProperty(PropertyName = "RC")]
		public string RequiredCup { get; set; }

		public List<SGKManager.SGKGroup> Groups { get; set; }

		public int CurRoundId { get; set; }

		public List<SGKRound> Rounds { get; set; }

		[JsonProperty(PropertyName = "LS")]
		public SGKManager.Stage LastStage { get; set; }

		[JsonProperty(PropertyName = "IsP")]
		public bool IsPlayed { get; set; }

		[JsonIgnore]
		public bool IsAvailable { get; set; }

		[JsonIgnore]
		public bool IsUnlocked { get; set; }

		[JsonIgnore]
		public bool IsAchieved { get; set; }

		[JsonIgnore]
		public float Progress { get; set; }

		public void Init() {
			if (this.Rounds == null) {
				// The resource name ends in Groups.Count times four, so 8 groups load
				// "Data/sgk_rounds_32".
				var textAsset = Resources.Load<TextAsset>("Data/sgk_rounds_" + this.Groups.Count * 4);
				this.Rounds = JsonConvert.DeserializeObject<List<SGKRound>>(textAsset.text);
			}

			// The group must be flagged first, because SetMyTeam searches only the group marked
			// IsMine; First throws if no group has the stored name.
			this.SetMyGroup((string) Settings.Local.SGK.LastGroupId.Value);
			this.SetMyTeam((string) Settings.Local.SGK.LastTeamId.Value);
			this.MoveMyTeamToTop();
			this.CurRoundId = 1;
		}

		public float GetProgress() {
			var doneCount = (from x in this.Rounds
				where x.IsDone
				select x).Count();

			// The done fraction is rounded to two places, so 3 of 7 rounds done gives 0.4285… and
			// returns 0.43.
			var progress = (float) doneCount / this.Rounds.Count;

			return (float) Math.Round(progress, 2);
		}

		public void Save() {
			// The flag is set before serialising, so every saved copy stores IsPlayed as true.
			if (!this.IsPlayed) {
				this.IsPlayed = true;
			}

			var value = JsonConvert.SerializeObject(this);
			ExtendedPlayerPrefs.SetString("sgk_saved_data_" + this.Id, value);
			ExtendedPlayerPrefs.SetFloat("sgk_saved_progress_" + this.Id, this.GetProgress());

			ud.Log("[Save] IsPlayed=" + this.IsPlayed);
		}

		public void Load() {
			var json = ExtendedPlayerPrefs.GetString("sgk_saved_data_" + this.Id, string.Empty);
			// Each serialised property is copied back onto this instance, while the JsonIgnore
			// flags and Progress keep their current values.
			var saved = JsonConvert.DeserializeObject<SGKLeague>(json);
			this.Id = saved.Id;
			this.Name = saved.Name;
			this.Price = saved.Price;
			this.RequiredCup = saved.RequiredCup;
			this.Groups = saved.Groups;
			this.CurRoundId = saved.CurRoundId;
			this.LastStage = saved.LastStage;
			this.Rounds = saved.Rounds;
			this.IsPlayed = saved.IsPlayed;
		}

		public void DeleteSaveData() {
			// Clearing writes an empty string rather than removing the key, and HasSavedData
			// checks for exactly that empty value.
			ExtendedPlayerPrefs.SetString("sgk_saved_data_" + this.Id, string.Empty);
			ExtendedPlayerPrefs.SetFloat("sgk_saved_progress_" + this.Id, 0f);
			ud.Log("[DeleteSaveData]");
		}

		public bool HasSavedData() {
			var json = ExtendedPlayerPrefs.GetString("sgk_saved_data_" + this.Id, string.Empty);
			var result = false;
			if (json != string.Empty) {
				this.Progress = ExtendedPlayerPrefs.GetFloat("sgk_saved_progress_" + this.Id, 0f);
				result = true;
			}

			return result;
		}

		public SGKRound GetNextRound() {
			// This uses the same index as GetCurRound but has no empty-list check, so CurRoundId 1
			// maps to Rounds[0].
			return this.Rounds[this.CurRoundId - 1];
		}

		public SGKRound GetCurRound() {
			SGKRound result;

			if (this.Rounds.Count == 0) {
				result = null;
			}
			else {
				result = this.Rounds[this.CurRoundId - 1];
			}

			return result;
		}

		public SGKRound GetRoundById(int roundId) {
			SGKRound result;

			if (this.Rounds.Count == 0) {
				result = null;
			}
			else {
				// This returns null when no round has the requested id.
				result = (from x in this.Rounds
					where x.Id == roundId
					select x).FirstOrDefault();
			}

			return result;
		}

		public SGKManager.SGKGroup GetMyGroup() {
			return (from x in this.Groups
				where x.IsMine
				select x).First();
		}

		/// <summary>
		/// This only sets the flag on the matching group, and a flag already set on another group
		/// stays set.
		/// </summary>
		public void SetMyGroup(string name) {
			(from x in this.Groups
				where x.Name == name
				select x).First().IsMine = true;
		}

		public Team GetMyTeam() {
			return (from x in (from x in this.Groups
					where x.IsMine
					select x).First().Teams
				where x.IsMine
				select x).First();
		}

		public void SetMyTeam(string id) {
			(from y in (from x in this.Groups
					where x.IsMine
					select x).First().Teams
				where y.Id == id
				select y).First().IsMine = true;
		}

		public void MoveMyTeamToTop() {
			// Ordering by !IsMine puts false first, so the player's team leads, and the stable
			// OrderBy keeps the other teams in their previous order.
			this.GetMyGroup().Teams = (from x in this.GetMyGroup().Teams
				orderby !x.IsMine
				select x).ToList();
		}

		public bool IsGroupEnds() {
			var result = false;
			// The group stage counts as ended only when CurRoundId is exactly 3.
			if (this.CurRoundId == 3) {
				result = true;
			}

			return result;
		}

		public List<Team> GetAllTeams() {
			var list = new List<Team>();
			foreach (var group in this.Groups) {
				list.AddRange(group.Teams);
			}

			return list;
		}

		public List<Match> GetGroupMatches() {
			var list = new List<Match>();
			// This gathers the matches of rounds 1 through CurRoundId, so CurRoundId 2 returns the
			// round 1 and round 2 matches, and any value outside 1 to 3 yields an empty list.
			if (this.CurRoundId == 1) {
				list.AddRange(this.GetRoundById(1).Matches);
			}
			else if (this.CurRoundId == 2) {
				list.AddRange(this.GetRoundById(1).Matches);
				list.AddRange(this.GetRoundById(2).Matches);
			}
			else if (this.CurRoundId == 3) {
				list.AddRange(this.GetRoundById(1).Matches);
				list.AddRange(this.GetRoundById(2).Matches);
				list.AddRange(this.GetRoundById(3).Matches);
			}

			return list;
		}
	}
}
