/*
 * Runs the game's flow as a chain of coroutines. Start opens with SMLoading, and each state
 * coroutine opens its panel from a template. It then polls the Next and Back flags once a frame
 * until _cSM changes, tears its panel down and calls FSM, which starts the coroutine named after
 * the new state. EventManager handlers and the league helpers change _cSM and the flags
 * _isLeagueEnded and _isAllStarPending, and a state's loop reads them on its next pass. The league
 * work goes through MySGKManager or MySRRManager, whichever CurGameMode picks.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace App
{
    /// <summary>
    /// Starts the game and moves the player between its panels: a state machine in the style of
    /// HomePnlLoader's, whose states instantiate their panel into the canvas on entry and destroy
    /// it on exit.
    /// </summary>
    public class ControlCenter : MonoBehaviour
    {
        public enum GameMode
        {
            Undecided,
            SGK,
            SRR
        }

        public SGKManager MySGKManager;
        public SRRManager MySRRManager;

        [Header("Panels")]
        public GameObject LoadingPnl;
        public GameObject HomePnl;
        public GameObject TeamPnl;
        public GameObject SGKGroupStagePnl;
        public GameObject SGKKnockoutStagePnl;
        public GameObject SRRFiguresPnl;
        public GameObject MatchPnl;
        public GameObject CustomLeaguePnl;

        [Header("Buttons")]
        public Button NextBtn;
        public Button BackBtn;
        public Button SettingsBtn;

        public GameMode CurGameMode { get; set; }
        /// <summary>
        /// CurGameMode is reset to this after loading and on every return Home; nothing in this
        /// class assigns it.
        /// </summary>
        public GameMode DefaultGameMode { get; set; }

        private static ControlCenter _myInstance;

        public static ControlCenter Instance
        {
            get
            {
                if (_myInstance == null)
                {
                    _myInstance = FindObjectOfType(typeof(ControlCenter)) as ControlCenter;
                }
                return _myInstance;
            }
        }

        /// <summary>
        /// Set by the button listeners, read and cleared by TakeNext and TakeBack, and cleared
        /// again by FSM, so a click made while one state tears down is not taken by the next state.
        /// </summary>
        private bool _flagNext;
        private bool _flagBack;
        /// <summary>
        /// When set, SMHome destroys and rebuilds the home panel; GoHome and BackToPreviousSM set
        /// it, and SMHome clears it.
        /// </summary>
        private bool _isReload;
        /// <summary>
        /// Set by the league-complete and failed-stage handlers; the next Next in the league or
        /// match state then quits the league.
        /// </summary>
        private bool _isLeagueEnded;
        /// <summary>
        /// Set with _isLeagueEnded after an SGK cup win, so the Next after the final match loads
        /// the all-star match before the league ends.
        /// </summary>
        private bool _isAllStarPending;
        /// <summary>
        /// Held across states so that the home panel survives while the custom league editor is
        /// open above it.
        /// </summary>
        private HomePnlLoader _home;

        private void OnEnable()
        {
            EventManager.SelectEditMode += OnSelectEditMode;
            EventManager.Resume += OnResume;
            EventManager.SGK.CompleteLeague += OnSGKCompleteLeague;
            EventManager.SGK.FailedToAdvanceStage += OnSGKFailedToAdvanceStage;
            EventManager.SRR.CompleteLeague += OnSRRCompleteLeague;
        }

        private void OnDisable()
        {
            EventManager.SelectEditMode -= OnSelectEditMode;
            EventManager.Resume -= OnResume;
            EventManager.SGK.CompleteLeague -= OnSGKCompleteLeague;
            EventManager.SGK.FailedToAdvanceStage -= OnSGKFailedToAdvanceStage;
            EventManager.SRR.CompleteLeague -= OnSRRCompleteLeague;
        }

        private void Start()
        {
            // The listeners only raise flags; the running state coroutine acts on them the next
            // time it polls.
            NextBtn.onClick.AddListener(() => { _flagNext = true; });
            BackBtn.onClick.AddListener(() => { _flagBack = true; });
            SettingsBtn.onClick.AddListener(() =>
            {
                // Settings opened during a match pause the game by setting timeScale to 0;
                // OnResume, on EventManager.Resume, sets it back to 1.
                bool isInGame = _cSM == SMState.SMMatch;
                PopupUtils.LoadSettings(isInGame);
                if (isInGame)
                {
                    Time.timeScale = 0f;
                }
            });

            _cSM = SMState.SMLoading;
            FSM();
        }

        private void Update()
        {
            // An open popup covers the screen, so the canvas buttons wait until it is closed.
            bool isFree = CanvasManager.Instance.PopupHolder.childCount == 0;
            NextBtn.interactable = BackBtn.interactable = SettingsBtn.interactable = isFree;
        }

        /// <summary>
        /// The manager's enumerator is returned unstarted, so the caller must run it with
        /// StartCoroutine.
        /// </summary>
        public IEnumerator IEInitSGKManager()
        {
            return MySGKManager.IEInitData();
        }

        public IEnumerator IEInitSRRManager()
        {
            return MySRRManager.IEInitData();
        }

        #region FSM
        public enum SMState
        {
            SMLoading,
            SMHome,
            SMTeam,
            SMLeague,
            SMMatch,
            SMCustomLeague
        }

        private SMState _cSM;
        private SMState _previousSM;

        public SMState CSM { get { return _cSM; } }

        /// <summary>
        /// Starts the coroutine named after the state, as HomePnlLoader.FSM does.
        /// </summary>
        public void FSM()
        {
            Debug.LogTrace("[FSM] Start current state " + _cSM, this);
            // Stale clicks are dropped here, before the new state starts polling.
            _flagNext = _flagBack = false;
            // StartCoroutine with a string runs the method of exactly that name, so each SMState
            // member needs a private IEnumerator of the same name; renaming either side breaks the
            // dispatch.
            StartCoroutine(_cSM.ToString());
        }

        private IEnumerator SMLoading()
        {
            LoadingPnlLoader loading = Open<LoadingPnlLoader>(LoadingPnl);
            yield return StartCoroutine(loading.IEInit());
            // The loading panel is destroyed without an exit coroutine, unlike Home and Team.
            Destroy(loading.gameObject);

            CurGameMode = DefaultGameMode;
            _cSM = SMState.SMHome;
            FSM();
        }

        /// <summary>
        /// Home stays beneath the custom league editor, and is built again when it returns with a
        /// reload, since HomePnlLoader.IEInit adds its rows each time it runs.
        /// </summary>
        private IEnumerator SMHome()
        {
            // Home is built on the first visit and on any return with a reload; a return from the
            // editor without a reload reuses _home as it is.
            if (_home == null || _isReload)
            {
                if (_home != null)
                {
                    Destroy(_home.gameObject);
                }
                _isReload = false;
                _home = Open<HomePnlLoader>(HomePnl);
                yield return StartCoroutine(_home.IEInit());
            }

            while (_cSM == SMState.SMHome)
            {
                if (TakeNext())
                {
                    // IEStartLeague may set _cSM to Team or League, which ends this loop.
                    yield return StartCoroutine(IEStartLeague());
                }
                yield return null;
            }

            // Only a move to the custom league editor keeps home alive; every other exit runs its
            // IEExit and destroys it.
            if (_cSM != SMState.SMCustomLeague)
            {
                yield return StartCoroutine(_home.IEExit());
                Destroy(_home.gameObject);
                _home = null;
            }
            FSM();
        }

        private IEnumerator SMTeam()
        {
            TeamPnlLoader team = Open<TeamPnlLoader>(TeamPnl);
            yield return StartCoroutine(team.IEInit());

            while (_cSM == SMState.SMTeam)
            {
                if (TakeBack())
                {
                    GoHome();
                }
                else if (TakeNext() && team.MySelectionGroupItemLoader != null)
                {
                    yield return StartCoroutine(IEStartNewLeague());
                }
                yield return null;
            }

            yield return StartCoroutine(team.IEExit());
            Destroy(team.gameObject);
            FSM();
        }

        private IEnumerator SMLeague()
        {
            GameObject panel;
            // SRR shows the figures table; SGK shows the group stage while CurStage is Group and
            // the knockout panel after it.
            if (CurGameMode == GameMode.SRR)
            {
                SRRFiguresLoader figures = Open<SRRFiguresLoader>(SRRFiguresPnl);
                panel = figures.gameObject;
                yield return StartCoroutine(figures.IEInit());
            }
            else if (MySGKManager.CurStage == SGKManager.Stage.Group)
            {
                SGKGroupStageLoader group = Open<SGKGroupStageLoader>(SGKGroupStagePnl);
                panel = group.gameObject;
                yield return StartCoroutine(group.IEInit());
            }
            else
            {
                SGKKnockoutStageLoader knockout = Open<SGKKnockoutStageLoader>(SGKKnockoutStagePnl);
                panel = knockout.gameObject;
                yield return StartCoroutine(knockout.IEInit());
            }

            while (_cSM == SMState.SMLeague)
            {
                if (TakeNext())
                {
                    if (_isLeagueEnded)
                    {
                        QuitLeague();
                    }
                    else
                    {
                        // A new SRR round is set when there is none yet or the current one is
                        // done, so the match that follows is always from an unfinished round.
                        if (CurGameMode == GameMode.SRR && (MySRRManager.CurRound == null || MySRRManager.CurRound.IsDone))
                        {
                            MySRRManager.SetRound();
                        }
                        _cSM = SMState.SMMatch;
                    }
                }
                else if (TakeBack())
                {
                    // Back asks for confirmation in SaveQuit mode; what happens on confirm is left
                    // to that popup.
                    PopupUtils.LoadConfirmExitLeague(PopupConfirmExitLeague.InitMode.SaveQuit, LanguageManager.Instance.CurModel.MsgConfirm_ExitLeague);
                }
                yield return null;
            }

            // The league panel has no exit coroutine and is destroyed straight away.
            Destroy(panel);
            FSM();
        }

        /// <summary>
        /// This code holds no shoot-out gameplay: Next plays the user's match as a simulated one,
        /// the next Next leaves it (or sets up the all-star match after a won cup).
        /// </summary>
        private IEnumerator SMMatch()
        {
            TopMenuLoader topMenu = Open<TopMenuLoader>(MatchPnl);
            Match match = CurGameMode == GameMode.SGK ? MySGKManager.CurMatch : MySRRManager.CurMatch;
            topMenu.Init(match.TeamA.Id, match.TeamB.Id);
            bool isPlayed = false;

            while (_cSM == SMState.SMMatch)
            {
                if (TakeNext())
                {
                    if (!isPlayed)
                    {
                        isPlayed = true;
                        PlayMatch(match, topMenu);
                        // The all-star match is played and scored but does not update the league.
                        if (!match.TeamB.IsAllStar)
                        {
                            yield return StartCoroutine(IEUpdateLeague());
                        }
                    }
                    else if (_isAllStarPending)
                    {
                        _isAllStarPending = false;
                        isPlayed = false;
                        match = MySGKManager.CurMatch;
                        topMenu.Init(match.TeamA.Id, match.TeamB.Id);
                    }
                    else if (_isLeagueEnded)
                    {
                        QuitLeague();
                    }
                    else
                    {
                        _cSM = SMState.SMLeague;
                    }
                }
                yield return null;
            }

            Destroy(topMenu.gameObject);
            FSM();
        }

        private IEnumerator SMCustomLeague()
        {
            CustomLeaguePnlLoader_SRR custom = Open<CustomLeaguePnlLoader_SRR>(CustomLeaguePnl);
            EventManager.CanvasEvent.Lock();
            yield return StartCoroutine(custom.IEInit());

            while (_cSM == SMState.SMCustomLeague)
            {
                // The save coroutine runs on the custom panel itself, so it stops if that panel is
                // destroyed.
                if (TakeNext() && custom.CanSave)
                {
                    custom.StartCoroutine(custom.IEConfirmSave());
                }
                else if (TakeBack() || custom.IsDeleted)
                {
                    BackToPreviousSM(true);
                }
                yield return null;
            }

            yield return StartCoroutine(custom.IEExit());
            Destroy(custom.gameObject);
            FSM();
        }

        /// <summary>
        /// _previousSM is only set by OnSelectEditMode, which records Home, so this returns to
        /// Home.
        /// </summary>
        public void BackToPreviousSM(bool isReload)
        {
            _isReload = isReload;
            _cSM = _previousSM;
        }

        /// <summary>
        /// Ends every open state and goes Home; the league's save is kept.
        /// </summary>
        public void CleanSMs()
        {
            GoHome();
        }

        public void QuitLeague()
        {
            // The save is deleted before going Home, so the league cannot be resumed.
            EventManager.DeleteSaveGame();
            GoHome();
        }

        public void QuitMatch()
        {
            // The popup is unloaded and the quit result shown; setting the state lets SMMatch's
            // loop end on its next frame and destroy the top menu.
            EventManager.UnloadPopup();
            EffectUtils.LoadShootResult(EffectShootResultLoader.TextType.IsQuit);
            _cSM = SMState.SMLeague;
        }

        /// <summary>
        /// No video-ad service is rebuilt: with the test panel's simulated offer video on, the video
        /// counts as watched and pays the last match's coins again; otherwise none is offered.
        /// </summary>
        public bool ShowOfferVideo()
        {
            if (!(bool)Settings.Local.Sim.IsOfferVideo.Value)
            {
                return false;
            }

            // The last match's coins are paid again; a 3-goal match set LastCoin to 30, so the
            // video adds another 30.
            EventManager.IncreaseCoin(ProfileManager.Instance.LastCoin);
            return true;
        }
        #endregion

        private T Open<T>(GameObject prefab) where T : Component
        {
            GameObject obj = Instantiate(prefab);
            // The panel goes first among the canvas's children, so it is drawn behind them,
            // beneath TestPnl and the popup holder.
            obj.transform.SetParent(CanvasManager.Instance.transform, false);
            obj.transform.SetAsFirstSibling();
            return obj.GetComponent<T>();
        }

        private bool TakeNext()
        {
            // Read-and-clear, so a single click acts only once.
            bool flag = _flagNext;
            _flagNext = false;
            return flag;
        }

        private bool TakeBack()
        {
            bool flag = _flagBack;
            _flagBack = false;
            return flag;
        }

        /// <summary>
        /// Going Home also gives both managers a fresh start, as the scene that holds them would on
        /// a reload: their stage, rounds and matches belong to the league just left.
        /// </summary>
        private void GoHome()
        {
            // BackToHome is raised before the fields are reset.
            EventManager.BackToHome();
            CurGameMode = DefaultGameMode;
            _isReload = true;
            _isLeagueEnded = _isAllStarPending = false;

            // Destroying a component takes effect at the end of the frame, while the new manager
            // is added and referenced at once, so later code here already sees the fresh one.
            Destroy(MySGKManager);
            MySGKManager = MySGKManager.gameObject.AddComponent<SGKManager>();
            Destroy(MySRRManager);
            MySRRManager = MySRRManager.gameObject.AddComponent<SRRManager>();

            _cSM = SMState.SMHome;
        }

        private IEnumerator IEStartLeague()
        {
            // An SGK league with a save is restored and entered; without one, its teams are put
            // into groups and the player picks a team first.
            if (CurGameMode == GameMode.SGK && MySGKManager.CurLeague != null)
            {
                if (MySGKManager.CurLeague.HasSavedData())
                {
                    yield return StartCoroutine(MySGKManager.IEInitLeagueBySavedData());
                    yield return StartCoroutine(IEEnterLeague());
                }
                else
                {
                    MySGKManager.SetTeamToGroups();
                    _cSM = SMState.SMTeam;
                }
            }
            else if (CurGameMode == GameMode.SRR && MySRRManager.CurLeague != null)
            {
                if (MySRRManager.CurLeague.HasSavedData())
                {
                    yield return StartCoroutine(MySRRManager.IEInitLeagueBySavedData());
                    yield return StartCoroutine(IEEnterLeague());
                }
                else if (!string.IsNullOrEmpty(MySRRManager.CurTeamId))
                {
                    yield return StartCoroutine(IEStartNewLeague());
                }
                else
                {
                    _cSM = SMState.SMTeam;
                }
            }
        }

        private IEnumerator IEStartNewLeague()
        {
            if (CurGameMode == GameMode.SGK)
            {
                MySGKManager.Init();
            }
            else
            {
                // A default team skips the team panel, so its league starts on that team.
                if (!string.IsNullOrEmpty(MySRRManager.CurTeamId))
                {
                    yield return StartCoroutine(MySRRManager.IEInitLeagueByDefaultTeam());
                }
                else
                {
                    MySRRManager.InitLeagueByDefault();
                    MySRRManager.InitRounds();
                    MySRRManager.SetMyTeam();
                }
                // The test panel's league simulation is applied once the SRR league and its rounds
                // exist.
                if ((bool)Settings.Local.Sim.IsLeagueSimulated.Value)
                {
                    AppUtils.SimulateSRRLeague(MySRRManager.CurLeague);
                }
            }
            yield return StartCoroutine(IEEnterLeague());
        }

        private IEnumerator IEEnterLeague()
        {
            // The league is updated before the state changes, so the league panel opens on current
            // data.
            yield return StartCoroutine(IEUpdateLeague());
            _cSM = SMState.SMLeague;
        }

        /// <summary>
        /// Runs the manager's update, and moves SGK on to the next stage it has reached; the next SRR
        /// round is set when Next leaves the round just shown.
        /// </summary>
        private IEnumerator IEUpdateLeague()
        {
            if (CurGameMode == GameMode.SGK)
            {
                yield return StartCoroutine(MySGKManager.IEUpdate());
                // When the update reaches the end of a stage, the manager advances and updates
                // once more, so the new stage's matches exist before the panel shows them.
                if (MySGKManager.FlagAdvanceToNextStage)
                {
                    MySGKManager.FlagAdvanceToNextStage = false;
                    MySGKManager.AdvanceNextStage();
                    yield return StartCoroutine(MySGKManager.IEUpdate());
                }
            }
            else
            {
                yield return StartCoroutine(MySRRManager.IEUpdate());
            }
        }

        private void PlayMatch(Match match, TopMenuLoader topMenu)
        {
            AppUtils.SimulateMatch(match);
            // At least five kicks are shown. With goals 3 and 7 there are 7 kicks: the left side
            // scores on kicks 0 to 2 and misses 3 to 6, and the right side scores on all 7.
            int kicks = Mathf.Max(5, Mathf.Max(match.GoalA, match.GoalB));
            for (int i = 0; i < kicks; i++)
            {
                topMenu.UpdateGoal(TopMenuLoader.Position.Left, i < match.GoalA);
                topMenu.UpdateGoal(TopMenuLoader.Position.Right, i < match.GoalB);
            }

            // TeamB counts as the player's whenever TeamA is not marked IsMine.
            int mine = match.TeamA.IsMine ? match.GoalA : match.GoalB;
            int theirs = match.TeamA.IsMine ? match.GoalB : match.GoalA;
            LanguageModel text = LanguageManager.Instance.CurModel;
            EffectShootResultLoader.TextType result = EffectShootResultLoader.TextType.IsDraw;
            string status = text.EffectText_Draw;
            if (mine > theirs)
            {
                result = EffectShootResultLoader.TextType.IsWon;
                status = text.EffectText_Win;
            }
            else if (mine < theirs)
            {
                result = EffectShootResultLoader.TextType.IsLose;
                status = text.EffectText_Lose;
            }
            EffectUtils.LoadShootResult(result);

            ProfileManager profileManager = ProfileManager.Instance;
            profileManager.LastGoalCount = mine;
            // With 3 goals to 7 and the player on the left: 7 kicks, 4 misses, 0 saves, and
            // LastCoin is 30 at 10 coins a goal.
            profileManager.LastMissCount = kicks - mine;
            profileManager.LastSaveCount = kicks - theirs;
            profileManager.LastCoin = 10 * mine;
            EventManager.IncreaseCoin(profileManager.LastCoin);
            EffectUtils.IncreaseCoin_InGame(profileManager.LastCoin.ToString());

            Profile profile = profileManager.MyProfile;
            // Every simulated match counts as both played and finished.
            profile.TotalMatch++;
            profile.TotalMatch_Finished++;
            profile.TotalShoot += profileManager.LastGoalCount + profileManager.LastMissCount;
            profile.TotalGoal += profileManager.LastGoalCount;
            profile.TotalMiss += profileManager.LastMissCount;
            profile.TotalSave += profileManager.LastSaveCount;

            PopupUtils.LoadEndMatch(status);
        }

        private void OnSelectEditMode()
        {
            // Edit mode is entered only from Home; the event is ignored in any other state.
            if (_cSM == SMState.SMHome)
            {
                _previousSM = _cSM;
                _cSM = SMState.SMCustomLeague;
            }
        }

        private void OnResume()
        {
            Time.timeScale = 1f;
        }

        private void OnSGKCompleteLeague()
        {
            // An SGK cup win always pays 100 coins and records first place before the all-star
            // match is set up.
            ProfileManager.Instance.MyProfile.AchieveLeague(1);
            EventManager.IncreaseCoin(100);
            PopupUtils.LoadEndLeague(100, 1);
            MySGKManager.SetupAllStarMatch();
            _isAllStarPending = _isLeagueEnded = true;
        }

        /// <summary>
        /// The place is the round's last one: in a knockout round, one more than its matches; after
        /// the groups, one more than the teams that go on: the top two of each group and the
        /// third-placed teams taken for the playoffs.
        /// </summary>
        private void OnSGKFailedToAdvanceStage()
        {
            // For example, 12 direct qualifiers plus 4 playoff teams give place 17 after the
            // groups, and a knockout round of 4 matches gives place 5.
            int place = MySGKManager.CurStage == SGKManager.Stage.Group
                ? MySGKManager.CurLeague.GetAllTeams().Count(x => x.IsQualified && !x.IsPlayoff) + MySGKManager.PlayoffTeamCount + 1
                : MySGKManager.CurMatches.Count + 1;
            PopupUtils.LoadEndLeague(0, place);
            _isLeagueEnded = true;
        }

        private void OnSRRCompleteLeague(int position)
        {
            // Only first place pays 100 coins and records the achievement; any other position
            // shows the end popup with 0 coins.
            int coin = 0;
            if (position == 1)
            {
                coin = 100;
                ProfileManager.Instance.MyProfile.AchieveLeague(1);
                EventManager.IncreaseCoin(coin);
            }
            PopupUtils.LoadEndLeague(coin, position);
            _isLeagueEnded = true;
        }
    }
}
