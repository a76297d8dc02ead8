/*
 * Runs a league season: it loads the league list, sets up the current league from defaults or from
 * a save, and plays it round by round. IEInitData fills Leagues, and SetLeague then picks the
 * current league. Next, either IEInitLeagueByDefaultTeam (shuffle, letters, fixtures, own team) or
 * IEInitLeagueBySavedData (load and relink teams) prepares it. IEUpdate either opens the next
 * round through SetRound or finishes the tracked round by simulating its remaining matches. It
 * then raises SaveGame, which reaches the league's Save through OnSaveGame. These methods share
 * _curLeague, _curRound, _curMatch and _curTeam, so SetLeague has to come before the init and
 * update calls.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace App
{
    public class SRRManager : MonoBehaviour
    {
        #region Member Variables
        private SRRLeague _curLeague;
        public SRRLeague CurLeague => _curLeague;

        private List<SRRLeague> _leagues;
        public List<SRRLeague> Leagues => _leagues;
        private SRRRound _curRound;
        public SRRRound CurRound => _curRound;

        private Team _curTeam;
        public Team CurTeam => _curTeam;

        private string _curTeamId;
        public string CurTeamId => _curTeamId;

        private Match _curMatch;
        public Match CurMatch => _curMatch;

        /// <summary>
        /// Makes IEUpdate resume from the last finished round only on its first call with
        /// simulation on.
        /// </summary>
        private bool _simFlag = true;
        #endregion

        #region Engine methods
        /// <summary>
        /// Handlers are attached only while the component is enabled, so a SaveGame raised while it
        /// is disabled does not reach OnSaveGame.
        /// </summary>
        void OnEnable()
        {
            EventManager.BackToHome += OnBackToHome;
            EventManager.SaveGame += OnSaveGame;
            EventManager.DeleteSaveGame += OnDeleteSaveGame;
        }

        void OnDisable()
        {
            EventManager.BackToHome -= OnBackToHome;
            EventManager.SaveGame -= OnSaveGame;
            EventManager.DeleteSaveGame -= OnDeleteSaveGame;
        }
        #endregion

        #region Event Handle methods
        void OnBackToHome()
        {
            // With no current league the save and delete handlers return early; LastLeagueId in
            // Settings is left as it was, unlike in ClearLeague.
            _curLeague = null;
        }

        void OnSaveGame()
        {
            if (_curLeague == null)
                return;

            Debug.Log("[OnSaveGame]", this);
            _curLeague.Save();
        }

        void OnDeleteSaveGame()
        {
            if (_curLeague == null)
                return;

            Debug.Log("[OnDeleteSaveGame]", this);
            _curLeague.DeleteSaveData();
        }
        #endregion

        #region Other methods
        public IEnumerator IEInitData()
        {
            TextAsset leagueData = Resources.Load<TextAsset>("Data/srr_leagues");
            List<SRRLeague> leagues = JsonConvert.DeserializeObject<List<SRRLeague>>(leagueData.text);

            yield return new WaitForSeconds(1f);

            TextAsset defaultTeamData = Resources.Load<TextAsset>("Data/team_default");

            // Get default team and its league
            if (string.IsNullOrEmpty(defaultTeamData.text))
            {
                Debug.Log("[IEInitData] No default team");
                _leagues = leagues;
            }
            else
            {
                // Trimmed, so a line break at the end of the asset still names the team.
                string id = defaultTeamData.text.Trim();
                Debug.Log("[IEInitData] Default team Id=" + id);
                // Keeps only leagues that have a team whose Id equals the default team id, and
                // remembers that id for IEInitLeagueByDefaultTeam; with no default team every
                // league is kept and CurTeamId stays null.
                _leagues = leagues.Where(x => x.Teams.Any(y => y.Id == id)).ToList();
                _curTeamId = id;
            }
        }

        public void InitLeagueByDefault()
        {
            Debug.Log("[InitLeagueByDefault]", this);
            TextAsset data = Resources.Load<TextAsset>("Data/srr_rounds");
            _curLeague.Rounds = JsonConvert.DeserializeObject<List<SRRRound>>(data.text);
            // Teams are shuffled before letters are handed out, so which team gets which letter
            // changes with each new league.
            LegacyUtils.Shuffle(_curLeague.Teams);

            // Init letter
            string s = _curLeague.Rounds[0].MatchesString;
            // The first round's pairing string, with its spaces removed, gives one character per
            // team index: "AB CD" becomes "ABCD", so Teams[0] gets A, Teams[1] gets B and so on.
            // The league needs at least as many teams as characters.
            s = s.Trim().Replace(" ", string.Empty);
            char[] chars = s.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                _curLeague.Teams[i].Letter = chars[i].ToString();
            }

            // add vice final two
            int count = _curLeague.Rounds.Count;
            // A list of 38 rounds is taken as already holding both halves of the season; any other
            // count gets a mirrored copy appended.
            if (count == 38) return;
            // ToList copies the list because rounds are added inside the loop, and enumerating the
            // list itself while adding would throw. Each copy swaps home and away in every pair:
            // with 19 rounds, "AB CD" in round 1 becomes "BA DC" as round 20, numbered on from the
            // original count.
            foreach (SRRRound r in _curLeague.Rounds.ToList())
            {
                string data2match = string.Empty;
                string s2 = r.MatchesString;
                // Split with no arguments splits on whitespace; every token must hold at least two
                // letters.
                string[] s2s = s2.Split();
                foreach (string b in s2s)
                {
                    char[] chars2 = b.ToCharArray();
                    char ch = chars2[0];
                    chars2[0] = chars2[1];
                    chars2[1] = ch;
                    data2match += chars2[0].ToString() + chars2[1].ToString() + " ";
                }
                data2match = data2match.Trim();
                count++;
                _curLeague.Rounds.Add(new SRRRound(count, data2match));
            }
        }

        public IEnumerator IEInitLeagueBySavedData()
        {
            Debug.Log("[IEInitLeagueBySavedData]", this);
            _curLeague.Load();
            yield return new WaitForSeconds(0.1f);
            // The saved MyTeamId finds the player's team, and the last finished round, if any,
            // becomes the current round.
            _curTeam = _curLeague.Teams.FirstOrDefault(x => x.Id == _curLeague.MyTeamId);
            if (_curLeague.Rounds.Any(x => x.IsDone))
            {
                _curRound = _curLeague.Rounds.Last(x => x.IsDone);
            }
            foreach (SRRRound r in _curLeague.Rounds)
            {
                // Deserialized matches hold their own Team copies, so each side is replaced by the
                // object in Teams with the same Id, and standings updates then reach the league
                // table. First throws if a match names a team missing from Teams.
                foreach (Match m in r.Matches)
                {
                    string teamIdA = m.TeamA.Id;
                    string teamIdB = m.TeamB.Id;
                    m.TeamA = _curLeague.Teams.First(x => x.Id == teamIdA);
                    m.TeamB = _curLeague.Teams.First(x => x.Id == teamIdB);
                }
            }
        }

        public IEnumerator IEInitLeagueByDefaultTeam()
        {
            Debug.Log("[IEInitLeagueByDefaultTeam]", this);
            InitLeagueByDefault();
            // Order matters: letters must exist before InitRounds maps them to teams, and PickTeam
            // must set _curTeam before SetMyTeam flags it.
            PickTeam(CurLeague.Teams.First(x => x.Id == CurTeamId));
            InitRounds();
            SetMyTeam();
            yield return new WaitForSeconds(0.5f);
        }

        public void InitRounds()
        {
            // The counter spans all rounds, so match ids run 0, 1, 2 and on through the whole
            // season rather than restarting in each round.
            int matchCount = 0;
            foreach (SRRRound r in _curLeague.Rounds)
            {
                string data = r.MatchesString;
                string[] ds = data.Split();
                for (int i = 0; i < ds.Length; i++)
                {
                    string s = ds[i];
                    char[] chars = s.ToCharArray();
                    // Each two-letter token is home then away; a letter with no matching team
                    // gives a null side.
                    Team teamA = _curLeague.Teams.FirstOrDefault(x => x.Letter == chars[0].ToString());
                    Team teamB = _curLeague.Teams.FirstOrDefault(x => x.Letter == chars[1].ToString());
                    r.Matches.Add(new Match(matchCount++, teamA, teamB, true));
                }
            }
            Debug.Log("[InitRounds matchCount=" + matchCount, this);
        }

        public IEnumerator IEUpdate()
        {
            Debug.LogTrace("[IEUpdate] Start", this);
            // Applied only once per manager: when simulation is on, the current round resumes at
            // the last finished round, or is set below when none has finished.
            if ((bool)Settings.Local.Sim.IsLeagueSimulated.Value && _simFlag)
            {
                _simFlag = false;
                _curRound = _curLeague.Rounds.Where(x => x.IsDone).LastOrDefault();
            }

            if (_curRound == null)
            {
                SetRound();
            }
            else
            {
                Debug.Log("[IEUpdate] _curRound.Id=" + _curRound.Id, this);
                // A tracked match means SetRound opened this round on an earlier call. The round
                // now closes: every unfinished match is simulated, the table is sorted, the round
                // is marked done and its snapshot is replaced with the standings after play.
                if (_curMatch != null && _curMatch.IsTracking)
                {
                    _curMatch.IsTracking = false;
                    foreach (Match m in _curRound.Matches)
                    {
                        if (!m.IsFinished)
                        {
                            _curMatch = m;
                            AppUtils.SimulateMatch(_curMatch);
                        }
                    }

                    AppUtils.SortSRRLeague(_curLeague);
                    _curRound.IsDone = true;
                    _curRound.SnapshotTeams = AppUtils.GetTeamsSnapshot(_curLeague.Teams);
                }
            }

            if (!_curLeague.IsCompleted)
            {
                Debug.Log("[IEUpdate] Current league is not completed", this);
                // True once no round is left undone; the completion event then gets the player's
                // final position, and IsCompleted keeps it from firing again.
                if (!_curLeague.Rounds.Any(x => !x.IsDone))
                {
                    _curLeague.IsCompleted = true;
                    Debug.Log("[IEUpdate] position of my team _myTeam.CurPos=" + _curTeam.CurPos, this);
                    EventManager.SRR.CompleteLeague(_curTeam.CurPos);
                }
            }
            else
            {
                Debug.Log("[IEUpdate] Current league is already completed", this);
            }

            // Saves after every update, whether or not anything changed.
            EventManager.SaveGame();
            Debug.LogTrace("[IEUpdate] End", this);
            yield return null;
        }

        public void SetRound()
        {
            if (!_curLeague.Rounds.Any(x => !x.IsDone))
            {
                Debug.Log("[SetRound] all rounds are completed", this);
                return;
            }
            _curRound = _curLeague.Rounds.First(x => !x.IsDone);
            // Standings are captured before the round is played, and IEUpdate replaces them after
            // the round.
            _curRound.SnapshotTeams = AppUtils.GetTeamsSnapshot(_curLeague.Teams);
            // The round's match that involves the player's team is the one tracked for the next
            // IEUpdate.
            _curMatch = _curRound.Matches.FirstOrDefault(x => x.TeamA.IsMine || x.TeamB.IsMine);
            _curMatch.IsTracking = true;
        }

        public bool IsRequiredCupEnough(string id)
        {
            // An empty id means the league has no cup requirement, and so does a league that is not
            // offered here (the default team's edition), as its cup cannot be won.
            if (id == string.Empty)
                return true;

            SRRLeague league = Leagues.FirstOrDefault(x => x.Id == id);
            return league == null || league.IsAchieved;
        }

        public SRRRound GetRoundById(int id)
        {
            // Id 0 returns null without searching, and an unknown id also gives null.
            if (id == 0)
                return null;

            return _curLeague.Rounds.FirstOrDefault(x => x.Id == id);
        }

        public void SetLeague(SRRLeague league)
        {
            _curLeague = league;
            // Stores the chosen league's Id in local settings; ClearLeague resets it to empty.
            Settings.Local.LastLeagueId.Value = league.Id;
        }

        public void ClearLeague()
        {
            _curLeague = null;
            Settings.Local.LastLeagueId.Value = string.Empty;
        }

        public void PickTeam(Team team)
        {
            _curTeam = team;
        }

        public void SetMyTeam()
        {
            // Requires PickTeam first; the recorded MyTeamId is what IEInitLeagueBySavedData uses
            // to find the team after loading.
            _curTeam.IsMine = true;
            _curLeague.MyTeamId = _curTeam.Id;
            Debug.Log("[SetMyTeam] _curLeague.MyTeamId=" + _curLeague.MyTeamId);
        }
        #endregion
    }
}
