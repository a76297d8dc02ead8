/*
 * Builds and slides in a home panel listing leagues under two tabs, filling Holder_1 with SGK
 * chapters or league rows and Holder_2 with SRR leagues and custom leagues. Awake records the Top
 * and Mid target positions, so it must run before IEInit or IEExit. IEInit locks canvas events,
 * fills the lists for the current game mode, restores the last tab from Vars.LastHomePnlSM, starts
 * the state machine and animates the panels in. Header buttons drive the state machine by writing
 * _cSM, while league and chapter rows call back into SelectLeagueItem and ToggleChapter to keep
 * the current selection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

using UnityEngine.UI;

namespace App
{
  public class HomePnlLoader : MonoBehaviour
  {
    /// <summary>
    /// Templates cloned for every chapter and league row; IEInit activates them while cloning so
    /// the clones start active, then deactivates the templates again.
    /// </summary>
    public GameObject ChapterPrefab;
    public GameObject LeagueItemPrefab;

    public RectTransform Top;
    /// <summary>
    /// Top slides between an off-screen start at y = 600 and the position it was placed at in the
    /// scene.
    /// </summary>
    private Vector2 _startTopPos;
    private Vector2 _endTopPos;

    public RectTransform Mid;
    /// <summary>
    /// Mid starts shifted to x = 800 and slides back to its scene position, _desMidPos.
    /// </summary>
    private Vector2 _defMidPos;
    private Vector2 _desMidPos;

    public Transform Tabs;
    public GameObject Tabs_Line;
    public Button HeaderBtn_1;
    public Image HeaderImg_1;
    public Button HeaderBtn_2;
    public Image HeaderImg_2;
    public Image HeaderLineImg;
    public Transform Content_1;
    public Transform Holder_1;

    public Button CreateCustomLeagueBtn_SGK;
    public Text CreateCustomLeagueBtn_RequiredCoinTxt_SGK;

    public Transform Content_2;
    public Transform Holder_2;

    public Button CreateCustomLeagueBtn_SRR;
    public Text CreateCustomLeagueBtn_RequiredCoinTxt_SRR;

    /// <summary>
    /// _curChapterLoader is the open chapter, null when none is open; _leagueItemLoader is the last
    /// selected row, kept so it can be unselected on the next pick.
    /// </summary>
    private ChapterLoader _curChapterLoader;
    private LeagueItemLoader _leagueItemLoader;
    
    private void Awake()
    {
      // The scene position is read before the panel is moved off, so it becomes the slide target
      // for IEInit and the return point for IEExit.
      _startTopPos = new Vector2(Top.anchoredPosition.x, 600f);
      _endTopPos = Top.anchoredPosition;
      Top.anchoredPosition = _startTopPos;

      _defMidPos = new Vector2(800f, Mid.anchoredPosition.y);
      _desMidPos = Mid.anchoredPosition;
      Mid.anchoredPosition = _defMidPos;

      // Both headers start grey; the active state coroutine turns its header Blue3 and greys it
      // again when leaving.
      HeaderImg_1.color = ColorPool.Instance.Grey;
      HeaderImg_2.color = ColorPool.Instance.Grey;
      HeaderLineImg.color = ColorPool.Instance.Blue3;

      // The buttons only write _cSM; the running state coroutine sees the change on its next frame
      // and hands over through FSM. Pressing the tab that is already active changes nothing.
      HeaderBtn_1.onClick.AddListener(() =>
      {
        _cSM = SMState.SMTournaments;
      });
      HeaderBtn_2.onClick.AddListener(() =>
      {
        _cSM = SMState.SMLeagues;
      });

      // SRR
      CreateCustomLeagueBtn_SRR.onClick.AddListener(() =>
      {
        EventManager.SelectEditMode();
      });

      // The SGK create button stays hidden, though IEInitCustomLeagues_SGK still fills in its coin
      // text.
      CreateCustomLeagueBtn_SGK.gameObject.SetActive(false);
    }

    public IEnumerator IEInit ()
    {
      // Hide the tabs until after initialization is done.
      Tabs.gameObject.SetActive(false);
      Tabs_Line.SetActive(false);
      // Both contents are shown while rows are built and hidden again afterwards; the state
      // machine then shows the selected one.
      Content_1.gameObject.SetActive(true);
      Content_2.gameObject.SetActive(true);

      // Show prefabs temporarily for initialization.
      ChapterPrefab.SetActive(true);
      LeagueItemPrefab.SetActive(true);

      // Canvas input stays locked through building and the slide-in, until the Unlock at the end.
      EventManager.CanvasEvent.Lock();

      // Each mode builds one list; Undecided builds both and reveals the tabs so the player can
      // switch between them.
      if (ControlCenter.Instance.CurGameMode == ControlCenter.GameMode.SGK)
      {
        // Init SGK tourney and league list.
        yield return StartCoroutine(IEInitSGK());
      }
      else if (ControlCenter.Instance.CurGameMode == ControlCenter.GameMode.SRR)
      {
        // Init SRR tourney and league list.
        yield return StartCoroutine(IEInitSRR());
      }
      else if (ControlCenter.Instance.CurGameMode == ControlCenter.GameMode.Undecided)
      {
        yield return StartCoroutine(IEInitSGK());

        yield return StartCoroutine(IEInitSRR());
        
        Tabs.gameObject.SetActive(true);
        Tabs_Line.SetActive(true);
      }

      Content_1.gameObject.SetActive(false);
      Content_2.gameObject.SetActive(false);

      ChapterPrefab.SetActive(false);
      LeagueItemPrefab.SetActive(false);

      // A saved tab name takes priority over the mode default, e.g. a stored "SMLeagues" reopens
      // the leagues tab even in SGK mode. Without one, SRR opens leagues and the other modes open
      // tournaments.
      if (!string.IsNullOrEmpty(Vars.LastHomePnlSM))
      {
        _cSM = LegacyUtils.ConvertStringToEnum<SMState>(Vars.LastHomePnlSM);
      }
      else
      {
        if (ControlCenter.Instance.CurGameMode == ControlCenter.GameMode.SGK)
        {
          _cSM = SMState.SMTournaments;
        }
        else if (ControlCenter.Instance.CurGameMode == ControlCenter.GameMode.SRR)
        {
          _cSM = SMState.SMLeagues;
        }
        else
        {
          _cSM = SMState.SMTournaments;
        }
      }
      
      // The state machine starts before the slide, so the chosen content is already visible while
      // the panels move in.
      FSM();

      // Top's tween runs alongside Mid's, and the coroutine waits only on Mid's before unlocking.
      StartCoroutine(CanvasManager.Instance.IEMoveObject(Top.gameObject, _endTopPos, 0f));
      yield return StartCoroutine(CanvasManager.Instance.IEMoveObject(Mid.gameObject, _desMidPos, 0f));

      EventManager.CanvasEvent.Unlock();
    }

    /// <summary>
    /// Reverses the IEInit slide by moving Top and Mid back to their start positions while canvas
    /// events are locked; the running state coroutine is left alone.
    /// </summary>
    public IEnumerator IEExit()
    {
      EventManager.CanvasEvent.Lock();

      StartCoroutine(CanvasManager.Instance.IEMoveObject(Top.gameObject, _startTopPos, 0f));
      yield return StartCoroutine(CanvasManager.Instance.IEMoveObject(Mid.gameObject, _defMidPos, 0f));

      EventManager.CanvasEvent.Unlock();
    }

    #region FSM
    /// <summary>
    /// The member names double as coroutine method names, because FSM starts the coroutine by the
    /// enum's string; renaming a member means renaming the matching method.
    /// </summary>
    public enum SMState
    {
      SMTournaments,
      SMLeagues,
    }

    private SMState _cSM;
    public SMState CSM { get { return _cSM; } }
    private bool _flagExitSMLoop;

    /// <summary>
    /// Starts the coroutine named after the current state and stores that name in
    /// Vars.LastHomePnlSM so a later IEInit reopens the same tab. Each state coroutine calls FSM
    /// again on exit, chaining one state coroutine after the next.
    /// </summary>
    public void FSM()
    {
      Debug.LogTrace("[FSM] Start current state " + _cSM, this);
      StartCoroutine(_cSM.ToString());
      Vars.LastHomePnlSM = _cSM.ToString();
    }

    /// <summary>
    /// Shows the tournaments content and polls _cSM each frame; once a header button changes it,
    /// hides the content, greys the header and hands over through FSM.
    /// </summary>
    private IEnumerator SMTournaments()
    {
      HeaderImg_1.color = ColorPool.Instance.Blue3;
      Content_1.gameObject.SetActive(true);
      while (_cSM == SMState.SMTournaments) yield return null;
      Content_1.gameObject.SetActive(false);
      HeaderImg_1.color = ColorPool.Instance.Grey;
      FSM();
    }
    /// <summary>
    /// Same pattern as SMTournaments, for the leagues content.
    /// </summary>
    private IEnumerator SMLeagues()
    {
      HeaderImg_2.color = ColorPool.Instance.Blue3;
      Content_2.gameObject.SetActive(true);
      while (_cSM == SMState.SMLeagues) yield return null;
      Content_2.gameObject.SetActive(false);
      HeaderImg_2.color = ColorPool.Instance.Grey;
      FSM();
    }
    #endregion

    #region SGK Init
    /// <summary>
    /// Waits for the SGK manager to load, sets each league's flags from the profile, builds the
    /// rows in Holder_1, then appends the custom leagues.
    /// </summary>
    private IEnumerator IEInitSGK()
    {
      yield return StartCoroutine(ControlCenter.Instance.IEInitSGKManager());

      // Unlock available leagues/chapters
      foreach (SGKLeague league in ControlCenter.Instance.MySGKManager.Leagues)
      {
        // Precedence: achieved sets all three flags; a bought unlock sets available and unlocked;
        // a league with no required cup and price 0 is free. Any other league keeps the flags it
        // already had.
        if (ProfileManager.Instance.MyProfile.AchievedLeaguesIds.Contains(league.Id))
        {
          league.IsAchieved = league.IsAvailable = league.IsUnlocked = true;
        }
        else if (ProfileManager.Instance.MyProfile.UnlockedLeaguesIds.Contains(league.Id))
        {
          league.IsAvailable = league.IsUnlocked = true;
        }
        else if (league.RequiredCup == string.Empty && league.Price == 0)
        {
          league.IsAvailable = league.IsUnlocked = true;
        }
      }
      
      // A second pass makes leagues with an achieved required cup available without unlocking
      // them, so such a row shows its price and must be bought.
      foreach (SGKLeague league in ControlCenter.Instance.MySGKManager.Leagues)
      {
        if (ControlCenter.Instance.MySGKManager.IsRequiredCupAchieved(league.RequiredCup))
        {
          league.IsAvailable = true;
        }
      }

      // With chapters enabled, each chapter becomes a ChapterLoader row and the first one built is
      // opened; otherwise every league of every chapter is listed flat, in chapter order.
      if ((bool)Settings.Local.IsChapterEnabled.Value)
      {
        int count = 1;
        foreach (SGKManager.SGKChapter chapter in ControlCenter.Instance.MySGKManager.Chapters)
        {
          GameObject chapterObj = Instantiate(ChapterPrefab);
          chapterObj.transform.SetParent(Holder_1, false);
          var chapterLoader = chapterObj.GetComponent<ChapterLoader>();
          yield return StartCoroutine(chapterLoader.IEInit(chapter, this));

          // count starts at 1, so ToggleChapter runs for the first chapter alone, and with no
          // chapter open yet it opens that one.
          if (count == 1)
          {
            ToggleChapter(chapterLoader);
          }
          count++;
          yield return null;
        }
      }
      else
      {
        foreach (SGKManager.SGKChapter chapter in ControlCenter.Instance.MySGKManager.Chapters)
        {
          foreach (string id in chapter.LeagueIds)
          {
            // An id with no matching league gives null, and the row then skips its SGK setup.
            SGKLeague league = ControlCenter.Instance.MySGKManager.Leagues.FirstOrDefault(x => x.Id == id);

            GameObject leagueObj = Instantiate(LeagueItemPrefab);
            leagueObj.transform.SetParent(Holder_1, false);
            var loader = leagueObj.GetComponent<LeagueItemLoader>();
            loader.MySGKLeague = league;
            loader.MyParentLoader = this;
            yield return StartCoroutine(loader.IEInit());
          }
        }
      }

      yield return StartCoroutine(IEInitCustomLeagues_SGK());
    }

    /// <summary>
    /// Rebuilds user-made SGK leagues from JSON in ExtendedPlayerPrefs, trying the sgk_saved_data_
    /// key before sgk_saved_custom_data_. Each league is forced unlocked and available, checked
    /// against the achieved list, and added to Holder_2.
    /// </summary>
    private IEnumerator IEInitCustomLeagues_SGK()
    {
      List<SGKLeague> leagues = new List<SGKLeague>();

      List<string> ids = AppUtils.SGKCustomLeague.GetIds();

      // A null id list ends the coroutine here, before the coin text is set.
      if (ids == null) yield break;

      foreach (string id in ids)
      {
        if (id == string.Empty) continue;
        
        string customData = ExtendedPlayerPrefs.GetString("sgk_saved_data_" + id, string.Empty);
        if (customData == string.Empty)
        {
          customData = ExtendedPlayerPrefs.GetString("sgk_saved_custom_data_" + id, string.Empty);
        }
        SGKLeague league = Newtonsoft.Json.JsonConvert.DeserializeObject<SGKLeague>(customData);
        league.IsUnlocked = league.IsAvailable = true;
        leagues.Add(league);
      }

      foreach (SGKLeague league in leagues)
      {
        if (ProfileManager.Instance.MyProfile.AchievedLeaguesIds.Contains(league.Id))
        {
          league.IsAchieved = league.IsAvailable = league.IsUnlocked = true;
        }

        GameObject obj = Instantiate(LeagueItemPrefab);
        obj.name = league.Name;
        obj.transform.SetParent(Holder_2, false);
        var loader = obj.GetComponent<LeagueItemLoader>();
        loader.MySGKLeague = league;
        loader.MyParentLoader = this;
        yield return StartCoroutine(loader.IEInit());
        // Moving each new row to the front reverses the order, e.g. ids A, B, C appear as C, B, A.
        obj.transform.SetAsFirstSibling();
      }


      // The creation cost is read after the list is built and written to the hidden SGK button's
      // label.
      int requiredCoin = AppUtils.SGKCustomLeague.GetRequiredCoinToCreateNewCustomLeague();
      CreateCustomLeagueBtn_RequiredCoinTxt_SGK.text = requiredCoin.ToString();

      Debug.Log("[IEInitCustomLeagues_SGK] requireCoin=" + CreateCustomLeagueBtn_RequiredCoinTxt_SGK.text);
    }
    #endregion

    #region SRR Init
    /// <summary>
    /// Uses the same flag rules as IEInitSGK, but builds the rows inside the required-cup loop and
    /// puts them in Holder_2, followed by the custom SRR leagues.
    /// </summary>
    private IEnumerator IEInitSRR()
    {
      Debug.Log("[IEInitSRR]");

      yield return StartCoroutine(ControlCenter.Instance.IEInitSRRManager());
      
      // Unlock available leagues/chapters
      foreach (SRRLeague league in ControlCenter.Instance.MySRRManager.Leagues)
      {
        if (ProfileManager.Instance.MyProfile.AchievedLeaguesIds.Contains(league.Id))
        {
          league.IsAchieved = league.IsAvailable = league.IsUnlocked = true;
        }
        else if (ProfileManager.Instance.MyProfile.UnlockedLeaguesIds.Contains(league.Id))
        {
          league.IsAvailable = league.IsUnlocked = true;
        }
        else if (league.RequiredCup == string.Empty && league.Price == 0)
        {
          league.IsAvailable = league.IsUnlocked = true;
        }
      }
      
      foreach (SRRLeague league in ControlCenter.Instance.MySRRManager.Leagues)
      {
        // A sufficient required cup makes the league available but not unlocked.
        if (ControlCenter.Instance.MySRRManager.IsRequiredCupEnough(league.RequiredCup))
        {
          league.IsAvailable = true;
        }

        GameObject obj = Instantiate(LeagueItemPrefab);
        obj.name = league.Name;
        obj.transform.SetParent(Holder_2, false);
        var loader = obj.GetComponent<LeagueItemLoader>();
        loader.MySRRLeague = league;
        loader.MyParentLoader = this;
        yield return StartCoroutine(loader.IEInit());
        // Each row goes to the front, so the last league in the manager's list shows first, and
        // the custom leagues built afterwards land above all of them.
        obj.transform.SetAsFirstSibling();

      }

      yield return StartCoroutine(IEInitCustomLeagues_SRR());
    }

    /// <summary>
    /// Sets the coin text first, so the label is filled even when the id list is null. It then
    /// rebuilds custom SRR leagues from saved_data_ or saved_custom_data_ JSON, the same way as the
    /// SGK version.
    /// </summary>
    private IEnumerator IEInitCustomLeagues_SRR()
    {
      Debug.Log("[IEInitCustomLeagues_SRR]");

      int requiredCoin = AppUtils.SRRCustomLeague.GetRequiredCoinToCreateNewCustomLeague();
      CreateCustomLeagueBtn_RequiredCoinTxt_SRR.text = requiredCoin.ToString();

      Debug.Log("[IEInitCustomLeagues_SRR] requireCoin=" + CreateCustomLeagueBtn_RequiredCoinTxt_SRR.text);

      List<SRRLeague> leagues = new List<SRRLeague>();

      List<string> ids = AppUtils.SRRCustomLeague.GetIds();

      if (ids == null) yield break;

      foreach (string id in ids)
      {
        if (id == string.Empty) continue;

        string customData = ExtendedPlayerPrefs.GetString("saved_data_" + id, string.Empty);
        
        print(customData);

        if (customData == string.Empty)
        {
          customData = ExtendedPlayerPrefs.GetString("saved_custom_data_" + id, string.Empty);
        }
        SRRLeague league = Newtonsoft.Json.JsonConvert.DeserializeObject<SRRLeague>(customData);
        league.IsUnlocked = league.IsAvailable = true;
        leagues.Add(league);
      }

      foreach (SRRLeague league in leagues)
      {
        if (ProfileManager.Instance.MyProfile.AchievedLeaguesIds.Contains(league.Id))
        {
          league.IsAchieved = league.IsAvailable = league.IsUnlocked = true;
        }

        GameObject obj = Instantiate(LeagueItemPrefab);
        obj.name = league.Name;
        obj.transform.SetParent(Holder_2, false);
        var loader = obj.GetComponent<LeagueItemLoader>();
        loader.MySRRLeague = league;
        loader.MyParentLoader = this;
        yield return StartCoroutine(loader.IEInit());
        obj.transform.SetAsFirstSibling();
      }
    }

    #endregion

    /// <summary>
    /// Called from a row's click. It unselects the previous row and clears the manager that matches
    /// the new row's type, then marks the new row, sets CurGameMode to that type and hands the
    /// league to its manager, so picking a row also picks the mode.
    /// </summary>
    public void SelectLeagueItem(LeagueItemLoader loader)
    {
      EventManager.SelectLeague();

      // Deselect last selected league.
      if (_leagueItemLoader != null)
      {
        _leagueItemLoader.UnSelect();
        if (loader.MySGKLeague != null)
        {
          ControlCenter.Instance.MySGKManager.DeSelectLeague();
        }
        if (loader.MySRRLeague != null)
        {
          ControlCenter.Instance.MySRRManager.ClearLeague();
        }
      }

      _leagueItemLoader = loader;
      _leagueItemLoader.Select();

      if (loader.MySGKLeague != null)
      {
        // This selects the LeagueItem which was pressed by the user.
        ControlCenter.Instance.CurGameMode = ControlCenter.GameMode.SGK;
        ControlCenter.Instance.MySGKManager.SelectLeague(loader.MySGKLeague);
      }
      if (loader.MySRRLeague != null)
      {
        ControlCenter.Instance.CurGameMode = ControlCenter.GameMode.SRR;
        ControlCenter.Instance.MySRRManager.SetLeague(loader.MySRRLeague);
      }
    }

    /// <summary>
    /// Keeps at most one chapter open: with none open it opens loader; a second tap on the open
    /// chapter (same MyChapter.Id) closes it; any other chapter closes the current one and opens
    /// the new one.
    /// </summary>
    public void ToggleChapter(ChapterLoader loader)
    {
      if (_curChapterLoader == null)
      {
        _curChapterLoader = loader;
        _curChapterLoader.Open();
      }
      else if (_curChapterLoader.MyChapter.Id == loader.MyChapter.Id)
      {
        _curChapterLoader.Close();
        _curChapterLoader = null;
      }
      else
      {
        _curChapterLoader.Close();
        _curChapterLoader = loader;
        _curChapterLoader.Open();
      }
    }
  }
}
