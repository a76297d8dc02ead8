/*
 * An editor panel for a custom league that needs exactly 20 teams. IEInit loads team filters from
 * Resources and rebuilds every team item through IEReset. It then reads the league named by
 * Vars.EditingLeagueId from ExtendedPlayerPrefs to pick Create, Edit or LimitedEdit mode and
 * preselect that league's stored teams. Team items call Select when clicked, which moves them
 * between the available and selected holders. Update recomputes CanSave every frame. IEConfirmSave
 * charges coins before a create and then calls Save, and IEConfirmDelete ends in Delete. Save,
 * Delete and OnDisable all clear the shared editing id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Gamelogic;
using Newtonsoft.Json;

namespace App
{
    public class CustomLeaguePnlLoader_SRR : MonoBehaviour
    {
        #region Controllers
        /// <summary>
        /// Instantiated once per team by AddAvailableTeam; the prefab must carry a
        /// CustomLeagueTeamItemLoader_SRR component.
        /// </summary>
        public GameObject TeamItemPrefab;
        #endregion

        #region Attributes
        [Header("Top")]
        public RectTransform Top;

        [Header("Mid")]
        public RectTransform Mid;
        /// <summary>
        /// _defMidPos is the offscreen start at x 800. _desMidPos is the laid-out position captured
        /// in Awake, which IEInit slides to.
        /// </summary>
        private Vector2 _defMidPos;
        private Vector2 _desMidPos;

        public Image LeagueNameBgImg;
        public InputField LeagueNameTxt;

        public Button RandomBtn;
        public Button ResetBtn;
        public Button DeleteBtn;

        public Text CustomInfoLbl_1;
    

        public Transform TeamsPnl;
        public Transform SelectedTeamsPnl;
        public Transform SelectedTeamsHolder;
        public Transform AvailableTeamsPnl;
        public Transform AvailableTeamsHolder;

        /// <summary>
        /// Holds only the unselected items. Select moves each item between this list and
        /// _selectedLoaders, so an item is in one list or the other, not both.
        /// </summary>
        private List<CustomLeagueTeamItemLoader_SRR> _allLoaders = new List<CustomLeagueTeamItemLoader_SRR>();
        private List<CustomLeagueTeamItemLoader_SRR> _selectedLoaders = new List<CustomLeagueTeamItemLoader_SRR>();
        /// <summary>
        /// The items chosen by the last RandomAll. The next RandomAll deselects any of them still
        /// selected before it picks again, and IEReset empties the list.
        /// </summary>
        private List<CustomLeagueTeamItemLoader_SRR> _shuffleLoaders = new List<CustomLeagueTeamItemLoader_SRR>();

        public bool CanSave
        {
            get { return _canSave; }
        }

        public bool IsDeleted
        {
            get { return _isDeleted; }
        }

        private SRRLeague _srrLeague;
        private bool _canSave;
        /// <summary>
        /// Makes the slide-in and the canvas unlock in IEInit happen only on the first init of this
        /// panel.
        /// </summary>
        private bool _flagFirstTime = true;
        private bool _isDeleted = false;
        public List<Filter> Filters
        {
            get { return _filters; }
        }
        private List<Filter> _filters;

        public enum CustomMode
        {
            Create,
            Edit,
            LimitedEdit
        }

        private CustomMode _mode;

        private int _roundId;
        private int _curRoundId;

        #endregion

        #region Mono
        private Vector2 _startTopPos;
        private Vector2 _endTopPos;

        private void Awake()
        {
            // Top starts at y 100 and slides to y -100. Mid starts at x 800 and slides back to its
            // scene position.
            _startTopPos = Top.anchoredPosition;
            _startTopPos.y = 100;
            Top.anchoredPosition = _startTopPos;
            _endTopPos = new Vector2(_startTopPos.x, -100);

            _defMidPos = new Vector2(800, Mid.anchoredPosition.y);
            _desMidPos = Mid.anchoredPosition;
            Mid.anchoredPosition = _defMidPos;

            LeagueNameBgImg.color = ColorPool.Instance.Blue3;
            SelectedTeamsHolder.GetComponent<Image>().color = ColorPool.Instance.Blue3;
            AvailableTeamsHolder.GetComponent<Image>().color = ColorPool.Instance.Blue3;

            RandomBtn.onClick.AddListener(() =>
            {
                RandomAll();
            });

            ResetBtn.onClick.AddListener(() =>
            {
                StartCoroutine(IEReset());
            });

            DeleteBtn.onClick.AddListener(() =>
            {
                StartCoroutine(IEConfirmDelete());
            });
        }

        private void OnDisable()
        {
            // Leaving the panel drops the league id shared through Vars, as Save and Delete also
            // do.
            Vars.EditingLeagueId = string.Empty;
        }

        private void Update()
        {
            // Saving needs a non-empty name and exactly 20 selected teams; Select never lets the
            // count go above 20.
            _canSave = (LeagueNameTxt.text != string.Empty && _selectedLoaders.Count == 20) ? true : false;
        }
        #endregion

        public IEnumerator IEInit()
        {
            // Filters must be built before IEReset, because IEReset creates the team items from
            // _filters[1].
            yield return StartCoroutine(IESetFilters());

            yield return StartCoroutine(IEReset());

            // A "saved_data_" record means the league has saved progress, so it opens in
            // LimitedEdit from that record. Otherwise the "saved_custom_data_" definition is read,
            // and with neither record the panel creates a new league.
            var rawData = ExtendedPlayerPrefs.GetString("saved_data_" + Vars.EditingLeagueId, string.Empty);
            if (rawData == string.Empty)
            {
                Debug.Log("[IEInit] Load raw data from custom data", this);


                rawData = ExtendedPlayerPrefs.GetString("saved_custom_data_" + Vars.EditingLeagueId, string.Empty);
                if (rawData == string.Empty)
                {
                    _mode = CustomMode.Create;
                }
                else
                {

                    _srrLeague = JsonConvert.DeserializeObject<SRRLeague>(rawData);

                    // A definition already marked as played is also limited to renaming.
                    if (_srrLeague.IsPlayed)
                    {
                        _mode = CustomMode.LimitedEdit;
                    }
                    else
                    {
                        _mode = CustomMode.Edit;
                    }
                }
            }
            else
            {
                _mode = CustomMode.LimitedEdit;
                _srrLeague = JsonConvert.DeserializeObject<SRRLeague>(rawData);
            }

            Debug.Log("[IEInit] _mode=" + _mode, this);

            // When no record was read, as in Create, _srrLeague can be null here. This only logs,
            // and the Create branch below does not touch _srrLeague.
            if (_srrLeague == null)
            {
                Debug.LogError("[IEInit] League is null");
            }

            switch (_mode)
            {
                case CustomMode.Create:
                    DeleteBtn.gameObject.SetActive(false);
                    break;

                case CustomMode.Edit:
                    DeleteBtn.gameObject.SetActive(true);

                    LeagueNameTxt.text = _srrLeague.Name;
                    // Stored teams are selected in stored order. Select puts each one first in the
                    // selected holder, so the teams appear in reverse stored order.
                    List<string> teamIds = _srrLeague.Teams.Select(x => x.Id).ToList();
                    foreach (string id in teamIds)
                    {
                        // The user's team is added to the list in IEReset, so it can also match a
                        // stored id here.
                        // A stored team no longer in the list, such as a user's team from another
                        // country, is left out.
                        CustomLeagueTeamItemLoader_SRR item = _allLoaders.FirstOrDefault(x => x.MyTeam.Id == id);
                        if (item != null) Select(item);
                    }
                    break;

                // The stored teams are shown, but the team panel is made non-interactive and the
                // available list, Random and Reset are hidden. Only the name can change, which
                // matches what Save writes in this mode.
                case CustomMode.LimitedEdit:
                    DeleteBtn.gameObject.SetActive(true);

                    LeagueNameTxt.text = _srrLeague.Name;
                    List<string> teamIds2 = _srrLeague.Teams.Select(x => x.Id).ToList();
                    foreach (string id in teamIds2)
                    {
                        CustomLeagueTeamItemLoader_SRR item = _allLoaders.FirstOrDefault(x => x.MyTeam.Id == id);
                        if (item != null) Select(item);
                    }

                    CustomInfoLbl_1.gameObject.SetActive(false);
                    TeamsPnl.GetComponent<CanvasGroup>().interactable = false;
                    AvailableTeamsPnl.gameObject.SetActive(false);
                    RandomBtn.gameObject.SetActive(false);
                    ResetBtn.gameObject.SetActive(false);
                    break;
            }

            UpdateTeamsCount();

            // Top and Mid move together, but only Mid's move is awaited before the canvas is
            // unlocked.
            if (_flagFirstTime == true)
            {
                _flagFirstTime = false;

                StartCoroutine(CanvasManager.Instance.IEMoveObject(Top.gameObject, _endTopPos, 0f));
                yield return StartCoroutine(CanvasManager.Instance.IEMoveObject(Mid.gameObject, _desMidPos, 0f));

                EventManager.CanvasEvent.Unlock.Invoke();
            }

            yield return null;
        }

        public IEnumerator IEExit()
        {
            // The canvas stays locked during the slide-out and unlocks after Mid is back
            // offscreen.
            EventManager.CanvasEvent.Lock.Invoke();

            StartCoroutine(CanvasManager.Instance.IEMoveObject(Top.gameObject, _startTopPos, 0f));
            yield return StartCoroutine(CanvasManager.Instance.IEMoveObject(Mid.gameObject, _defMidPos, 0f));

            EventManager.CanvasEvent.Unlock.Invoke();
        }

        /// <summary>
        /// Toggles one item. Selecting when 20 are already chosen shows a message and leaves the
        /// item where it is. Each move puts the item first in its new holder and updates both lists
        /// and the counter.
        /// </summary>
        public void Select(CustomLeagueTeamItemLoader_SRR loader)
        {
            if (loader.IsSelected == false)
            {
                if (_selectedLoaders.Count == 20)
                {
                    Debug.LogWarning("[Select] max slot reached", this);
                    PopupUtils.LoadMessage(LanguageManager.Instance.CurModel.MsgMaxSlotReached);
                    return;
                }

                loader.transform.SetParent(SelectedTeamsHolder, false);
                loader.transform.SetAsFirstSibling();

                loader.IsSelected = true;

                _selectedLoaders.Add(loader);
                _allLoaders.Remove(loader);
            }
            else
            {
                loader.transform.SetParent(AvailableTeamsHolder, false);
                loader.transform.SetAsFirstSibling();

                loader.IsSelected = false;

                _selectedLoaders.Remove(loader);
                _allLoaders.Add(loader);
            }

            UpdateTeamsCount();
        }

        private void UpdateTeamsCount()
        {
            // The count comes from SelectedTeamsHolder's children, not from _selectedLoaders. The
            // label reads something like "12/20" after the localized prefix.
            CustomInfoLbl_1.text = LanguageManager.Instance.CurModel.EMInfo_1 + " " + SelectedTeamsHolder.childCount + "/" + 20;
        }

        /// <summary>
        /// First returns the previous random picks that are still selected, then shuffles the
        /// unselected items and selects enough to reach 20. With 5 hand-picked teams and 8 earlier
        /// random picks, the 8 go back and 15 new ones are taken. Take yields fewer when fewer
        /// remain.
        /// </summary>
        private void RandomAll()
        {
            if (_shuffleLoaders.Count > 0)
            {
                foreach (CustomLeagueTeamItemLoader_SRR loader in _shuffleLoaders)
                {
                    // A random pick the user has deselected since stays deselected.
                    if (loader.IsSelected) Select(loader);
                }

                _shuffleLoaders.Clear();
            }

            LegacyUtils.Shuffle(_allLoaders);
            // ToList copies the picks before the loop, so Select can remove them from _allLoaders
            // without disturbing the iteration.
            _shuffleLoaders = _allLoaders.Take(20 - _selectedLoaders.Count).ToList();

            foreach (CustomLeagueTeamItemLoader_SRR loader in _shuffleLoaders)
            {
                Select(loader);
            }
        }

        /// <summary>
        /// Destroys every team item, selected or not, and rebuilds the available list from the
        /// second filter sorted by name. The user's team, when there is one, goes first. Nothing is
        /// selected afterwards.
        /// </summary>
        private IEnumerator IEReset()
        {
            _shuffleLoaders.Clear();

            _allLoaders.Clear();
            // The available holder is cleared in one call. Selected items sit in
            // SelectedTeamsHolder, so they are destroyed one by one from _selectedLoaders.
            AvailableTeamsHolder.DestroyChildren();

            foreach (CustomLeagueTeamItemLoader_SRR loader in _selectedLoaders)
            {
                Destroy(loader.gameObject);
            }
            _selectedLoaders.Clear();

            // Unity's Destroy takes effect only at the end of the frame. The wait lets destroyed
            // items leave their holders before new items are added and before UpdateTeamsCount
            // reads childCount.
            yield return new WaitForSeconds(0.1f);

            // Index 1 needs at least two team files under Data/Custom/Teams and depends on the
            // order LoadAll returns them; with fewer files this throws.
            List<Team> teams = _filters[1].Teams;
            teams = teams.OrderBy(x => x.Name).ToList();
            Team userTeam = AppUtils.GetUserTeam(null);
            if (userTeam != null)
            {
                // Inserting after sorting keeps the user's team at the top whatever its name,
                // because AddAvailableTeam parents items in list order.
                teams.Insert(0, userTeam);
            }

            AddAvailableTeam(teams);

            yield return new WaitForSeconds(0.1f);

            UpdateTeamsCount();
        }

        private void AddAvailableTeam(List<Team> teams)
        {
            foreach (Team team in teams)
            {
                GameObject GO = Instantiate(TeamItemPrefab);

                GO.transform.SetParent(AvailableTeamsHolder, false);

                CustomLeagueTeamItemLoader_SRR loader = GO.GetComponent<CustomLeagueTeamItemLoader_SRR>();

                loader.Init(team, this);

                _allLoaders.Add(loader);
            }
        }

        /// <summary>
        /// Create registers a new id and writes the definition; Edit overwrites name and teams;
        /// LimitedEdit renames the saved progress, where there is any, and the stored definition so
        /// they keep the same name.
        /// </summary>
        public void Save()
        {
            switch (_mode)
            {
                case CustomMode.Create:
                    // Create gets a fresh id, registers it and writes the definition under
                    // "saved_custom_data_". It uses price 0 and no required cup.
                    _srrLeague = new SRRLeague();
                    _srrLeague.Name = LeagueNameTxt.text;
                    _srrLeague.Id = AppUtils.SRRCustomLeague.GetUniqueId();
                    _srrLeague.Price = 0;
                    _srrLeague.RequiredCup = string.Empty;
                    _srrLeague.Teams = new List<Team>();
                    // Teams are stored in _selectedLoaders order, which is the order they were
                    // selected in.
                    foreach (var item in _selectedLoaders)
                    {
                        _srrLeague.Teams.Add(item.MyTeam);
                    }
                    _srrLeague.IsCustom = true;
                    AppUtils.SRRCustomLeague.AddId(_srrLeague.Id);
                    ExtendedPlayerPrefs.SetString("saved_custom_data_" + _srrLeague.Id, Newtonsoft.Json.JsonConvert.SerializeObject(_srrLeague));

                    break;

                case CustomMode.Edit:
                    _srrLeague.Name = LeagueNameTxt.text;
                    // Edit replaces the whole team list with the current selection and keeps the
                    // id.
                    _srrLeague.Teams = new List<Team>();
                    foreach (var item in _selectedLoaders)
                    {
                        _srrLeague.Teams.Add(item.MyTeam);
                    }
                    ExtendedPlayerPrefs.SetString("saved_custom_data_" + _srrLeague.Id, Newtonsoft.Json.JsonConvert.SerializeObject(_srrLeague));

                    break;

                case CustomMode.LimitedEdit:
                    _srrLeague.Name = LeagueNameTxt.text;
                    // The progress record is written back whole with the new name. The definition
                    // below is reloaded and only its name changed, so its stored teams stay as
                    // they were.
                    if (_srrLeague.HasSavedData())
                    {
                        ExtendedPlayerPrefs.SetString("saved_data_" + _srrLeague.Id, Newtonsoft.Json.JsonConvert.SerializeObject(_srrLeague));
                    }

                    var customLeagueName = "saved_custom_data_" + _srrLeague.Id;
                    var customData = ExtendedPlayerPrefs.GetString(customLeagueName, string.Empty);
                    var customLeague = Newtonsoft.Json.JsonConvert.DeserializeObject<SRRLeague>(customData);
                    customLeague.Name = _srrLeague.Name;
                    customData = Newtonsoft.Json.JsonConvert.SerializeObject(customLeague);
                    ExtendedPlayerPrefs.SetString(customLeagueName, customData);
                    break;
            }

            PopupUtils.LoadMessage(string.Format(LanguageManager.Instance.CurModel.MsgSaved, _srrLeague.Name));

            Debug.Log("[Save] _srrLeague.Name=" + _srrLeague.Name, this);

            //Reset
            Vars.EditingLeagueId = string.Empty;
        }

        /// <summary>
        /// Does nothing when no league has been read or saved. Otherwise it removes the definition,
        /// any saved progress and the registered id, then sets IsDeleted for callers to read.
        /// </summary>
        public void Delete()
        {
            if (_srrLeague == null)
            {
                return;
            }
            if (_srrLeague.Id == string.Empty)
            {
                return;
            }

            //Reset
            Vars.EditingLeagueId = string.Empty;

            if (ExtendedPlayerPrefs.HasKey("saved_custom_data_" + _srrLeague.Id))
            {
                ExtendedPlayerPrefs.DeleteKey("saved_custom_data_" + _srrLeague.Id);
            }

            if (_srrLeague.HasSavedData())
            {
                _srrLeague.DeleteSaveData();
            }

            AppUtils.SRRCustomLeague.RemoveId(_srrLeague.Id);

            _isDeleted = true;

            Debug.LogTrace("[Delete] Done! _srrLeague.Name=" + _srrLeague.Name, this);
        }

        /// <summary>
        /// Builds one Filter per team file under Data/Custom/Teams, yielding a frame per file; the
        /// id is the asset name. Each init builds the list afresh.
        /// </summary>
        private IEnumerator IESetFilters()
        {
            if (_filters == null)
            {
                _filters = new List<Filter>();
            }
            _filters.Clear();

            TextAsset[] rawDataList = Resources.LoadAll<TextAsset>("Data/Custom/Teams/");
            foreach (var item in rawDataList)
            {
                Filter filter = new Filter();
                filter.Id = item.name;
                filter.Teams = AppUtils.GetAllTeamsFromData("Data/Custom/Teams/" + filter.Id);

                yield return null;

                _filters.Add(filter);
            }

            while (_filters.Count != rawDataList.Length)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Polls the popup every frame until it unloads, and deletes only when the user confirmed.
        /// </summary>
        private IEnumerator IEConfirmDelete()
        {
            GameObject confirmObj = PopupUtils.LoadConfirm(LanguageManager.Instance.CurModel.MsgConfirm_DeleteLeague);
            PopupConfirmLoader loader = confirmObj.GetComponent<PopupConfirmLoader>();

            while (loader.IsUnloaded == false)
            {
                yield return null;
            }

            if (loader.IsConfirmed == false)
            {
                yield break;
            }

            Delete();
        }

        /// <summary>
        /// Edit and LimitedEdit save at once at no cost. Create asks for confirmation, checks
        /// coins, deducts them through the DecreaseCoin event, saves and goes back to the previous
        /// screen.
        /// </summary>
        public IEnumerator IEConfirmSave()
        {
            int requiredCoin = AppUtils.SRRCustomLeague.GetRequiredCoinToCreateNewCustomLeague();

            if (_mode != CustomMode.Create)
            {
                Save();
            }
            else
            {
                GameObject confirmObj = PopupUtils.LoadConfirm(string.Format(LanguageManager.Instance.CurModel.MsgConfirm_CreateCustomLeague, AppUtils.SRRCustomLeague.GetRequiredCoinToCreateNewCustomLeague().ToString()));
                PopupConfirmLoader loader = confirmObj.GetComponent<PopupConfirmLoader>();
                while (loader.IsUnloaded == false)
                {
                    yield return null;
                }
                if (loader.IsConfirmed == false)
                {
                    yield break;
                }

                // Coins are checked only after the user confirms, against the price read when this
                // coroutine started.
                if (ProfileManager.Instance.MyProfile.Coin < requiredCoin)
                {
                    PopupUtils.LoadMessage(LanguageManager.Instance.CurModel.MsgLeagueNotEnoughCoin);
                    yield break;
                }

                EventManager.DecreaseCoin.Invoke(requiredCoin);

                Save();
                ControlCenter.Instance.BackToPreviousSM(true);
            }
        }
    }

    /// <summary>
    /// One team file: its asset name as the id and the teams parsed from it.
    /// </summary>
    public class Filter
    {
        public string Id { get; set; }
        public List<Team> Teams { get; set; }
    }
}
