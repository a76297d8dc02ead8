/*
 * Runs the season and cup managers through the same calls the game's control flow makes, inside a
 * Game that is built but not started, so each test reads and writes saves in a folder of its own.
 * NewSeason and NewCup build a manager and run its setup steps in order. UpdateSeason and
 * UpdateCup start the manager's update coroutine and then wait on the player's clock so the
 * coroutine gets to run. Tests seed UnityEngine.Random before building a manager so draws and
 * simulated scores repeat, and they set switches on Settings.Local.Sim to force wins, losses or
 * given scores. Handlers added to the static EventManager events are removed in finally blocks, so
 * later tests do not see them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;
using Stage = App.SGKManager.Stage;

/// <summary>The league rules of issue 9: SRR rounds and table, SGK stages, saving both kinds.</summary>
public class LeagueRuleTests
{
    /// <summary>A new season as ControlCenter.IEStartNewLeague starts one, with Arsenal as the user's team.</summary>
    private static SRRManager NewSeason(string leagueId = "premier-league")
    {
        var srr = new GameObject("srr").AddComponent<SRRManager>();
        var leagues = JsonConvert.DeserializeObject<List<SRRLeague>>(Resources.Load<TextAsset>("Data/srr_leagues").text);
        // First throws InvalidOperationException when no loaded league has the given id.
        srr.SetLeague(leagues.First(x => x.Id == leagueId));
        srr.PickTeam(srr.CurLeague.Teams[4]);
        srr.InitLeagueByDefault();
        srr.InitRounds();
        srr.SetMyTeam();
        return srr;
    }

    private static IEnumerable<Team> TeamsOf(SRRRound round)
    {
        // Each match yields both of its teams, so a round of 10 matches gives 20 entries; the
        // caller's Distinct count then shows that no team plays twice in one round.
        return round.Matches.SelectMany(m => new[] { m.TeamA, m.TeamB });
    }

    [Fact]
    public void SrrTeamsGetLettersAToTAndMeetEveryOtherTeamOnceAtHomeOnceAway()
    {
        var game = new Game(start: false);
        // Seeding before the season is built makes the letters and fixtures come out the same on
        // every run.
        UnityEngine.Random.InitState(1);
        var league = NewSeason().CurLeague;
        // Sorting the letters before joining them checks that the 20 teams carry A to T once each,
        // whatever order the list is in.
        Assert.Equal("ABCDEFGHIJKLMNOPQRST", string.Concat(league.Teams.Select(t => t.Letter).OrderBy(l => l)));
        // 20 teams each meeting 19 others home and away gives 38 rounds, numbered from 1.
        Assert.Equal(Enumerable.Range(1, 38), league.Rounds.Select(r => r.Id));
        foreach (var round in league.Rounds)
        {
            // MatchesString lists the round's pairs as space-separated letter pairs, and they must
            // follow the same order as Matches.
            var pairs = round.MatchesString.Split(' ');
            Assert.Equal(pairs, round.Matches.Select(m => m.TeamA.Letter + m.TeamB.Letter));
            Assert.Equal(20, TeamsOf(round).Distinct().Count());
            Assert.All(round.Matches, m => Assert.True(m.CanDraw && league.Teams.Contains(m.TeamA)));
        }

        // Round k+19 repeats round k with home and away swapped at the same index, so a match A v
        // B in round 1 appears as B v A in round 20.
        for (var k = 0; k < 19; k++)
        {
            var first = league.Rounds[k].Matches;
            var back = league.Rounds[k + 19].Matches;
            Assert.Equal(first.Select(m => (m.TeamB, m.TeamA)), back.Select(m => (m.TeamA, m.TeamB)));
        }

        // Ordered home-away pairs: 20 teams times 19 opponents makes 380 distinct fixtures, so
        // each pair meets once at each ground.
        var fixtures = league.Rounds.SelectMany(r => r.Matches).Select(m => m.TeamA.Id + "-" + m.TeamB.Id);
        Assert.Equal(20 * 19, fixtures.Distinct().Count());
        // Match ids run from 0 to 379 in round order with no gaps.
        Assert.Equal(Enumerable.Range(0, 380), league.Rounds.SelectMany(r => r.Matches).Select(m => m.Id));
    }

    [Fact]
    public void SrrTableRanksByPointsThenGoalDifferenceThenGoalsAndSnapshotsRowsForTheTable()
    {
        var game = new Game(start: false);
        // CurPos holds the order before sorting and becomes PrePos once the list is sorted.
        var league = new SRRLeague
        {
            Teams = new List<Team>
            {
                new Team { Name = "D", WinCount = 1, F = 1, A = 0, CurPos = 1 },
                new Team { Name = "B", WinCount = 1, F = 5, A = 3, CurPos = 2, IsMine = true },
                new Team { Name = "C", WinCount = 1, F = 3, A = 1, CurPos = 3 },
                new Team { Name = "A", DrawCount = 4, CurPos = 4 },
                new Team { Name = "E", LoseCount = 1, F = 9, A = 10, CurPos = 5 }
            }
        };
        // A has 4 points from draws and goes first; B, C and D have 3 each, where D's goal
        // difference of 1 puts it below B and C, who both have 2, and B's 5 goals beat C's 3; E
        // has 0 and stays last.
        AppUtils.SortSRRLeague(league);
        // PrePos+CurPos+Name+W+D+L+F+A+GD+Pts+IsMine, rows joined by '/' (SRRTableItemLoader.Init reads them).
        Assert.Equal("4+1+A+0+4+0+0+0+0+4+False/2+2+B+1+0+0+5+3+2+3+True/3+3+C+1+0+0+3+1+2+3+False/" +
                     "1+4+D+1+0+0+1+0+1+3+False/5+5+E+0+0+1+9+10+-1+0+False", AppUtils.GetTeamsSnapshot(league.Teams));

        // Teams[4] is E after the sort; two wins give it 6 points, above A's 4, so E goes first
        // and the rest drop a place, while PrePos keeps the order from the first sort.
        league.Teams[4].WinCount = 2;
        AppUtils.SortSRRLeague(league);
        Assert.Equal("E1 A2 B3 C4 D5", string.Join(" ", league.Teams.Select(t => t.Name + t.CurPos)));
        Assert.Equal(new[] { 5, 1, 2, 3, 4 }, league.Teams.Select(t => t.PrePos));
        // An empty list gives an empty snapshot, with no separator.
        Assert.Equal(string.Empty, AppUtils.GetTeamsSnapshot(new List<Team>()));
    }

    private static void UpdateSeason(Game game, SRRManager srr)
    {
        // StartCoroutine runs IEUpdate up to its first yield; the wait of 0.2 seconds lets the
        // player carry it on before the caller reads the manager's state.
        srr.StartCoroutine(srr.IEUpdate());
        game.Do("wait 0.2");
    }

    private static void AssertPlayedThrough(SRRLeague league, SRRRound round, int played)
    {
        Assert.True(round.IsDone);
        Assert.All(round.Matches, m => Assert.True(m.IsFinished));
        Assert.All(league.Teams, t => Assert.Equal(played, t.WinCount + t.DrawCount + t.LoseCount));
        // The round's stored snapshot must match the table as it stands once the round is over.
        Assert.Equal(AppUtils.GetTeamsSnapshot(league.Teams), round.SnapshotTeams);
        Assert.Equal(Enumerable.Range(1, 20), league.Teams.Select(t => t.CurPos));
        // Assert.Equal compares the lists element by element, so this passes only if the list is
        // already in SortByPoint order.
        Assert.Equal(AppUtils.SortByPoint(league.Teams), league.Teams);
    }

    [Fact]
    public void SrrUpdateFinishesTheRoundAfterTheUsersMatchAndTheLastRoundEndsTheSeason()
    {
        var game = new Game(start: false);
        UnityEngine.Random.InitState(2);
        Settings.Local.Sim.IsLeagueSimulated.Value = true; // with no round finished yet, the first is set
        var srr = NewSeason();
        var league = srr.CurLeague;
        var positions = new List<int>();
        // Keeping the handler in a variable lets the finally block remove the same delegate it
        // added.
        Action<int> complete = positions.Add;
        EventManager.SRR.CompleteLeague += complete;
        try
        {
            UpdateSeason(game, srr);
            var round = srr.CurRound;
            Assert.Equal(1, round.Id);
            Assert.True(srr.CurMatch.HasUser && srr.CurMatch.IsTracking);
            Assert.Equal(AppUtils.GetTeamsSnapshot(league.Teams), round.SnapshotTeams);

            // Only the user's match is played here; the round stays open until the next update
            // plays the others.
            AppUtils.SimulateMatch(srr.CurMatch);
            Assert.False(round.IsDone);
            UpdateSeason(game, srr);
            AssertPlayedThrough(league, round, 1);

            // The asserts below require that this leaves round 38 unplayed, so the season is not
            // yet complete and CompleteLeague has not fired.
            AppUtils.SimulateSRRLeague(league);
            Assert.Equal(37, league.Rounds.Count(r => r.IsDone));
            Assert.All(league.Rounds.Last().Matches, m => Assert.False(m.IsFinished));
            AssertPlayedThrough(league, league.Rounds[36], 37);
            Assert.Empty(positions);

            // SetRound must now point at round 38, the only round with matches left to play.
            srr.SetRound();
            Assert.Equal(38, srr.CurRound.Id);
            AppUtils.SimulateMatch(srr.CurMatch);
            UpdateSeason(game, srr);
            AssertPlayedThrough(league, league.Rounds[37], 38);
            Assert.True(league.IsCompleted);
            // CompleteLeague fires once, carrying the user's final position in the table.
            Assert.Equal(new[] { league.Teams.Single(t => t.IsMine).CurPos }, positions);
        }
        finally
        {
            EventManager.SRR.CompleteLeague -= complete;
        }
    }

    /// <summary>A league picked, its groups filled and a team chosen, as the home list and TeamPnl do.</summary>
    private static SGKManager NewCup(string leagueId, SGKManager sgk = null)
    {
        // Passing an existing manager reuses it, which the second-cup test relies on.
        sgk = sgk ?? new GameObject("sgk").AddComponent<SGKManager>();
        // No wait follows, so the calls below see only what IEInitData sets up before its first
        // yield.
        sgk.StartCoroutine(sgk.IEInitData());
        sgk.SelectLeague(sgk.FindLeague(leagueId));
        sgk.SetTeamToGroups();
        // The user takes the third team of the second group.
        var group = sgk.CurLeague.Groups[1];
        sgk.PickTeam(group, group.Teams[2]);
        sgk.Init();
        return sgk;
    }

    /// <summary>ControlCenter.IEUpdateLeague; records each stage reached and its match count.</summary>
    private static void UpdateCup(Game game, SGKManager sgk, List<string> stages)
    {
        sgk.StartCoroutine(sgk.IEUpdate());
        game.Do("wait 1");
        // The stage moves on only when the update raised the flag; clearing it here keeps a later
        // call from advancing again on the same flag.
        if (!sgk.FlagAdvanceToNextStage) return;
        sgk.FlagAdvanceToNextStage = false;
        sgk.AdvanceNextStage();
        sgk.StartCoroutine(sgk.IEUpdate());
        game.Do("wait 1");
        // Records an entry such as "QuarterFinals 4": the stage reached and the number of its
        // matches.
        stages.Add(sgk.CurStage + " " + sgk.CurMatches.Count);
    }

    /// <summary>Plays the user's matches until the cup ends or stage `until` is reached.</summary>
    private static List<string> PlayCup(Game game, SGKManager sgk, ref bool completed, ref bool failed, Stage until = Stage.End)
    {
        var stages = new List<string> { sgk.CurStage.ToString() };
        UpdateCup(game, sgk, stages);
        // The cap of 12 ends the loop if neither event fires; the longest cup here needs 3 group
        // matches and 4 knockout rounds, 7 in all.
        for (var i = 0; i < 12 && !completed && !failed && sgk.CurStage != until; i++)
        {
            AppUtils.SimulateMatch(sgk.CurMatch);
            UpdateCup(game, sgk, stages);
        }

        return stages;
    }

    [Theory]
    [InlineData("euro-1992", true, "Group|SemiFinals 2|Final 1")]
    [InlineData("best-world-2017", true, "Group|QuarterFinals 4|SemiFinals 2|Final 1")]
    [InlineData("euro-2012", true, "Group|QuarterFinals 4|SemiFinals 2|Final 1")]
    [InlineData("euro-2016", true, "Group|RoundOf16 8|QuarterFinals 4|SemiFinals 2|Final 1")]
    [InlineData("worldcup-2014", true, "Group|RoundOf16 8|QuarterFinals 4|SemiFinals 2|Final 1")]
    [InlineData("euro-1992", false, "Group")]
    [InlineData("best-world-2017", false, "Group")]
    [InlineData("worldcup-2014", false, "Group")]
    public void SgkStepsThroughItsStagesToTheUsersCupOrStopsAfterTheGroups(string leagueId, bool userWins, string expected)
    {
        var game = new Game(start: false);
        // Seeding from the id's length keeps each league's draw the same from run to run.
        UnityEngine.Random.InitState(leagueId.Length);
        (userWins ? Settings.Local.Sim.IsUserAlwaysWin : Settings.Local.Sim.IsUserAlwaysLose).Value = true;
        var sgk = NewCup(leagueId);
        var league = sgk.CurLeague;
        bool completed = false, failed = false;
        Action complete = () => completed = true, fail = () => failed = true;
        EventManager.SGK.CompleteLeague += complete;
        EventManager.SGK.FailedToAdvanceStage += fail;
        List<string> stages;
        try
        {
            stages = PlayCup(game, sgk, ref completed, ref failed);
        }
        finally
        {
            EventManager.SGK.CompleteLeague -= complete;
            EventManager.SGK.FailedToAdvanceStage -= fail;
        }

        Assert.Equal(expected, string.Join("|", stages));
        // Exactly one of the two events must fire: CompleteLeague on winning, FailedToAdvanceStage
        // on losing.
        Assert.Equal((userWins, !userWins), (completed, failed));
        Assert.Equal(userWins, league.GetMyTeam().IsQualified);
        Assert.Equal(userWins, sgk.IsLeagueCompleted);
        var groups = league.Groups;
        // The first three rounds are the group matches and are all played whatever the user's
        // result.
        Assert.All(league.Rounds.Take(3), r => Assert.All(r.Matches, m => Assert.True(m.IsFinished)));
        if (!userWins)
        {
            // After a loss, each group must still have exactly two teams qualified outside the
            // playoff places.
            Assert.All(groups, g => Assert.Equal(2, g.Teams.Count(t => t.IsQualified && !t.IsPlayoff)));
            return;
        }

        // The user tops its group; the first knockout round sets each group winner against the next
        // group's runner-up, then third-placed playoff teams; later rounds pair the winners in order.
        Assert.Same(league.GetMyTeam(), league.GetMyGroup().Teams[0]);
        // Rounds[3] is the first knockout round; with 4 groups, match 0 is group 0's winner
        // against group 1's runner-up, and match 3 wraps round to group 0's runner-up.
        var firstKnockout = league.Rounds[3].Matches;
        for (var i = 0; i < groups.Count; i++)
        {
            Assert.Same(groups[i].Teams[0], firstKnockout[i].TeamA);
            Assert.Same(groups[(i + 1) % groups.Count].Teams[1], firstKnockout[i].TeamB);
        }

        Assert.All(firstKnockout.Skip(groups.Count), m => Assert.True(m.TeamA.IsPlayoff && m.TeamB.IsPlayoff));
        for (var r = 4; r < league.Rounds.Count; r++)
        {
            // Winners of round r-1, in match order, fill round r pairwise: winners 0 and 1 meet in
            // match 0, winners 2 and 3 in match 1.
            var winners = league.Rounds[r - 1].Matches.Select(m => m.GetWinner()).ToList();
            Assert.Equal(winners, league.Rounds[r].Matches.SelectMany(m => new[] { m.TeamA, m.TeamB }));
        }

        Assert.All(league.Rounds, r => Assert.True(r.IsDone));
        Assert.True(league.Rounds.Last().Matches.Single().GetWinner().IsMine);
    }

    [Fact]
    public void ASecondCupOnTheSameManagerStartsInItsGroupsWithItsOwnStages()
    {
        var game = new Game(start: false);
        UnityEngine.Random.InitState(1);
        Settings.Local.Sim.IsUserAlwaysWin.Value = true;
        bool completed = false, failed = false;
        Action complete = () => completed = true;
        EventManager.SGK.CompleteLeague += complete;
        try
        {
            var sgk = NewCup("euro-1992");
            PlayCup(game, sgk, ref completed, ref failed);
            Assert.True(completed);
            completed = false;
            // Reusing the manager must start the new cup back in its groups and give it its own
            // stages, which include quarterfinals that the first cup did not have.
            NewCup("euro-2012", sgk);
            Assert.Equal(Stage.Group, sgk.CurStage);
            Assert.Equal("Group|QuarterFinals 4|SemiFinals 2|Final 1", string.Join("|", PlayCup(game, sgk, ref completed, ref failed)));
        }
        finally
        {
            EventManager.SGK.CompleteLeague -= complete;
        }
    }

    [Theory]
    [InlineData("best-world-2017", "Group|QuarterFinals 4")]
    [InlineData("euro-2016", "Group|RoundOf16 8")]
    [InlineData("euro-2012", "Group")]
    public void AThirdPlacedUserGoesOnThroughThePlayoffsOnlyWhereThereArePlayoffs(string leagueId, string expected)
    {
        var game = new Game(start: false);
        Settings.Local.Sim.IsUsingOtherResult.Value = true;
        // Up to 100 seeds are tried; the test fails only if none of them leaves the user third in
        // its group.
        for (var seed = 0; seed < 100; seed++)
        {
            UnityEngine.Random.InitState(seed);
            var sgk = NewCup(leagueId);
            var stages = new List<string> { sgk.CurStage.ToString() };
            UpdateCup(game, sgk, stages);
            // Two 0-3 results and one 3-0 can leave the user third, but only on some seeds,
            // depending on the other results in the group.
            foreach (var result in new[] { "0,3", "0,3", "3,0" })
            {
                Settings.Local.Sim.IsUsingOtherResultDetail.Value = result;
                AppUtils.SimulateMatch(sgk.CurMatch);
                UpdateCup(game, sgk, stages);
            }

            var me = sgk.CurLeague.GetMyTeam();
            // The group list is sorted by this point, so an index of 2 means the user finished
            // third.
            if (sgk.CurLeague.GetMyGroup().Teams.IndexOf(me) != 2) continue; // not third with this seed

            Assert.Equal(expected, string.Join("|", stages));
            Assert.Equal(expected != "Group", me.IsQualified && me.IsPlayoff);
            if (expected == "Group") return;
            // Matches after the first Groups.Count are the playoff pairings, as in the first
            // knockout round checked in the earlier test.
            var playoffs = sgk.CurMatches.Skip(sgk.CurLeague.Groups.Count).ToList();
            Assert.Contains(sgk.CurMatch, playoffs);
            Assert.All(playoffs, m => Assert.True(m.TeamA.IsPlayoff && m.TeamB.IsPlayoff));
            return;
        }

        Assert.Fail("the user never came third");
    }

    /// <summary>Fixtures and goals, independent of the saved form.</summary>
    private static string Results(IEnumerable<SRRRound> srr, IEnumerable<SGKRound> sgk = null)
    {
        // A cup round with null Matches counts as having none; a null srr selects the cup rounds
        // instead.
        var matches = srr != null ? srr.SelectMany(r => r.Matches) : sgk.SelectMany(r => r.Matches ?? new List<Match>());
        // Each match becomes its teams' ids and goals, with ? marking a match not yet played.
        return string.Join(" ", matches.Select(m => m.TeamA.Id + m.GoalA + "-" + m.GoalB + m.TeamB.Id + (m.IsFinished ? "" : "?")));
    }

    [Fact]
    public void SavedLeaguesOfBothKindsLoadBackTheSameRoundsGoalsAndTeams()
    {
        var game = new Game(start: false);
        UnityEngine.Random.InitState(3);
        var season = NewSeason("la-liga").CurLeague;
        // The new Game's own data folder means no save exists yet.
        Assert.False(season.HasSavedData());
        AppUtils.SimulateSRRLeague(season);
        season.Save();
        // A league holding only its id finds the saved data by that id, and its Progress can be
        // read before Load.
        var loadedSeason = new SRRLeague { Id = "la-liga" };
        Assert.True(loadedSeason.HasSavedData());
        Assert.Equal(season.GetProgress(), loadedSeason.Progress);
        loadedSeason.Load();
        // Comparing the serialised JSON checks that every serialised field comes back unchanged.
        Assert.Equal(JsonConvert.SerializeObject(season), JsonConvert.SerializeObject(loadedSeason));
        Assert.Equal(Results(season.Rounds), Results(loadedSeason.Rounds));
        Assert.Equal(AppUtils.GetTeamsSnapshot(season.Teams), AppUtils.GetTeamsSnapshot(loadedSeason.Teams));
        // Deleting through the original removes the data the loaded copy read, because both use
        // the same id.
        season.DeleteSaveData();
        Assert.False(loadedSeason.HasSavedData());

        Settings.Local.Sim.IsUserAlwaysWin.Value = true;
        var sgk = NewCup("euro-2012");
        bool completed = false, failed = false;
        // Stopping at SemiFinals saves a cup that is only partly played.
        PlayCup(game, sgk, ref completed, ref failed, Stage.SemiFinals);
        var cup = sgk.CurLeague;
        Assert.Equal(5, cup.CurRoundId);
        cup.Save();
        var loadedCup = new SGKLeague { Id = "euro-2012" };
        Assert.True(loadedCup.HasSavedData());
        Assert.Equal(cup.GetProgress(), loadedCup.Progress);
        loadedCup.Load();
        Assert.Equal(JsonConvert.SerializeObject(cup), JsonConvert.SerializeObject(loadedCup));
        Assert.Equal(Results(null, cup.Rounds), Results(null, loadedCup.Rounds));
        Assert.Equal(AppUtils.GetTeamsSnapshot(cup.GetAllTeams()), AppUtils.GetTeamsSnapshot(loadedCup.GetAllTeams()));
        // LastStage must come back from the save as the stage the cup had reached.
        Assert.Equal(Stage.SemiFinals, loadedCup.LastStage);
        cup.DeleteSaveData();
        Assert.False(loadedCup.HasSavedData());
    }
}
