/*
 * Helpers for a league game: team data is read from JSON text assets, matches get random scores
 * that the user's local settings may bend, and each scored match adds goals and win, draw or loss
 * counts to both teams. SimulateSRRLeague drives this round by round, calling SimulateMatch for
 * every match, then SortSRRLeague to reorder teams and update positions, then GetTeamsSnapshot to
 * store the table in the round. Nested static classes keep lists of custom league ids as JSON
 * strings in local settings, and ChangeIntegerEffect animates a number shown in a UI Text.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace App
{
    // AppUtils: contain codes related to application
    public class AppUtils
    {
        #region [BINDING METHODS]
        /// <summary>
        /// Loads a TextAsset from a Resources path and deserializes its whole text as a JSON array
        /// of Team objects, so each call builds new Team objects.
        /// </summary>
        public static List<Team> GetAllTeamsFromData(string path)
        {
            var textAsset = Resources.Load<TextAsset>(path);
            return JsonConvert.DeserializeObject<List<Team>>(textAsset.text);
        }

        public static List<Team> SortByPoint(List<Team> teams)
        {
            // Ranks by PointCount, then GDCount, then F, all descending. LINQ's OrderBy is stable,
            // so teams equal on all three keep their input order. A new list is returned and the
            // argument is not reordered.
            return teams.OrderByDescending(a => a.PointCount)
                .ThenByDescending(b => b.GDCount)
                .ThenByDescending(c => c.F).ToList();
        }

        public static void IncreaseTeamStats(Match match)
        {
            // Scores are added crosswise: in a 3-1 result, TeamA.F and TeamB.A each gain 3, and
            // TeamA.A and TeamB.F each gain 1.
            match.TeamA.F += match.GoalA;
            match.TeamA.A += match.GoalB;
            match.TeamB.F += match.GoalB;
            match.TeamB.A += match.GoalA;
            
            var win = match.GetWinner();
            if (win == null)
            {
                match.TeamA.DrawCount++;
                match.TeamB.DrawCount++;
            }
            else if (win == match.TeamA)
            {
                match.TeamA.WinCount++;
                match.TeamB.LoseCount++;
            }
            else if (win == match.TeamB)
            {
                match.TeamA.LoseCount++;
                match.TeamB.WinCount++;
            }

            match.IsFinished = true;
        }

        /// <summary>
        /// Returns {goalA, goalB}, with levels first clamped to 1..5. A roll of 1..20 out of 1..100
        /// draws both scores uniformly from 0..5. Otherwise each score comes from level-5 up to
        /// level+2, because Random.Range's int maximum is exclusive, and is clamped to 0..5. A
        /// level-1 team therefore draws from -4..3 and scores only on 1..3, while a level-5 team
        /// draws from 0..7 and gets 5 on three of its eight values.
        /// </summary>
        private static int[] SimulateGoal(Match match)
        {
            var levelTeamA = match.TeamA.Level;
            var levelTeamB = match.TeamB.Level;
            levelTeamA = levelTeamA > 5 ? 5 : (levelTeamA < 1 ? 1 : levelTeamA);
            levelTeamB = levelTeamB > 5 ? 5 : (levelTeamB < 1 ? 1 : levelTeamB);

            var goalA = 0;
            var goalB = 0;

            var roll = Random.Range(1, 101);
            if (roll <= 20)
            {
                goalA = Random.Range(0, 6);
                goalB = Random.Range(0, 6);
            }
            else
            {
                goalA = Random.Range(levelTeamA - 5, levelTeamA + 3);
                goalB = Random.Range(levelTeamB - 5, levelTeamB + 3);
                goalA = goalA > 5 ? 5 : (goalA < 0 ? 0 : goalA);
                goalB = goalB > 5 ? 5 : (goalB < 0 ? 0 : goalB);
            }

            // A margin above three is cut to three by lowering the higher score, so 5-0 becomes
            // 3-0.
            if (goalA - goalB > 3)
                goalA = goalB + 3;
            else if (goalB - goalA > 3)
                goalB = goalA + 3;
            else if (goalA == goalB && !match.CanDraw)
            {
                // A draw in a match that cannot be drawn is replaced: goalA is picked from 5..14
                // with weights that sum to 216, and goalB ends one goal either side.
                var arrGoal = new[] {5, 6, 7, 8, 9, 10, 11, 12, 13, 14};
                int[] wPercent =
                {
                    80,
                    46,
                    29,
                    19,
                    13,
                    10,
                    7,
                    5,
                    4,
                    3
                };
                // p runs 1..216 and is checked against the running weight sums 80, 126, 155 and so
                // on. p=50 gives 5, and p=100 falls in 81..126 and gives 6. The sums end at
                // exactly 216, so every p finds a bucket and the loop breaks.
                var p = Random.Range(1, 217);
                var pp = 0;
                for (var i = 0; i < wPercent.Length; i++)
                {
                    pp += wPercent[i];
                    if (p <= pp)
                    {
                        goalA = arrGoal[i];
                        break;
                    }
                }
                goalB = Random.Range(0, 2) == 0 ? goalA - 1 : goalA + 1;
            }

            return new[] {goalA, goalB};
        }

        /// <summary>
        /// If user in this match
        /// </summary>
        /// <param name="match"></param>
        public static void SimulateMatch(Match match)
        {
            // Null matches are ignored. For a match with the user, the first sim setting that is
            // true, checked in the order win, draw, lose, custom result, rewrites the simulated
            // score, and the later settings are skipped.
            if (match == null)
                return;

            var goal = SimulateGoal(match);
            
            if (match.HasUser)
            {
                // User always win
                if ((bool) Settings.Local.Sim.IsUserAlwaysWin.Value)
                {
                    // Team A
                    if (match.TeamA.IsMine)
                    {
                        // Lose
                        if (goal[0] < goal[1])
                        {
                            // Reversing swaps the two scores, so the user's loss becomes a win by
                            // the same margin: 1-3 becomes 3-1.
                            goal = goal.Reverse().ToArray();
                        }
                        // Draw
                        else if (goal[0] == goal[1])
                        {
                            goal[0] += 1;
                        }
                    }
                    else // Team B
                    {
                        // Lose
                        if (goal[1] < goal[0])
                        {
                            goal = goal.Reverse().ToArray();
                        }
                        // Draw
                        else if (goal[1] == goal[0])
                        {
                            goal[1] += 1;
                        }
                    }
                }
                else if ((bool) Settings.Local.Sim.IsUserAlwaysDraw.Value)
                {
                    goal[1] = goal[0];
                }
                else if ((bool) Settings.Local.Sim.IsUserAlwaysLose.Value)
                {
                    // Team A
                    if (match.TeamA.IsMine)
                    {
                        // Win
                        if (goal[0] > goal[1])
                        {
                            // This mirrors the win branch: the user's win is flipped, and a draw
                            // is tipped one goal to the opponent.
                            goal = goal.Reverse().ToArray();
                        }
                        // Draw
                        else if (goal[0] == goal[1])
                        {
                            goal[1] += 1;
                        }
                    }
                    else // Team B
                    {
                        // Win
                        if (goal[0] < goal[1])
                        {
                            goal = goal.Reverse().ToArray();
                        }
                        // Draw
                        else if (goal[0] == goal[1])
                        {
                            goal[0] += 1;
                        }
                    }
                }
                else if ((bool) Settings.Local.Sim.IsUsingOtherResult.Value)
                {
                    // The setting is read as user goals, then opponent goals, such as "2,1".
                    // int.Parse throws on a non-number, and a string without a comma has no second
                    // element.
                    var detail = (string) Settings.Local.Sim.IsUsingOtherResultDetail.Value;
                    var splitStr = detail.Split(',');
                    goal[0] = int.Parse(splitStr[0]);
                    goal[1] = int.Parse(splitStr[1]);
                    
                    // The first number goes to the user's side, so "2,1" is a user win whether the
                    // user is team A or team B.
                    if (match.TeamA.IsMine)
                    {
                        match.GoalA = goal[0];
                        match.GoalB = goal[1];
                    }
                    else
                    {
                        match.GoalB = goal[0];
                        match.GoalA = goal[1];
                    }
                    
                    // This branch records the result itself and returns, skipping the shared
                    // assignment below.
                    IncreaseTeamStats(match);
                    
                    return;
                }
            }
            
            // Non-user matches and the win, draw and lose rewrites reach this point, because those
            // rewrites only change the local array.
            match.GoalA = goal[0];
            match.GoalB = goal[1];
            IncreaseTeamStats(match);
        }

        public static void SimulateSRRLeague(SRRLeague league)
        {
            // Rounds already marked IsDone are skipped, so a second call only simulates rounds
            // that are still open. count is 1-based, and the loop breaks when count reaches
            // Rounds.Count, before that round's IsDone check, so the last round in the list is not
            // simulated by this method.
            int count = 0;
            
            // Loop all unknown rounds
            foreach(var round in league.Rounds)
            {
                count++;
                
                if (count == league.Rounds.Count)
                break;
                
                if (round.IsDone)
                    continue;
                
                // Simulate all matches within current round
                foreach (var match in round.Matches)
                    SimulateMatch(match);

                // Sort teams
                SortSRRLeague(league);
                
                // Set Round IsDone
                round.IsDone = true;
                
                // Save team snapshot after simulation round
                round.SnapshotTeams = GetTeamsSnapshot(league.Teams);
            }
        }

        /// <summary>
        /// Uses the same keys as SortByPoint, then numbers the new order from 1. Each team's PrePos
        /// takes its CurPos from before the sort, so two calls in a row leave PrePos equal to
        /// CurPos.
        /// </summary>
        public static void SortSRRLeague(SRRLeague league)
        {
            // Sort teams
            league.Teams = league.Teams.OrderByDescending(a => a.PointCount)
                .ThenByDescending(b => b.GDCount)
                .ThenByDescending(c => c.F).ToList();
            // Update teams position
            var pos = 0;
            foreach (var team in league.Teams)
            {
                pos += 1;
                team.PrePos = team.CurPos;
                team.CurPos = pos;
            }
        }

        /// <summary>
        /// Puts "/" between the teams' Copy() results and none after the last: three teams give
        /// "a/b/c", one team gives "a", and an empty list gives an empty string.
        /// </summary>
        public static string GetTeamsSnapshot(List<Team> teams)
        {
            var count = 1;
            var result = string.Empty;
            foreach(var team in teams)
            {
                if (count != teams.Count)
                    result += team.Copy() + "/";
                else
                    result += team.Copy();
                count++;
            }
            return result;
        }
        
        /// <summary>
        /// The Text must already hold an integer, because int.Parse throws otherwise. With text
        /// "100" and an amount of 20, the value tweens to 120 when isIncreased is true and to 80
        /// when it is false. iTween moves linearly over time seconds, and each update writes the
        /// rounded value back to the Text.
        /// </summary>
        public static void ChangeIntegerEffect(Text textComp, int increaseAmount, float time, bool isIncreased)
        {
            var currentAmount = int.Parse(textComp.text);
            int newAmount = 0;
            if (isIncreased)
                newAmount = currentAmount + increaseAmount;
            else
                newAmount = currentAmount - increaseAmount;
            
            iTween.ValueTo(textComp.gameObject, iTween.Hash(
                "from", currentAmount,
                "to", newAmount,
                "time", time,
                "onupdate", (System.Action<object>) ((object x) =>
                {
                    textComp.text = Mathf.RoundToInt((float) x) + string.Empty;
                }),
                "easetype", iTween.EaseType.linear
            ));
        }
        
        // Util method: get user team
        public static Team GetUserTeam(string teamIdParam = null)
        {
            // With no argument, the id comes from the user's stored country mapped through the
            // Data/country_code asset, and a missing or empty asset returns null. A given id is
            // used as it is.
            var teamId = string.Empty; // Team ID
            if (teamIdParam == null)
            {
                Debug.Log("[GetUserTeam] Country=" + (string) UserData.Country.Value);
                var countryCodeData = Resources.Load<TextAsset>("Data/country_code");
                if (countryCodeData == null || countryCodeData.text == string.Empty)
                {
                    return null;
                }

                teamId = CountryCodeUtils.GetFIFACode(countryCodeData.text, (string) UserData.Country.Value);
            }
            else
            {
                teamId = teamIdParam;
            }

            // Teams are reloaded from Data/teams on every call. The first team whose Id equals
            // teamId is returned, and no match gives null.
            var teams = GetAllTeamsFromData("Data/teams");
            if (teams == null)
            {
                return null;
            }
            
            var team = teams.FirstOrDefault(x => x.Id == teamId);
            if (team != null)
            {
                Debug.Log("[IEAddUserTeam] Country team is available team=" + team.Name);
                return team;
            }
            else
            {
                Debug.Log("[IEAddUserTeam] Country team is not available");
                return null;
            }
        }
        #endregion

        #region [SGK CUSTOM LEAGUE]

        /// <summary>
        /// Single Group League Custom League
        /// </summary>
        public static class SGKCustomLeague
        {
            /// <summary>
            /// An empty setting logs an error and returns null, so callers must check for null
            /// rather than for an empty list.
            /// </summary>
            public static List<string> GetIds()
            {
                var rawIds = (string) Settings.Local.SGK.CustomLeagueIds.Value;
                if (rawIds != string.Empty)
                    return JsonConvert.DeserializeObject<List<string>>(rawIds);
                else
                    Debug.LogError("[SGKCustomLeague] [GetIds] custom leagues ids is null");
                return null;
            }
            
            public static int GetRequiredCoinToCreateNewCustomLeague()
            {
                return 500;
            }
        }
        
        #endregion
        
        #region [SRR CUSTOM LEAGUE]

        public static class SRRCustomLeague // (Simple Round Robin)
        {
            /// <summary>
            /// Reads the stored JSON list, appends the id and writes the list back, starting a new
            /// list when the setting is empty. There is no duplicate check, so adding an id twice
            /// stores it twice.
            /// </summary>
            public static void AddId(string id)
            {
                var rawIds = (string) Settings.Local.SRR.CustomLeagueIds.Value;
                var ids = new List<string>();
                if (rawIds != string.Empty)
                    ids = JsonConvert.DeserializeObject<List<string>>(rawIds);
                ids.Add(id);
                Settings.Local.SRR.CustomLeagueIds.Value = JsonConvert.SerializeObject(ids);
            }

            /// <summary>
            /// List.Remove drops only the first copy of the id. If the setting is empty or lacks
            /// the id, an error is logged and the setting is left unchanged.
            /// </summary>
            public static void RemoveId(string id)
            {
                var rawIds = (string) Settings.Local.SRR.CustomLeagueIds.Value;
                var ids = new List<string>();
                if (rawIds != string.Empty)
                {
                    ids = JsonConvert.DeserializeObject<List<string>>(rawIds);
                    if (ids.Contains(id))
                        ids.Remove(id);
                    else
                    {
                        Debug.LogError("[RemoveCustomLeagueId] custom leagues ids does not contain id=" + id);
                        return;
                    }
                }
                else
                {
                    Debug.LogError("[RemoveCustomLeagueId] custom leagues ids is null");
                    return;
                }
                Settings.Local.SRR.CustomLeagueIds.Value = JsonConvert.SerializeObject(ids);
            }
            
            /// <summary>
            /// Reads the same list that AddId and RemoveId write, and returns null with an error
            /// when it is empty.
            /// </summary>
            public static List<string> GetIds()
            {
                var rawIds = (string) Settings.Local.SRR.CustomLeagueIds.Value;
                if (rawIds != string.Empty)
                    return JsonConvert.DeserializeObject<List<string>>(rawIds);
                else
                    Debug.LogError("[GetCustomLeagueIds] custom leagues ids is null");
                return null;
            }

            public static int GetRequiredCoinToCreateNewCustomLeague()
            {
                return 500;
            }

            public static string GetUniqueId()
            {
                return "custom_league_" + LegacyUtils.GetUUID().Substring(0, 8);
            }
        }
        
        #endregion
    }
}
