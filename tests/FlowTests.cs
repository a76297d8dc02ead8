/*
 * End-to-end tests of the game's flows: each creates a Game, feeds it player commands through Do,
 * and asserts on console text from Show, Row and Coins. The expected strings follow Player's Print
 * format: the object name, then two spaces before each component summary, with children indented
 * two spaces a level. Paths such as Team(Clone)/Content rely on Find letting each name lie at any
 * depth under the previous one, and clicks on a row's label reach the row's button through Target.
 * Tests that build a second Game on the first one's DataPath check what the first one saved.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>One short test a job, through the scene that example/ builds, driven as a user drives it.</summary>
public class FlowTests
{
    [Fact]
    public void LoadingEndsOnTheHomeListsOfBothKinds()
    {
        // The test plays the built scene itself, so the loading screen can be read before it
        // closes.
        var game = new Game(start: false);
        game.Player.Play(GameScene.Build());
        // The fill image carries a mesh effect, so Effects appends the colours that effect gave
        // the top and bottom vertices of the image's quad.
        Assert.Contains("Fill  image none #FFFFFF gradient top #78DC5A bottom #145A1E", game.Show("Loading(Clone)"));
        game.Do("wait 6");
        // Find returns nothing for an object that is gone or inactive, and Show then prints the
        // "Nothing at" line.
        Assert.StartsWith("Nothing", game.Show("Loading(Clone)"));
        Assert.Contains("\"Best of the World 2017\"", game.Show("Content_1"));
        game.Do("click HeaderBtn_2");
        Assert.Contains("\"Premier League 2016-17\"", game.Show("Content_2"));
    }

    [Fact]
    public void TabsAndChaptersShowOneListAndOneChapterAtATime()
    {
        var game = new Game();
        Assert.Contains("\"3. Golden Goal\"", game.Show("Content_1"));
        Assert.DoesNotContain("Euro 2008", game.Show("Content_1"));
        // The chapter header is found by its label text, since Search matches a Text's text as
        // well as object names.
        game.Do("click 2. Red Card");
        var list = game.Show("Content_1");
        Assert.Contains("\"Euro 2008\"", list);
        Assert.DoesNotContain("Best of the World 2017", list);
        game.Do("click HeaderBtn_2");
        // Switching tab hides the first list, and Find skips inactive objects, so the first list
        // is no longer found.
        Assert.StartsWith("Nothing", game.Show("Content_1"));
        Assert.Contains("\"La Liga 2016-17\"", game.Show("Content_2"));
    }

    [Fact]
    public void SelectingUnlockingAndTheNotAvailableMessage()
    {
        var game = new Game();
        game.Do("click Euro 2016");
        // The selected row is recognised by this colour, which Hex prints for its image.
        Assert.Contains("#D93333", game.Row("Content_1", "Euro 2016"));
        game.Do("click World Cup 2010", "wait 0.2");
        // Clicking a locked row shows why it is locked instead of selecting it; the wait lets the
        // message appear before it is read.
        Assert.Contains("\"Win World Cup 2014 to open this league.\"", game.Show("MessageHolder"));
        game.Do("click HeaderBtn_2", "click La Liga 2016-17", "wait 0.2");
        Assert.Contains("\"Win Premier League 2016-17 to open this league.\"", game.Show("MessageHolder"));

        // With 250 coins added through the test panel, a row locked by coins asks to unlock
        // instead of refusing.
        game.Do("click HeaderBtn_1", "type AddCoinInput = 250", "click AddCoinBtn", "click 2. Red Card", "click World Cup 2006", "wait 0.2");
        Assert.Contains("\"Unlock this league with coins?\"", game.Show("PopupHolder"));
        game.Do("click PopupHolder/CloseButton", "wait 0.5", "click Euro 2008", "click NextBtn", "wait 2", "click BackBtn", "wait 3", "click 2. Red Card");
        // After the popup is closed and the flow goes on to the next panel and back, the row still
        // costs 200 and the balance is still 250, so closing spent nothing.
        Assert.Contains("RequiredCoin  \"200\"", game.Row("Content_1", "World Cup 2006"));
        Assert.Equal("CoinLabel  \"250\"", game.Coins());

        game.Do("click World Cup 2006", "wait 0.2", "click YesBtn", "wait 0.5");
        Assert.DoesNotContain("RequiredCoin", game.Row("Content_1", "World Cup 2006"));
        // Accepting spends the row's cost: 250 - 200 = 50, and the row loses its RequiredCoin
        // label.
        Assert.Equal("CoinLabel  \"50\"", game.Coins());
        game.Do("click World Cup 2002", "wait 0.2");
        // With 50 left, the next coin-locked row gives the not-enough-coins message instead of the
        // unlock popup.
        Assert.Contains("\"Not enough coins.\"", game.Show("MessageHolder"));
        game.Do("wait 4", "click Euro 2008", "click NextBtn", "wait 2", "click BackBtn", "wait 3", "click 2. Red Card");
        // The unlock survives another trip to the next panel and back, which rebuilds the home
        // list.
        Assert.DoesNotContain("RequiredCoin", game.Row("Content_1", "World Cup 2006"));
    }

    [Fact]
    public void PickingATeamStartsTheTournamentInItsGroup()
    {
        var game = new Game();
        game.Do("click Euro 2016", "click NextBtn", "wait 2");
        var teams = game.Show("Team(Clone)/Content");
        Assert.Contains("Title  \"Group F\"", teams);
        // Single also fails if more than one panel exists; running IEInit again on the one panel
        // must rebuild the same list rather than add to it.
        var panel = UnityEngine.Object.FindObjectsOfType<App.TeamPnlLoader>().Single();
        panel.StartCoroutine(panel.IEInit());
        game.Do("wait 2");
        Assert.Equal(teams, game.Show("Team(Clone)/Content")); // a second init lists the teams again
        // Clicking NextBtn before a team is picked leaves the panel open, so the team can still be
        // clicked and marked as selected.
        game.Do("click NextBtn", "click Switzerland");
        Assert.Contains("#D93333", game.Row("Team(Clone)/Content", "Switzerland"));
        game.Do("click NextBtn", "wait 2");
        var group = game.Show("GroupStage(Clone)");
        Assert.Contains("GroupName  \"Group A\"", group);
        // The picked team is placed in group A of the stage and shown by its three-letter code.
        Assert.Contains("NameA  \"SUI\"", group);
    }

    [Fact]
    public void ATournamentRunsThroughGroupsAndKnockoutsToItsEndPopup()
    {
        var game = new Game();
        // With match simulation on and set to always win, every result is fixed, so the run
        // through three group matches and the knockouts is the same each time.
        game.Do("click MatchSimBtn", "click AlwaysWin", "click 3. Golden Goal", "click Euro 1992", "click NextBtn", "wait 2", "click Denmark", "click NextBtn", "wait 2");
        for (var round = 0; round < 3; round++)
        {
            Assert.Contains("GroupName  \"Group 1\"", game.Show("GroupStage(Clone)"));
            Assert.Contains("\"YOU WIN!\"", game.PlayMatch());
            // the closed end-match popup no longer listens to UnloadPopup
            Assert.DoesNotContain(App.EventManager.UnloadPopup.GetInvocationList(), d => d.Target is UnityEngine.Object o && o == null);
            game.Do("click NextBtn", "wait 1");
        }

        Assert.DoesNotContain("CupPrefab", game.Show("KnockoutStage(Clone)"));
        game.PlayMatch();
        game.Do("click NextBtn", "wait 1");
        // One knockout match later, the stage shows the cup.
        Assert.Contains("CupPrefab(Clone)", game.Show("KnockoutStage(Clone)"));
        var end = game.PlayMatch();
        Assert.Contains("Message  \"You are the champion!\"", end);
        Assert.Contains("CoinTxt  \"100\"", end);
        game.Do("click NextBtn", "wait 0.5");
        Assert.Contains("RightName  \"SUPER\"", game.Show("TopMenu(Clone)"));
        Assert.Contains("\"YOU WIN!\"", game.PlayMatch());
        game.Do("click NextBtn", "wait 5", "click 3. Golden Goal");
        var row = game.Row("Content_1", "Euro 1992");
        Assert.Contains("CupCountTxt  \"1\"", row);
        // Back home, the league row counts one cup and shows no progress bar, as after a quit.
        Assert.DoesNotContain("ProgressBarArea", row);
    }

    [Fact]
    public void ATournamentLostInTheGroupsEndsOnePlaceBelowTheTeamsThatGoOn()
    {
        var game = new Game();
        game.Do("click MatchSimBtn", "click AlwaysLose", "click Euro 2016", "click NextBtn", "wait 2", "click Switzerland", "click NextBtn", "wait 2");
        game.PlayMatch();
        game.Do("click NextBtn", "wait 1");
        game.PlayMatch();
        game.Do("click NextBtn", "wait 1");
        // Three group defeats end the tournament, and the end popup gives the final place.
        Assert.Contains("Message  \"You finished in position 17.\"", game.PlayMatch());
    }

    [Fact]
    public void ASeasonRunsRoundByRoundToItsEndPopup()
    {
        var game = new Game();
        // The test panel fixes the user's result at 3-0 before the season is chosen.
        game.Do("click MatchSimBtn", "click OtherResult", "type OtherResultMine = 3", "type OtherResultOppo = 0", "click OtherResultSaveBtn");
        game.Do("click HeaderBtn_2", "click Premier League 2016-17", "click NextBtn", "wait 2", "click Arsenal", "click NextBtn", "wait 2");
        Assert.Contains("PositionTxt  \"#\"", game.Show("Figures(Clone)"));
        var round1 = game.Show("Figures(Clone)/MatchesHolder");
        Assert.Contains("GoalTxt  \"3\"\n    SavedTxt  \"5\"\n    MissedTxt  \"2\"", game.PlayMatch());
        // KickMarkers counts each side's green and red markers; sorting them in descending order
        // makes the check independent of which side the user's team is on.
        Assert.Equal(new[] { "3 green 2 red", "0 green 5 red" }, KickMarkers(game).OrderByDescending(x => x));
        game.Do("click NextBtn", "wait 1");
        Assert.Matches("PosStatusIcon  image (Up|Down|Same)Rank", game.Show("Figures(Clone)/TableHolder"));
        var played = game.Show("Figures(Clone)/MatchesHolder");
        // Removing the goal texts, empty before the round and numbers after it, leaves the two
        // listings equal, so the fixtures stay the same and only their scores are filled in.
        Assert.Equal(Regex.Replace(round1, "Goal(A|B)  \"\"", ""), Regex.Replace(played, "Goal(A|B)  \"\\d+\"", ""));
        // No empty text is left, so every match of the round got a score.
        Assert.DoesNotContain("\"\"", played);

        game.Do("type OtherResultMine = 6", "type OtherResultOppo = 7", "click OtherResultSaveBtn");
        // A changed fixed result takes effect from the next match, here a 6-7 loss.
        Assert.Contains("GoalTxt  \"6\"\n    SavedTxt  \"0\"\n    MissedTxt  \"1\"", game.PlayMatch());
        Assert.Equal(new[] { "7 green 0 red", "6 green 1 red" }, KickMarkers(game).OrderByDescending(x => x));
        game.Do("click NextBtn", "wait 1", "click BackBtn", "wait 0.3", "click QuitBtn", "wait 3");

        game.Do("click TournamentSimBtn", "click AlwaysWin", "click Premier League 2016-17", "click NextBtn", "wait 2", "click Chelsea", "click NextBtn", "wait 2");
        Assert.Contains("NameTxt  \"Chelsea\"", game.Show("Figures(Clone)/TableHolder"));
        // With tournament simulation on, the first match played ends the whole season with the
        // champion popup.
        var end = game.PlayMatch();
        Assert.Contains("Message  \"You are the champion!\"", end);
        game.Do("click NextBtn", "wait 5");
        Assert.Contains("CupCountTxt  \"1\"", game.Row("Content_2", "Premier League 2016-17"));
        Assert.Contains("RequiredCoin  \"200\"", game.Row("Content_2", "La Liga 2016-17"));
        // Describe prints alpha only below 1, so no dimming CanvasGroup is on the next league's
        // row, which is still locked by its coin price.
        Assert.DoesNotContain("alpha", game.Row("Content_2", "La Liga 2016-17"));
    }

    /// <summary>Each side's markers on the score bar, left then right.</summary>
    private static string[] KickMarkers(Game game)
    {
        // The text before RightHolder counts as the left side and the rest as the right; GreenKick
        // and RedKick are counted as substrings of the printed lines.
        return game.Show("TopMenu(Clone)").Split("RightHolder")
            .Select(side => Regex.Matches(side, "GreenKick").Count + " green " + Regex.Matches(side, "RedKick").Count + " red").ToArray();
    }

    [Fact]
    public void TheDefaultTeamsLeaguesAreOfferedAndItsSimulatedSeasonOpensAtItsLastRound()
    {
        var file = Path.Combine(System.AppContext.BaseDirectory, "Resources", "Data", "team_default.txt");
        // The file is written next to the test binaries before the Game is built, and the finally
        // block empties it again so later tests run without a default team.
        File.WriteAllText(file, "ars");
        try
        {
            var game = new Game();
            game.Do("click TournamentSimBtn", "click HeaderBtn_2", "click Premier League 2016-17", "click NextBtn", "wait 2");
            var arsenal = game.Row("Figures(Clone)/TableHolder", "Arsenal");
            var played = Regex.Matches(arsenal, "(Win|Draw|Lose)Txt  \"(\\d+)\"").Sum(m => int.Parse(m.Groups[2].Value));
            // The win, draw and lose counts in Arsenal's row add up to its matches played; 37
            // means the simulated season opens with one round left.
            Assert.Equal(37, played);

            // La Liga's required Premier League is not offered to a Real Madrid edition: the coins decide.
            File.WriteAllText(file, "rma\n"); // as an editor saves it, with a line break
            // A new Game reads the file again; the trailing line break must not stop the team from
            // being recognised.
            game = new Game();
            game.Do("click HeaderBtn_2");
            Assert.Contains("RequiredCoin  \"200\"", game.Row("Content_2", "La Liga 2016-17"));
        }
        finally
        {
            File.WriteAllText(file, string.Empty);
        }
    }

    /// <summary>
    /// Runs once for a tournament and once for a season, each with the panel it resumes at and the
    /// home list it sits in.
    /// </summary>
    [Theory]
    [InlineData("Euro 2016", "Switzerland", "GroupStage(Clone)", "Content_1")]
    [InlineData("Premier League 2016-17", "Arsenal", "Figures(Clone)", "Content_2")]
    public void LeavingWithSaveResumesAndQuittingDeletesTheSave(string league, string team, string panel, string list)
    {
        var game = new Game();
        // Content_2 is on the second tab, so that tab is opened first.
        if (list == "Content_2") game.Do("click HeaderBtn_2");
        game.Do("click " + league, "click NextBtn", "wait 2", "click " + team, "click NextBtn", "wait 2");
        game.PlayMatch();
        game.Do("click NextBtn", "wait 1");
        var played = game.Show(panel);
        game.Do("click BackBtn", "wait 0.3", "click SaveQuitBtn", "wait 3");
        // Leaving with a save makes the home row show a progress slider.
        Assert.Contains("ProgressSlider", game.Row(list, league));

        var again = new Game(game.DataPath);
        if (list == "Content_2") again.Do("click HeaderBtn_2");
        again.Do("click " + league, "click NextBtn", "wait 2");
        // A second Game on the same DataPath reads the save, so the league reopens at the panel it
        // was left at, printed exactly as before.
        Assert.Equal(played, again.Show(panel));
        again.Do("click BackBtn", "wait 0.3", "click QuitBtn", "wait 3");
        // Quitting drops the save, and the row loses its progress bar.
        Assert.DoesNotContain("ProgressBarArea", again.Row(list, league));
    }

    [Fact]
    public void TheCustomLeagueEditorCreatesEditsAndDeletes()
    {
        var game = new Game();
        game.Do("click HeaderBtn_2", "click CreateCustomLeagueBtn_SRR", "wait 1", "click NextBtn");
        // NextBtn does nothing before a name and the teams are set, so no popup appears.
        Assert.StartsWith("Nothing", game.Show("PopupHolder/Popup"));
        game.Do("type LeagueNameTxt = Cup One", "click RandomBtn");
        Assert.Contains("\"Selected teams: 20/20\"", game.Show("CustomInfoLbl_1"));
        game.Do("click NextBtn", "wait 0.3", "click YesBtn", "wait 0.5");
        // Confirming without enough coins fails with the message.
        Assert.Contains("\"Not enough coins.\"", game.Show("MessageHolder"));

        game.Do("type AddCoinInput = 600", "click AddCoinBtn", "click NextBtn", "wait 0.3", "click YesBtn", "wait 3");
        Assert.Contains("EditBtn", game.Row("Content_2", "Cup One"));
        // Starting from no coins, 600 added and 100 left means the new league cost 500.
        Assert.Equal("CoinLabel  \"100\"", game.Coins());

        game.Do("click Cup One/EditBtn", "wait 1", "type LeagueNameTxt = Cup Two", "click NextBtn", "wait 0.3");
        Assert.Contains("\"Cup Two saved.\"", game.Show("MessageHolder"));
        // Content/Name resolves to the first Name under the first active Content found depth
        // first, which is the first team, clicked through its row's button.
        game.Do("click BackBtn", "wait 3", "click Cup Two", "click NextBtn", "wait 2", "click Content/Name", "click NextBtn", "wait 2");
        game.PlayMatch();
        game.Do("click NextBtn", "wait 1", "click BackBtn", "wait 0.3", "click SaveQuitBtn", "wait 3");

        game.Do("click Cup Two/EditBtn", "wait 1");
        Assert.StartsWith("Nothing", game.Show("RandomBtn"));
        Assert.StartsWith("Nothing", game.Show("AvailableTeamsPnl"));
        // With progress saved, the editor offers no random fill and no team picker, and it shows
        // the 20 selected teams as dimmed buttons; splitting on the marker gives one more piece
        // than there are buttons.
        Assert.Equal(20, game.Show("SelectedTeamsHolder").Split("[button, dimmed]").Length - 1);
        game.Do("type LeagueNameTxt = Cup Three", "click NextBtn", "wait 0.3", "click BackBtn", "wait 3");
        // A rename alone keeps the saved progress.
        Assert.Contains("ProgressSlider", game.Row("Content_2", "Cup Three"));

        game.Do("click Cup Three", "click NextBtn", "wait 2", "click BackBtn", "wait 0.3", "click QuitBtn", "wait 3");
        game.Do("click Cup Three/EditBtn", "wait 1", "type LeagueNameTxt = Cup Four", "click NextBtn", "wait 0.3", "click BackBtn", "wait 3");
        // Quitting the tournament drops its progress, and a later rename does not bring the bar
        // back.
        Assert.DoesNotContain("ProgressBarArea", game.Row("Content_2", "Cup Four"));
        game.Do("click Cup Four", "click NextBtn", "wait 2");
        Assert.StartsWith("Team(Clone)", game.Show("Team(Clone)"));

        game.Do("click BackBtn", "wait 3", "click Cup Four/EditBtn", "wait 1", "click DeleteBtn", "wait 0.3", "click YesBtn", "wait 3");
        // DeleteBtn asks first; YesBtn removes the league from the list.
        Assert.DoesNotContain("Cup Four", game.Show("Content_2"));
    }

    [Fact]
    public void ACustomLeagueOpensForEditWithoutTheUsersTeamOnceTheCountryChanges()
    {
        var game = new Game();
        // The country is set on UserData directly before the league is made, with Germany then
        // picked by hand.
        App.UserData.Country.Value = "DE";
        game.Do("type AddCoinInput = 500", "click AddCoinBtn", "click HeaderBtn_2", "click CreateCustomLeagueBtn_SRR", "wait 1");
        game.Do("type LeagueNameTxt = Home Cup", "click AvailableTeamsHolder/Germany", "click RandomBtn", "click NextBtn", "wait 0.3", "click YesBtn", "wait 3");
        App.UserData.Country.Value = "FR";
        game.Do("click Home Cup/EditBtn", "wait 1");
        // After the country changes, the editor leaves Germany out, so 19 of the 20 teams remain.
        Assert.Contains("\"Selected teams: 19/20\"", game.Show("CustomInfoLbl_1"));
        Assert.DoesNotContain("Germany", game.Show("CustomLeague(Clone)"));

        // Running IEInit again on the single editor must not add a second set of filters.
        var editor = UnityEngine.Object.FindObjectsOfType<App.CustomLeaguePnlLoader_SRR>().Single();
        editor.StartCoroutine(editor.IEInit());
        game.Do("wait 1");
        Assert.Equal(2, editor.Filters.Count); // one per team file, on every init
    }

    [Fact]
    public void PopupsOpenWithTheirSoundAndClose()
    {
        var game = new Game();
        game.Do("click SettingsBtn", "wait 0.5");
        var settings = game.Show("PopupHolder");
        Assert.Contains("\"Music: ON\"", settings);
        Assert.DoesNotContain("ResumeBtn", settings);
        // Opening settings plays the popup sound once; outside a match, settings has no resume
        // button.
        Assert.Contains("Popup  sound played 1", game.Show("AudioManager"));
        game.Do("click MusicBtn", "click SoundBtn", "click GuideBtn", "wait 0.5");
        var popups = game.Show("PopupHolder");
        Assert.Contains("\"Sound: OFF\"", popups);
        Assert.Contains("\"Swipe toward the goal to shoot.\"", popups);
        // Muting leaves the count at 1 and marks the source muted, since AudioSource.Play counts
        // only while unmuted.
        Assert.Contains("Popup  sound played 1 (muted)", game.Show("AudioManager"));
        Assert.Contains("Music  sound played 0 (muted)", game.Show("AudioManager"));
        game.Do("click PopupHolderBtn", "wait 0.5");
        // Clicking the backdrop closes every popup, so only the holder's own line is printed.
        Assert.Equal("PopupHolder", game.Show("PopupHolder").Trim());

        game.Do("click SoundBtn", "click World Cup 2010", "wait 2.5");
        // Partway through its fade, the message's CanvasGroup alpha is below 1, which Describe
        // prints.
        Assert.Contains("alpha 0.", game.Show("MessageHolder"));
        game.Do("wait 1");
        Assert.Equal("MessageHolder", game.Show("MessageHolder").Trim());
    }

    [Fact]
    public void TheMatchPausesInSettingsAndPaysAgainForOneWatchedVideo()
    {
        var game = new Game();
        game.Do("click Euro 2016", "click NextBtn", "wait 2", "click Switzerland", "click NextBtn", "wait 2", "click NextBtn", "wait 0.5");
        // Opening settings during the match offers a resume button.
        game.Do("click SettingsBtn", "wait 2");
        Assert.Contains("ResumeBtn  [button]", game.Show("PopupHolder"));
        game.Do("click QuitBtn", "wait 0.2");
        Assert.Contains("\"QUIT\"", game.Show("PopupHolder"));
        game.Do("wait 4");
        // Quitting the match from settings leaves its score empty on the group stage.
        Assert.Contains("GoalA  \"\"", game.Show("GroupStage(Clone)/MatchesHolder"));

        game.Do("click MatchSimBtn", "click AlwaysWin", "click NextBtn", "wait 0.2", "click NextBtn", "wait 5", "click WatchVideoBtn");
        Assert.Contains("WatchVideoBtn  [button]", game.Show("PopupHolder"));
        var coins = int.Parse(game.Show("Popup/CoinTxt").Split('"')[1]);
        game.Do("click IOVSBtn", "click WatchVideoBtn");
        Assert.StartsWith("Nothing", game.Show("WatchVideoBtn"));
        // With IOVSBtn switched on, watching the video pays the match's coins a second time and
        // removes the button; starting from no coins, the label shows twice the popup's CoinTxt.
        Assert.Equal("CoinLabel  \"" + 2 * coins + "\"", game.Coins());
    }

    [Fact]
    public void TheTestPanelSwitchesResultsAndAddsCoins()
    {
        var game = new Game();
        // The match simulation's choices are hidden until MatchSimBtn is switched on.
        Assert.DoesNotContain("AlwaysWin", game.Show("TestPnl"));
        foreach (var (button, text) in new[] { ("TournamentSimBtn", "TournamentSimTxt"), ("MatchSimBtn", "MatchSimTxt"), ("IKNSBtn", "IKNSText"), ("IOVSBtn", "IOVSText"), ("IESBtn", "IESText") })
        {
            // Each switch reads NO at first and YES after one click.
            Assert.EndsWith("NO\"", game.Show(text).Trim());
            game.Do("click " + button);
            Assert.EndsWith("YES\"", game.Show(text).Trim());
        }

        Assert.Contains("MatchSimPnl\n    AlwaysWin  [ ]", game.Show("TestPnl"));
        game.Do("click AlwaysDraw", "click AlwaysLose", "click None", "click None");
        Assert.Contains("None  [x]", game.Show("TestPnl"));
        // Click leaves an on toggle on when its group forbids switching off, so None stays on
        // after its second click, and AlwaysLose, switched off along the way, stays off.
        Assert.False((bool)App.Settings.Local.Sim.IsUserAlwaysLose.Value);
        game.Do("click OtherResult", "type OtherResultMine = 4", "type OtherResultOppo = 2", "click OtherResultSaveBtn");
        game.Do("type AddCoinInput = 75", "click AddCoinBtn");
        Assert.Equal("CoinLabel  \"75\"", game.Coins());
        // Run with empty input executes no command and only saves PlayerPrefs, which the next Game
        // reads back.
        game.Player.Run(new StringReader(string.Empty));

        var again = new Game(game.DataPath);
        var panel = again.Show("TestPnl");
        Assert.Contains("OtherResult  [x]", panel);
        Assert.Contains("OtherResultMine  input \"4\"", panel);
        Assert.Contains("AlwaysDraw  [ ]", panel);
        Assert.Equal("CoinLabel  \"75\"", again.Coins());
        again.Do("click MatchSimBtn");
        // Switching match simulation off hides its choices again, custom result included.
        Assert.DoesNotContain("OtherResult", again.Show("TestPnl"));
    }

    [Fact]
    public void TheCrossPromoOverlayShowsSingleAndMultiPromosAndOpensTheirUrl()
    {
        var game = new Game();
        var png = new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 64, 0, 0, 0, 32 };
        Directory.CreateDirectory(game.DataPath);
        // The bytes are written as a.png under the data path, for the promo to load through a file
        // URL.
        File.WriteAllBytes(Path.Combine(game.DataPath, "a.png"), png);
        var items = "[{\"Name\":\"Goal Rush\",\"ImageUrl\":\"file://" + game.DataPath + "/a.png\",\"AndroidPromoUrl\":\"https://example.com/rush\",\"Rate\":3.5}]";
        var overlay = CrossPromoPopup.OverlayManager.Instance;

        CrossPromoPopup.CrossPromoUtil.StorePromoSettings(Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Hashtable>("{\"is_cross_promo_enable\":false}"));
        // Storing the settings copies the enable flag from the table into CrossPromoSettings.
        Assert.False((bool)CrossPromoPopup.CrossPromoSettings.IsCrossPromoEnable.Value);

        // Even with cross promotion disabled, starting IELoad directly still shows the popup.
        overlay.StartCoroutine(overlay.IELoad(items, CrossPromoPopup.OverlayManager.PromoType.Single));
        game.Do("wait 1.5");
        var single = game.Show("OverlayCanvas");
        Assert.Contains("MyImage  image 64x32", single);
        Assert.Contains("Star4  image none #FFFFFF fill 0.50", single);
        // The sprite has no name, so Describe prints its texture size; a rate of 3.5 fills stars
        // one to three, fills Star4 to 0.50 and leaves Star5 at alpha 0.
        Assert.Contains("Star5  image none #FFFFFF  alpha 0.00", single);
        // The text that Do returns includes what the click printed, here the link the button
        // opens.
        Assert.Contains("OpenURL https://example.com/rush", game.Do("click PopupPromoSingle(Clone)/MyButton"));
        game.Do("click OverlayCanvas/CloseButton", "wait 0.5");
        // Closing removes the single promo popup from the overlay.
        Assert.DoesNotContain("PopupPromo", game.Show("OverlayCanvas"));

        overlay.StartCoroutine(overlay.IELoad(items, CrossPromoPopup.OverlayManager.PromoType.Multiple));
        game.Do("wait 1");
        Assert.Contains("Name  \"Goal Rush\"", game.Show("OverlayCanvas"));
        // The multiple layout lists the item by name, and clicking that name opens the same link.
        Assert.Contains("OpenURL https://example.com/rush", game.Do("click Goal Rush"));
    }
}
