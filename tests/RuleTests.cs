/*
 * Tests game rules that need no league: match simulation and its result overrides, profile unlocks
 * and cup counts, DataField storage in PlayerPrefs, and the cross-promo cache and settings. Each
 * test builds a Game with start false before it touches Settings, PlayerPrefs or CrossPromoUtil.
 * Randomised tests reseed UnityEngine.Random per iteration, so any failure names a seed that
 * replays it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using App;
using CrossPromoPopup;
using UnityEngine;
using Xunit;

/// <summary>The rules of issue 9 that need no league: match simulation, profile, DataField, cross-promo.</summary>
public class RuleTests
{
    /// <summary>
    /// Builds fresh teams with zeroed counters; mine 1 marks A as the user's team, 2 marks B, and
    /// any other value marks neither.
    /// </summary>
    private static Match NewMatch(int levelA, int levelB, bool canDraw, int mine)
    {
        return new Match(0, new Team { Id = "a", Name = "A", Level = levelA, IsMine = mine == 1 },
            new Team { Id = "b", Name = "B", Level = levelB, IsMine = mine == 2 }, canDraw);
    }

    /// <summary>IncreaseTeamStats: F/A from the goals, one W/D/L each side by the winner, finished.</summary>
    private static void AssertStats(Match m)
    {
        Assert.True(m.IsFinished);
        // For a 2-1 result, team A must have F 2 and A 1, and team B must have F 1 and A 2.
        Assert.Equal((m.GoalA, m.GoalB, m.GoalB, m.GoalA), (m.TeamA.F, m.TeamA.A, m.TeamB.F, m.TeamB.A));
        // s is 1, 0 or -1; for 2-1 it is 1, so A must show one win and B one loss, with every
        // other counter still zero.
        var s = Math.Sign(m.GoalA - m.GoalB);
        Assert.Equal((s > 0 ? 1 : 0, s == 0 ? 1 : 0, s < 0 ? 1 : 0), (m.TeamA.WinCount, m.TeamA.DrawCount, m.TeamA.LoseCount));
        Assert.Equal((s < 0 ? 1 : 0, s == 0 ? 1 : 0, s > 0 ? 1 : 0), (m.TeamB.WinCount, m.TeamB.DrawCount, m.TeamB.LoseCount));
    }

    [Fact]
    public void SimulateMatchCapsTheMarginAtThreeAndGivesNoLevelScoreWhenDrawsAreBarred()
    {
        var game = new Game(start: false);
        var draws = 0;
        // seed % 7 and seed / 7 % 7 cover all 49 level pairs by seed 342; seed 10 gives A level 3,
        // B level 1, with the user on A.
        for (var seed = 0; seed < 400; seed++)
        {
            UnityEngine.Random.InitState(seed);
            foreach (var canDraw in new[] { true, false })
            {
                // Levels 0..6 (outside the clamped 1..5 too), the user on neither, A or B side.
                var m = NewMatch(seed % 7, seed / 7 % 7, canDraw, seed % 3);
                AppUtils.SimulateMatch(m);
                Assert.True(m.GoalA >= 0 && m.GoalB >= 0, $"seed {seed}: {m.GoalA}-{m.GoalB}");
                Assert.True(Math.Abs(m.GoalA - m.GoalB) <= 3, $"seed {seed}: {m.GoalA}-{m.GoalB}");
                // Draws are only counted where allowed; when they are barred, a level score fails
                // the test outright.
                if (canDraw) draws += m.GoalA == m.GoalB ? 1 : 0;
                else Assert.True(m.GoalA != m.GoalB, $"seed {seed}: level score {m.GoalA}-{m.GoalB} with CanDraw false");
                AssertStats(m);
            }
        }

        // Guards against a simulator that never ends level, which would pass the other checks.
        Assert.True(draws > 0, "no draw in 400 matches that may end level");
    }

    [Theory]
    [InlineData("win", true)]
    [InlineData("win", false)]
    [InlineData("draw", true)]
    [InlineData("draw", false)]
    [InlineData("lose", true)]
    [InlineData("lose", false)]
    [InlineData("other", true)]
    [InlineData("other", false)]
    public void EachResultOverrideHoldsForTheUserOnEitherSideAndOnlyForTheUser(string mode, bool userIsA)
    {
        var game = new Game(start: false);
        // Exactly one of the four override flags is switched on, chosen by mode; win is the
        // fallback.
        var sim = Settings.Local.Sim.IsUserAlwaysWin;
        if (mode == "draw") sim = Settings.Local.Sim.IsUserAlwaysDraw;
        if (mode == "lose") sim = Settings.Local.Sim.IsUserAlwaysLose;
        if (mode == "other") sim = Settings.Local.Sim.IsUsingOtherResult;
        sim.Value = true;
        // Read only by the other mode, where it is expected as user goals first: the user scores 1
        // and the opponent 4.
        Settings.Local.Sim.IsUsingOtherResultDetail.Value = "1,4";
        var othersOutcomes = new HashSet<int>();
        for (var seed = 0; seed < 300; seed++)
        {
            UnityEngine.Random.InitState(seed);
            // Levels stay in 1..5 and CanDraw alternates with the seed, while the user keeps the
            // same side for the whole run.
            var m = NewMatch(seed % 5 + 1, seed / 5 % 5 + 1, seed % 2 == 0, userIsA ? 1 : 2);
            AppUtils.SimulateMatch(m);
            var mine = userIsA ? m.GoalA : m.GoalB;
            var theirs = userIsA ? m.GoalB : m.GoalA;
            var why = $"{mode} seed {seed}: user {mine}-{theirs}";
            if (mode == "win") Assert.True(mine > theirs, why);
            if (mode == "draw") Assert.True(mine == theirs, why);
            if (mode == "lose") Assert.True(mine < theirs, why);
            if (mode == "other") Assert.True(mine == 1 && theirs == 4, why);
            else Assert.True(Math.Abs(mine - theirs) <= 3, why);
            AssertStats(m);

            // A match without the user keeps its simulated result.
            var others = NewMatch(3, 3, true, 0);
            AppUtils.SimulateMatch(others);
            othersOutcomes.Add(Math.Sign(others.GoalA - others.GoalB));
        }

        Assert.Equal(3, othersOutcomes.Count);
    }

    [Fact]
    public void ProfileUnlocksWithEnoughCoinsAndCountsCupsForTheLastLeague()
    {
        var game = new Game(start: false);
        var profile = new Profile();
        profile.Coin = 100;

        // Price 101 against 100 coins fails and nothing is saved, neither in the settings string
        // nor on the profile.
        Assert.False(profile.IsLeagueUnlocked("euro-2016", 101));
        Assert.DoesNotContain("euro-2016", (string)Settings.Local.Profile.UnlockedLeagueIds.Value);
        Assert.DoesNotContain("euro-2016", profile.UnlockedLeaguesIds);

        // A price equal to the balance is enough.
        Assert.True(profile.IsLeagueUnlocked("euro-2016", 100));
        Assert.Contains("euro-2016", profile.UnlockedLeaguesIds);
        // A new Profile sees the unlock, so it was persisted and not just cached.
        Assert.Contains("euro-2016", new Profile().UnlockedLeaguesIds);
        Assert.Equal(100, profile.Coin); // the caller takes the price (LeagueItemLoader.IEUnlock)

        Settings.Local.LastLeagueId.Value = "euro-2012";
        // Zero and negative cup counts must write no key and mark no league achieved.
        profile.AchieveLeague(0);
        profile.AchieveLeague(-2);
        Assert.False(PlayerPrefs.HasKey("euro-2012_cup_count"));
        Assert.DoesNotContain("euro-2012", new Profile().AchievedLeaguesIds);

        profile.AchieveLeague(2);
        profile.AchieveLeague(3);
        Settings.Local.LastLeagueId.Value = "la-liga";
        profile.AchieveLeague(1);
        // Cups are credited to the current LastLeagueId and accumulate: 2 + 3 = 5 for euro-2012,
        // then 1 for la-liga after the switch.
        Assert.Equal(5, PlayerPrefs.GetInt("euro-2012_cup_count"));
        Assert.Equal(1, PlayerPrefs.GetInt("la-liga_cup_count"));
        var achieved = new Profile().AchievedLeaguesIds;
        // Two achievements for euro-2012 still list it once.
        Assert.Single(achieved, "euro-2012");
        Assert.Single(achieved, "la-liga");
    }

    [Fact]
    public void DataFieldKeepsEachTypeInPlayerPrefsAndIgnoresUnparsableInput()
    {
        var game = new Game(start: false);
        var s = new DataField("rule_string", "a");
        var i = new DataField("rule_int", 3);
        var f = new DataField("rule_float", 1f);
        var b = new DataField("rule_bool", false);
        // With no stored key, each field reads back its constructor default.
        Assert.Equal(("a", 3, 1f, false), ((string)s.Value, (int)i.Value, (float)f.Value, (bool)b.Value));

        s.Value = "b";
        // An int field accepts the string "12" and stores it as the int 12.
        i.Value = "12";
        f.Value = 2.5f;
        b.Value = true;
        // A bool is stored as an int, so true reads back as 1.
        Assert.Equal(("b", 12, 2.5f, 1), (PlayerPrefs.GetString("rule_string"), PlayerPrefs.GetInt("rule_int"),
            PlayerPrefs.GetFloat("rule_float"), PlayerPrefs.GetInt("rule_bool")));

        // Unparsable strings and null are ignored, so the earlier stored values survive.
        i.Value = "twelve";
        f.Value = "x";
        b.Value = "maybe";
        s.Value = null;
        // A second field on the same key reads what the first one stored.
        Assert.Equal(("b", 12, 2.5f, true), ((string)new DataField("rule_string", "a").Value,
            (int)new DataField("rule_int", 3).Value, (float)new DataField("rule_float", 1f).Value,
            (bool)new DataField("rule_bool", false).Value));

        // The bool parse accepts "False" with a capital letter and stores 0.
        b.Value = "False";
        Assert.Equal(0, PlayerPrefs.GetInt("rule_bool"));

        // A field built from a type reads that type's default until it is given a value.
        var typed = new DataField("rule_typed_int", typeof(int));
        Assert.Equal((0, 0f, false), ((int)typed.Value, (float)new DataField("rule_typed_float", typeof(float)).Value,
            (bool)new DataField("rule_typed_bool", typeof(bool), readOnly: true).Value));
        typed.Value = 7;
        Assert.Equal(7, PlayerPrefs.GetInt("rule_typed_int"));
    }

    [Fact]
    public void ReadOnlyDataFieldsStayInMemoryAndParseWhatTheyHold()
    {
        var game = new Game(start: false);
        // With only a key, the field is read-only.
        var none = new DataField("rule_null");
        Assert.True(none.ReadOnly);
        none.Value = "x";

        var ri = new DataField("rule_ro_int", 5, readOnly: true);
        var rf = new DataField("rule_ro_float", 1.5f, readOnly: true);
        var rb = new DataField("rule_ro_bool", true, readOnly: true);
        var rs = new DataField("rule_ro_string", "s", readOnly: true);
        Assert.Equal((5, 1.5f, true, "s"), ((int)ri.Value, (float)rf.Value, (bool)rb.Value, (string)rs.Value));
        // Read-only fields parse strings into their own type; a string field takes 7 as "7".
        ri.Value = "42";
        rf.Value = "2.25";
        rb.Value = "false";
        rs.Value = 7;
        Assert.Equal((42, 2.25f, false, "7"), ((int)ri.Value, (float)rf.Value, (bool)rb.Value, (string)rs.Value));
        ri.Value = "abc";
        rf.Value = "abc";
        rb.Value = "abc";
        // Unlike writable fields, which kept 12 after "twelve", a read-only int falls back to its
        // default 5 and not to the 42 it last held.
        Assert.Equal((5, 1.5f, true), ((int)ri.Value, (float)rf.Value, (bool)rb.Value)); // the defaults
        // None of these fields ever wrote a key.
        foreach (var key in new[] { "rule_null", "rule_ro_int", "rule_ro_float", "rule_ro_bool", "rule_ro_string" })
            Assert.False(PlayerPrefs.HasKey(key), key);

        // A field with a null default returns what it was given without conversion, so 3 stays an
        // int.
        Assert.Equal("x", none.Value); // a null default reads as the value it is given
        none.Value = 3;
        Assert.Equal(3, none.Value);
        // Reading a null-default field with nothing assigned, or a double field, throws
        // NotImplementedException.
        Assert.Throws<NotImplementedException>(() => new DataField("rule_null_unset").Value);
        Assert.Throws<NotImplementedException>(() => new DataField("rule_double", 1.5d).Value);
    }

    /// <summary>
    /// Only a URL with a scheme yields a name; a bare name, a rooted path and a trailing slash all
    /// give an empty string.
    /// </summary>
    [Theory]
    [InlineData("http://example.com/promo/banner.png", "banner.png")]
    [InlineData("file:///tmp/a/b.png", "b.png")]
    [InlineData("banner.png", "")]
    [InlineData("/banner.png", "")]
    [InlineData("http://example.com/promo/", "")]
    public void GetFileNameIsTheLastUrlSegment(string url, string name)
    {
        var game = new Game(start: false); // CrossPromoUtil's cache folder is fixed at first use
        Assert.Equal(name, CrossPromoUtil.GetFileName(url));
    }

    /// <summary>
    /// Writes width and height big-endian into bytes 16..19 and 20..23: width 300 becomes 0, 0, 1,
    /// 44.
    /// </summary>
    private static byte[] Png(int width, int height)
    {
        var bytes = new byte[33];
        new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(bytes, 0);
        for (var k = 0; k < 4; k++)
        {
            bytes[16 + k] = (byte)(width >> (24 - 8 * k));
            bytes[20 + k] = (byte)(height >> (24 - 8 * k));
        }

        bytes[24] = 8;
        bytes[25] = 2;
        return bytes;
    }

    [Fact]
    public void CachedImagesComeBackWithThePngSizeAndStoredSizesDefaultTo512By250()
    {
        var game = new Game(start: false);
        const string id = "rule_banner.png";
        // An id never saved is not downloaded, has no texture, and reports the default size 512 by
        // 250.
        Assert.False(CrossPromoUtil.IsFileDownloaded(id));
        Assert.Null(CrossPromoUtil.GetCachedImage(id));
        Assert.Equal(new[] { 512, 250 }, CrossPromoUtil.GetImageSizes(id));

        CrossPromoUtil.StoreImageInfo(id, 640, 320);
        Assert.True(CrossPromoUtil.SaveFile(Png(300, 120), id, 640, 320));
        Assert.True(CrossPromoUtil.IsFileDownloaded(id));
        // Stored sizes are returned as given, 640 by 320, while the texture keeps the file's own
        // 300 by 120.
        Assert.Equal(new[] { 640, 320 }, CrossPromoUtil.GetImageSizes(id));
        var texture = CrossPromoUtil.GetCachedImage(id);
        Assert.NotNull(texture);
        Assert.Equal((300, 120), (texture.width, texture.height));

        // Empty bytes make SaveFile return false, and saving one id does not mark another as
        // downloaded.
        Assert.False(CrossPromoUtil.SaveFile(new byte[0], "rule_empty.png", 1, 1));
        Assert.False(CrossPromoUtil.IsFileDownloaded("rule_other.png"));
    }

    [Fact]
    public void StorePromoSettingsStoresOnlyTheListedKeys()
    {
        var game = new Game(start: false);
        // Null and an empty table change nothing: the defaults 1 and true remain and no key is
        // written.
        CrossPromoUtil.StorePromoSettings(null);
        CrossPromoUtil.StorePromoSettings(new Hashtable());
        Assert.Equal((1, true), ((int)CrossPromoSettings.TurnLeftToShow.Value, (bool)CrossPromoSettings.IsCrossPromoEnable.Value));
        Assert.False(PlayerPrefs.HasKey("promo_turn_left_to_show"));

        CrossPromoUtil.StorePromoSettings(new Hashtable
        {
            { "promo_turn_left_to_show", 7 }, { "is_cross_promo_enable", false }, { "limit_more_game_time", 450L },
            { "not_a_promo_setting", 9 }
        });
        // The long 450 comes back as the int 450, and the unlisted key is dropped.
        Assert.Equal((7, false, 450), ((int)CrossPromoSettings.TurnLeftToShow.Value,
            (bool)CrossPromoSettings.IsCrossPromoEnable.Value, (int)CrossPromoSettings.LimitMoreGameTime.Value));
        // A setting left out of the table keeps its default of -1.
        Assert.Equal(-1, (int)CrossPromoSettings.ShowMoreGameInterval.Value);
        Assert.False(PlayerPrefs.HasKey("not_a_promo_setting"));
    }
}
