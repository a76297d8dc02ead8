/*
 * Runs a football cup mode: it loads the cups and teams, builds each round's fixtures on demand,
 * and moves the user's cup from groups through knockout ties to the end. Init or
 * IEInitLeagueBySavedData sets up CurLeague. After that, each IEUpdate call finishes a round: it
 * simulates the matches the user did not play, then either builds the next round or calls
 * IEQualify. IEQualify raises the events that a caller answers with AdvanceNextStage. The stage,
 * the round id, and the qualified and playoff team lists are shared state that these steps read
 * and change in turn. The league's team count picks the bracket shape.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace App
{
    public class SGKManager : MonoBehaviour
    {
	    /// <summary>
	    /// Order matters: AdvanceNextStage steps an int index and casts it back, so stages must
	    /// stay in play order with End last.
	    /// </summary>
	    public enum Stage
	    {
		    Group,
		    RoundOf16,
		    QuarterFinals,
		    SemiFinals,
		    Final,
		    End
	    }
		private List<Team> _allTeams;
		/// <summary>
		/// Winners of the last knockout round, in match order; GetKnockoutMatches pairs neighbours
		/// from this list to build the next round.
		/// </summary>
		private List<Team> _qualifiedTeams;
		/// <summary>
		/// Third-placed teams chosen for extra knockout ties; when the user's team is among them it
		/// is placed first.
		/// </summary>
		private List<Team> _playoffTeams;

		private List<SGKLeague> _leagues;

		public List<SGKChapter> Chapters { get; private set; }

		public bool IsTeamPicked { get; private set; }
		private bool _isRO16Available;
		/// <summary>
		/// Only the 8-team setup turns this off; the other setups turn it back on.
		/// </summary>
		private bool _isQuarterFinalsAvailable = true;

        public SGKLeague CurLeague
        {
            get;
            set;
        }

        public List<SGKLeague> Leagues
		{
			get{ return _leagues; }
		}

		public bool IsLeagueCompleted { get; private set; }

		/// <summary>
		/// Set true by IEQualify when the user's team goes through; nothing in this class clears
		/// it.
		/// </summary>
		public bool FlagAdvanceToNextStage { get; set; }

		public bool CanPlayOffs { get; private set; }

		public int PlayoffTeamCount => _playoffTeams.Count;

		public List<Match> CurMatches { get; private set; }

		private void OnEnable()
		{
			EventManager.BackToHome += OnBackToHome;
			EventManager.SaveGame += OnSaveGame;
			EventManager.DeleteSaveGame += OnDeleteSaveGame;
		}

		private void OnDisable()
		{
			EventManager.BackToHome -= OnBackToHome;
			EventManager.SaveGame -= OnSaveGame;
			EventManager.DeleteSaveGame -= OnDeleteSaveGame;
		}

		private void OnBackToHome()
		{
			CurLeague = null;
		}

		private void OnSaveGame()
		{
			if (CurLeague == null) return;
            Debug.Log("[OnSaveGame]", this);
			CurLeague.Save();
		}

		private void OnDeleteSaveGame()
		{
			if (CurLeague == null) return;
            Debug.Log("[OnDeleteSaveGame]", this);
            CurLeague.DeleteSaveData();
		}

		void Awake()
		{
			CurMatches = new List<Match>();
			_playoffTeams = new List<Team>();
			_qualifiedTeams = new List<Team>();
		}

		/// <summary>
		/// Loads the cup list from JSON and the team pool, then builds the fixed chapter list.
		/// </summary>
		public IEnumerator IEInitData()
		{
			TextAsset leagueData = Resources.Load<TextAsset>("Data/sgk_leagues");
			_leagues = JsonConvert.DeserializeObject<List<SGKLeague>>(leagueData.text);

			_allTeams = AppUtils.GetAllTeamsFromData("Data/teams");

			InitChapter();

			while (LegacyUtils.IsListNullOrEmpty(_leagues) &&
				LegacyUtils.IsListNullOrEmpty(_allTeams))
			{
				yield return null;
			}
        }

        /// <summary>
        /// Needs CurLeague set. It resets the stage and both team lists, reuses or builds the
        /// current round's matches, and takes the bracket flags from the league's team count.
        /// </summary>
        public void Init()
        {
			CurLeague.Init();
			// A new league starts in its groups, with nobody through from a league played before.
			_curStage = Stage.Group;
			_curStageIndex = 0;
			_qualifiedTeams.Clear();
			_playoffTeams.Clear();

			CurMatches = GetMatchesByRound();
			// Stays null when no finished match involves the user; IEUpdate then picks the user's
			// first match.
			_curMatch = CurMatches.FirstOrDefault(x => x.IsFinished && (x.TeamA.IsMine || x.TeamB.IsMine));

			SetSomeLeagueValues(CurLeague.GetAllTeams().Count);

            CurLeague.LastStage = _curStage;
		}

		private bool _flagInitLeagueBySavedData = false;

		/// <summary>
		/// Restores a saved cup. The short wait lets Load settle before the loaded rounds are used.
		/// The flag set at the end makes the next knockout IEUpdate simulate and qualify even when
		/// every match is already finished.
		/// </summary>
		public IEnumerator IEInitLeagueBySavedData()
		{
            Debug.Log("[IEInitLeagueBySavedData]", this);
            
            CurLeague.Load();

			yield return new WaitForSeconds(0.1f);

			//Bug fix for "Match"
			for (int a = 0; a < CurLeague.Rounds.Count; a++)
			{
				if (CurLeague.Rounds[a].Matches == null) continue;

				for (int b = 0; b < CurLeague.Rounds[a].Matches.Count; b++)
				{
					string teamA_Id = CurLeague.Rounds[a].Matches[b].TeamA.Id;
					string teamB_Id = CurLeague.Rounds[a].Matches[b].TeamB.Id;

					CurLeague.Rounds[a].Matches[b].TeamA = CurLeague.GetAllTeams().First(x => x.Id == teamA_Id);
					CurLeague.Rounds[a].Matches[b].TeamB = CurLeague.GetAllTeams().First(x => x.Id == teamB_Id);
				}
			}

			SetSomeLeagueValues(CurLeague.GetAllTeams().Count);

			CurMatches = GetMatchesByRound();

			_curStage = CurLeague.LastStage;
			// Keeps the index in step with the restored stage, so AdvanceNextStage carries on from
			// it.
			_curStageIndex = (int)_curStage;

			_flagInitLeagueBySavedData = true;
		}
		
		/// <summary>
		/// Returns the current round's stored matches when present. Otherwise it builds them once
		/// and stores them on the round, so later calls and saves see the same list.
		/// </summary>
		private List<Match> GetMatchesByRound()
		{
            Debug.Log("[GetMatchesByRound] " + CurLeague.CurRoundId);

			if (CurLeague.GetCurRound().Matches != null)
			{
				return CurLeague.GetCurRound().Matches;
			}

            // Round ids up to 3 are built as group rounds and higher ids as knockout rounds.
            if (CurLeague.CurRoundId <= 3)
			{
				CurLeague.GetCurRound().Matches = GetGroupMatches(CurLeague.CurRoundId);
			}
			else
			{
				CurLeague.GetCurRound().Matches = GetKnockoutMatches(CurLeague.CurRoundId);
			}

			return CurLeague.GetCurRound().Matches;
		}

		/// <summary>
		/// Pairs the user with teams[roundId] of their group and the other two teams with each
		/// other. Example: group [A(mine), B, C, D] with roundId 2 gives A–C and B–D. The group
		/// needs at least four teams.
		/// </summary>
		private List<Match> GetGroupMatches(int roundId)
		{
			List<Team> teams = CurLeague.GetMyGroup().Teams.ToList();

			Team selectedTeam = teams[roundId];

			Match firstMatch = new Match(_matchId++, CurLeague.GetMyTeam(), selectedTeam, true);

			teams.Remove(CurLeague.GetMyTeam());
			teams.Remove(selectedTeam);

			Match secondMatch = new Match(_matchId++, teams[0], teams[1], true);

			return new List<Match>()
			{
				firstMatch, secondMatch
			};
		}

		/// <summary>
		/// Builds one knockout round. On the first one, when no winners are stored yet, it crosses
		/// the groups and adds playoff ties; after that, it pairs the stored winners in order.
		/// </summary>
		private List<Match> GetKnockoutMatches(int roundId)
		{
			List<Match> knockoutMatches = new List<Match>();

			Debug.Log("[GetGroupMatches] _qualifiedTeams.Count=" + _qualifiedTeams.Count, this);
			Debug.Log("[GetGroupMatches] _playoffTeams.Count=" + _playoffTeams.Count, this);

			Debug.Log("[GetGroupMatches] CanPlayOffs=" + CanPlayOffs, this);

			// Group i's winner meets the runner-up of group i+1, and the last group wraps to group
			// 0. With groups A–D: A1–B2, B1–C2, C1–D2, D1–A2. This relies on Qualify having put
			// the two qualifiers at indices 0 and 1.
			if (_qualifiedTeams.Count == 0)
			{
				for (int i = 0; i < CurLeague.Groups.Count; i++)
				{
					Team firstTeam;
					Team secondTeam;

					if (i < CurLeague.Groups.Count - 1)
					{
						firstTeam = CurLeague.Groups[i].Teams[0];
						secondTeam = CurLeague.Groups[i + 1].Teams[1];
					}
					else
					{
						firstTeam = CurLeague.Groups[i].Teams[0];
						secondTeam = CurLeague.Groups[0].Teams[1];
					}

					Match match = new Match(_matchId++, firstTeam, secondTeam, false);

					knockoutMatches.Add(match);
				}

				// Playoff teams are paired (0,1), (2,3) and so on; an odd last team gets no match.
				if (CanPlayOffs)
				{
					int counter = 0;

					for (int i = 0; i < _playoffTeams.Count; i++)
					{
						if (counter == 0)
						{
							counter++;
						}
						else if (counter == 1)
						{
							counter = 0;

							Match match = new Match(_matchId++, _playoffTeams[i - 1], _playoffTeams[i], false);

							knockoutMatches.Add(match);
						}
					}
				}
			}
			else
			{
				// Winners are paired in the order of the previous round's matches, so winners of
				// matches 1 and 2 meet, and so on.
				int counter = 0;

				for (int i = 0; i < _qualifiedTeams.Count; i++)
				{
					if (counter == 0)
					{
						counter++;
					}
					else if (counter == 1)
					{
						counter = 0;
						Match match = new Match(_matchId++, _qualifiedTeams[i - 1], _qualifiedTeams[i], false);

						knockoutMatches.Add(match);
					}
				}
			}

			return knockoutMatches;
		}

		private Match _curMatch;
		private Stage _curStage;
		private int _curStageIndex;

		public Match CurMatch
		{
			get { return _curMatch; }
		}

		public Stage CurStage
		{
			get { return _curStage; }
		}

		/// <summary>
		/// From Group, one step normally leads to RoundOf16. Without a round of 16 it jumps to
		/// QuarterFinals, and with eight teams on to SemiFinals (0→1→2→3). Every other stage steps
		/// by one, so Final leads to End. The new stage is also stored on the league for saving.
		/// </summary>
		public void AdvanceNextStage()
		{
			_curStageIndex++;

			if (_curStage == Stage.Group &&
			    !_isRO16Available)
			{
				_curStageIndex++;

				if (!_isQuarterFinalsAvailable)
				    _curStageIndex++;
			}

			_curStage = (Stage)_curStageIndex;

            CurLeague.LastStage = _curStage;

            Debug.Log("[AdvanceNextStage] _curStageIndex=" + _curStageIndex +  " _curStage " + _curStage);
		}

		/// <summary>
		/// Call after the user's match. It closes the round, simulates the rest, then qualifies or
		/// builds the next round, and finally raises SaveGame in every case.
		/// </summary>
		public IEnumerator IEUpdate()
		{
			if (_curMatch == null)
			{
				_curMatch = CurMatches.First(x => x.TeamA.IsMine || x.TeamB.IsMine);
			}

			Debug.Log("[IEUpdate] _curStage=" + _curStage);
			Debug.Log("[IEUpdate] _curMatch.IsFinished=" + _curMatch.IsFinished);

			if (_curStage == Stage.Group)
			{
				if (_curMatch.IsFinished)
				{
					_curMatch.IsTracking = false;
                    CurLeague.GetCurRound().IsDone = true;

					// A group round has two matches, so this simulates the one the user did not
					// play.
					AppUtils.SimulateMatch(CurMatches.FirstOrDefault(x => !x.IsFinished));

					if (CurLeague.IsGroupEnds())
					{
						Debug.Log("[IEUpdate] End Group stage");
						yield return StartCoroutine(IEQualify());
					}
					else
					{
                        CurLeague.CurRoundId++;

						CurMatches = GetMatchesByRound();

						_curMatch = CurMatches.First(x => !x.IsFinished && (x.TeamA.IsMine || x.TeamB.IsMine));
						_curMatch.IsTracking = true;
					}
				}
				else
				{
					_curMatch.IsTracking = true;
				}

			}
			else
			{
				if (_curMatch.IsFinished)
				{
					_curMatch.IsTracking = false;
                    CurLeague.GetCurRound().IsDone = true;

					// Round id 3 here means the group stage has ended and the stage has advanced,
					// so the first knockout round (id 4) is built from group positions.
					if (CurLeague.CurRoundId == 3)
					{
                        CurLeague.CurRoundId++;

						CurMatches = GetMatchesByRound();

						_curMatch = CurMatches.First(x => x.HasUser);
						_curMatch.IsTracking = false;

						if (_qualifiedTeams.Count > 0)
						{
							foreach(Team team in _qualifiedTeams)
							{
								// Clears each winner's figures before the new tie.
								team.Reset();
							}
						}

					}
					else if (CurMatches.Where(x => !x.IsFinished).ToList().Count > 0 || _flagInitLeagueBySavedData)
					{
						// Simulates the remaining matches one per frame, then works out who goes
						// through.
						_flagInitLeagueBySavedData = false;

						foreach (Match match in CurMatches.Where(x => !x.IsFinished))
						{
							AppUtils.SimulateMatch(match);

							yield return null;
						}

						yield return StartCoroutine(IEQualify());
					}
					else if (CurLeague.CurRoundId == CurLeague.Rounds.Count)
					{
						yield return StartCoroutine(IEQualify());
					}
					else
					{
                        CurLeague.CurRoundId++;
						CurMatches = GetMatchesByRound();

						_curMatch = CurMatches.Where(x => x.HasUser).First();
						_curMatch.IsTracking = false;

						if (_qualifiedTeams.Count > 0)
						{
							foreach(Team team in _qualifiedTeams)
							{
								team.Reset();
							}
						}
					}
				}
			}

			EventManager.SaveGame();
		}

		/// <summary>
		/// After the group stage, it marks qualifiers per group and fills the playoff list. After a
		/// knockout round, it keeps the winners. Either way it raises a success, failure or
		/// champion event for the user's team.
		/// </summary>
		private IEnumerator IEQualify()
		{
			if (_curStage == Stage.Group)
			{
				List<Team> playoffCandidates = new List<Team>();

				foreach (SGKGroup group in CurLeague.Groups)
				{
					group.Qualify(CanPlayOffs);

					if (CanPlayOffs)
					{
						Team playoff = group.Teams.Where(x => x.IsQualified && x.IsPlayoff).FirstOrDefault();

						if (playoff != null)
						{
							playoffCandidates.Add(playoff);
						}
					}

					yield return null;
				}

				Debug.Log("[IEQualify] MyTeam.IsQualified=" + CurLeague.GetMyTeam().IsQualified, this);
				Debug.Log("[IEQualify] MyTeam.IsPlayoff=" + CurLeague.GetMyTeam().IsPlayoff, this);

				if (CanPlayOffs)
				{
					Team playoffUser = playoffCandidates.FirstOrDefault(x => x.IsMine);

					if (playoffUser != null)
					{
						_playoffTeams.Add(playoffUser);
						playoffCandidates.Remove(playoffUser);
					}

					LegacyUtils.Shuffle(playoffCandidates);

					// Playoff team count: four in a round-of-16 bracket (two extra ties),
					// otherwise two (one tie). Example with 24 teams: 6 group ties plus 2 playoff
					// ties give 16 teams.
					int takenTeamCount = 4;

					if (!_isRO16Available)
					{
						takenTeamCount = 2;
					}

					// With the user already first, only the remaining places are taken from the
					// shuffled candidates.
					if (_playoffTeams.Count == 1)
					{
						_playoffTeams.AddRange(playoffCandidates.Take(takenTeamCount - 1).ToList());
					}
					else if (_playoffTeams.Count == 0)
					{
						_playoffTeams.AddRange(playoffCandidates.Take(takenTeamCount).ToList());
					}

					playoffCandidates = null;
				}

				if (!CurLeague.GetMyTeam().IsQualified)
				{
					EventManager.SGK.FailedToAdvanceStage();
				}
				else
				{
					FlagAdvanceToNextStage = true;
					EventManager.SGK.QualifiedToAdvanceStage();
				}
			}
			else
			{
				if (CanPlayOffs &&
						_playoffTeams.Count > 0)
				{
					_playoffTeams.Clear();
				}

				_qualifiedTeams.Clear();

				// The winner of each match in the round, kept in match order.
				foreach(Match match in CurMatches)
				{
					_qualifiedTeams.Add(match.GetWinner());
				}

				foreach(Team item in _qualifiedTeams)
				{
					Debug.Log("[IEQualify] Qualified teams item.Name=" + item.Name, this);
				}

				if (_qualifiedTeams.Contains(CurLeague.GetMyTeam()))
				{
					CurLeague.GetMyTeam().IsQualified = true;

					// One winner left means the final has just been played.
					if (_qualifiedTeams.Count == 1)
					{
						Debug.Log("[IEQualify] You are the champion");
						IsLeagueCompleted = true;

						EventManager.SGK.CompleteLeague();
					}
					else
					{
						FlagAdvanceToNextStage = true;
						EventManager.SGK.QualifiedToAdvanceStage();
					}
				}
				else
				{
					EventManager.SGK.FailedToAdvanceStage();
				}
			}

			Debug.Log("[IEQualify]  _qualifiedTeams.Count=" + _qualifiedTeams.Count, this);

			yield return null;
		}

		public bool IsRequiredCupAchieved(string requiredCup)
		{
			// An empty id means the cup has no prerequisite.
			if (requiredCup == string.Empty)
				return true;

			SGKLeague league = Leagues.FirstOrDefault(x => x.Id == requiredCup);
			return league.IsAchieved;
		}

		/// <summary>
		/// Static, so ids keep counting across cups and instances for the life of the process.
		/// </summary>
		private static int _matchId = 0;

		/// <summary>
		/// Replaces the current match with one against a made-up level-6 all-star side; the match
		/// is not added to CurMatches.
		/// </summary>
		public void SetupAllStarMatch()
		{
            Debug.Log("[SetupAllStarMatch]", this);

			Team guest = new Team();
			guest.Id = "super";
			guest.Name = "Super";
			guest.Level = 6;
			guest.IsAllStar = true;

            _curMatch = new Match(_matchId++, CurLeague.GetMyTeam(), guest, false);
		}

		public class SGKGroup
		{
            public SGKGroup()
            {
                Teams = new List<Team>();
            }

			public string Name
			{
				get; set;
			}
			public bool IsMine
			{
				get; set;
			}
			public List<string> TeamIds
			{
				get; set;
			}
			public List<Team> Teams
			{
				get; set;
			}
			/// <summary>
			/// Marks qualifiers and reorders Teams so they sit at indices 0 and 1. Only the user's
			/// group is ranked by points; other groups are shuffled, so their outcome is random.
			/// </summary>
			public void Qualify(bool isPlayoffAvailable)
			{
				if (IsMine)
				{
					Teams = AppUtils.SortByPoint(Teams);

					Team user = Teams.Where(x => x.IsMine).First();

					if (user != null)
					{
						if (user.Id != Teams[0].Id && user.Id != Teams[1].Id)
						{
							Debug.Log("[Qualify] User team is not in top two");

							if (isPlayoffAvailable)
							{
								if (user.Id == Teams[2].Id)
								{
									user.IsQualified = true;
									user.IsPlayoff = true;
								}
								else
								{
									Debug.Log("[Qualify] User team is not qualified");
								}
							}
							else
							{
								// Without playoffs, a third-placed user level with second on
								// points and goal difference swaps into second.
								if (user.Id == Teams[2].Id &&
								    user.PointCount == Teams[1].PointCount &&
								    user.GDCount == Teams[1].GDCount)
								{
									Teams[2] = Teams[1];
									Teams[1] = user;
								}
								else
								{
									Debug.Log("[Qualify] User team is not qualified");
								}
							}
						}

						Debug.Log("[Qualify] User team is in top two");
						// Runs whether or not the user made the top two; the two teams at the top
						// are always marked qualified.
						Teams[0].IsQualified = Teams[1].IsQualified = true;
					}
					else
					{
						Debug.LogError("Qualify: my team is null");
					}
				}
				else
				{
					LegacyUtils.Shuffle(Teams);
					Teams[0].IsQualified = Teams[1].IsQualified = true;

					if (isPlayoffAvailable)
					{
						Teams[2].IsQualified = true;
						Teams[2].IsPlayoff = true;
					}
				}
			}
		}

        public class SGKChapter
        {
            public SGKChapter(int id, string name, List<string> leagueIds)
            {
                Id = id;
                Name = name;
                LeagueIds = leagueIds;
            }

            public int Id
            {
                get;
                set;
            }

            public string Name
            {
                get;
                set;
            }

            public List<string> LeagueIds
            {
                get;
                set;
            }
        }

        private void InitChapter()
		{
            Chapters = new List<SGKChapter>();

            SGKChapter chapter1 = new SGKChapter(1, "Tiki Taka", new List<string>() { "best-world-2017", "euro-2016", "worldcup-2014", "euro-2012", "worldcup-2010" });
            Chapters.Add(chapter1);

            SGKChapter chapter2 = new SGKChapter(2, "Red Card", new List<string>() { "euro-2008", "worldcup-2006", "euro-2004", "worldcup-2002", "euro-2000" });
            Chapters.Add(chapter2);

            SGKChapter chapter3 = new SGKChapter(3, "Golden Goal", new List<string>() { "worldcup-1998", "euro-1996", "worldcup-1994", "euro-1992", "worldcup-1990" });
            Chapters.Add(chapter3);
		}

		/// <summary>
		/// Picks the bracket from the team count: 32 → round of 16; 24 → round of 16 with playoffs;
		/// 16 → quarter-finals; 12 → quarter-finals with one playoff tie; 8 → semi-finals. Any
		/// other count leaves the previous flags unchanged.
		/// </summary>
		private void SetSomeLeagueValues(int teamCount)
		{
			if (teamCount == 32)
			{
				CanPlayOffs = false;
				_isRO16Available = true;
				_isQuarterFinalsAvailable = true;
			}
			else if (teamCount == 24)
			{
				CanPlayOffs = true;
				_isRO16Available = true;
				_isQuarterFinalsAvailable = true;
			}
			else if (teamCount == 16)
			{
				CanPlayOffs = false;
				_isRO16Available = false;
				_isQuarterFinalsAvailable = true;
			}
			else if (teamCount == 12)
			{
				CanPlayOffs = true;
				_isRO16Available = false;
				_isQuarterFinalsAvailable = true;
			}
			else if (teamCount == 8)
			{
				CanPlayOffs = false;
				_isRO16Available = false;
				_isQuarterFinalsAvailable = false;
			}
		}

		/// <summary>
		/// Resolves each group's TeamIds to team objects from the full pool by appending them, so a
		/// second call adds the teams again. First throws on an unknown id.
		/// </summary>
		public void SetTeamToGroups()
		{
			foreach(SGKManager.SGKGroup group in CurLeague.Groups)
			{
				for (int i = 0; i < group.TeamIds.Count; i++)
				{
					Team team = _allTeams.First(x => x.Id == group.TeamIds[i]);
					group.Teams.Add(team);
				}
			}
		}

		/// <summary>
		/// Also stores the cup id in local settings; DeSelectLeague clears both.
		/// </summary>
		public void SelectLeague(SGKLeague league)
		{
			CurLeague = league;
			Settings.Local.LastLeagueId.Value = league.Id;
		}

		public void DeSelectLeague()
		{
			CurLeague = null;
			Settings.Local.LastLeagueId.Value = string.Empty;
		}

		/// <summary>
		/// Stores the group name and team id in local settings; it does not change CurLeague or any
		/// group.
		/// </summary>
		public void PickTeam(SGKManager.SGKGroup group, Team team)
		{
			Settings.Local.SGK.LastGroupId.Value = group.Name;
			Settings.Local.SGK.LastTeamId.Value = team.Id;

			IsTeamPicked = true;
		}

        public SGKLeague FindLeague(string id)
		{
			return _leagues.FirstOrDefault(x => x.Id == id);
		}
	}
}
