/*
 * Debug panel that reads and writes the simulation settings in App.Settings.Local.Sim. Awake wires
 * the four result toggles and the save button for a custom result. Start refreshes every label and
 * wires the buttons that flip a boolean setting and relabel themselves. It then copies the stored
 * values into the toggles and input fields. Each Update method writes YES or NO for one setting
 * into its label, and AddCoin sends a parsed coin amount through EventManager.
 */
using App;
using UnityEngine;
using UnityEngine.UI;

public class TestPnlLoader : MonoBehaviour
{
    #region Editor fields

    [Header("Is league simulated?")]
    public Button TournamentSimBtn;
    public Text TournamentSimTxt;

    [Header("Is match simulated?")]
    public Button MatchSimBtn;
    public Text MatchSimTxt;
    public Transform MatchSimPnl;

    public Toggle AlwaysWin;
    public Toggle AlwaysDraw;
    public Toggle AlwaysLose;
    public Toggle OtherResult;
    public Toggle None;
    public InputField OtherResultMine;
    public InputField OtherResultOppo;
    public Button OtherResultSaveBtn;

    [Header("Is keeper never stupid?")]
    public Button IKNSBtn;
    public Text IKNSText;

    [Header("Is offer video simulated?")]
    public Button IOVSBtn;
    public Text IOVSText;

    [Header("Is easy shoot?")]
    [Tooltip("Easy shoot is shooting without time limit when dragging")]
    public Button IESBtn;
    public Text IESText;

    [Header("Add more coins")]
    public InputField AddCoinInput;
    public Button AddCoinBtn;

    #endregion

    #region Private funcs

    private void Awake()
    {
        // Hidden until UpdateIMS in Start sets it from the stored match-simulation flag.
        MatchSimPnl.gameObject.SetActive(false);

        // The four result toggles are exclusive in settings. Every change clears all flags, then
        // sets this one to the toggle's state.
        AlwaysWin.onValueChanged.AddListener(a =>
        {
            ResetToggleValue();
            App.Settings.Local.Sim.IsUserAlwaysWin.Value = a;
        });

        AlwaysDraw.onValueChanged.AddListener(a =>
        {
            ResetToggleValue();
            App.Settings.Local.Sim.IsUserAlwaysDraw.Value = a;
        });

        AlwaysLose.onValueChanged.AddListener(a =>
        {
            ResetToggleValue();
            App.Settings.Local.Sim.IsUserAlwaysLose.Value = a;
        });

        OtherResult.onValueChanged.AddListener(a =>
        {
            ResetToggleValue();
            App.Settings.Local.Sim.IsUsingOtherResult.Value = a;
        });

        // Stored as the two texts joined by one comma, the form Start splits back into the two
        // fields; the texts are saved exactly as typed.
        OtherResultSaveBtn.onClick.AddListener(() =>
        {
            App.Settings.Local.Sim.IsUsingOtherResultDetail.Value = OtherResultMine.text + "," + OtherResultOppo.text;
        });

        // None only clears the four result flags; its own on or off state is not stored.
        None.onValueChanged.AddListener(a =>
        {
            ResetToggleValue();
        });
    }

    private void Start()
    {
        UpdateILS();
        UpdateIMS();
        UpdateIKNS();
        UpdateIOVS();
        UpdateIES();

        // Each button flips its stored bool and refreshes only its own label. The (bool) cast
        // requires the stored value to be a boxed bool.
        MatchSimBtn.onClick.AddListener(() =>
        {
            App.Settings.Local.Sim.IsMatchSimulated.Value = !(bool)App.Settings.Local.Sim.IsMatchSimulated.Value;
            UpdateIMS();
        });

        IKNSBtn.onClick.AddListener(() =>
        {
            App.Settings.Local.Sim.IsKeeperNeverStupid.Value = !(bool)App.Settings.Local.Sim.IsKeeperNeverStupid.Value;
            UpdateIKNS();
        });

        IOVSBtn.onClick.AddListener(() =>
        {
            App.Settings.Local.Sim.IsOfferVideo.Value = !(bool)App.Settings.Local.Sim.IsOfferVideo.Value;
            UpdateIOVS();
        });

        TournamentSimBtn.onClick.AddListener(() =>
        {
            App.Settings.Local.Sim.IsLeagueSimulated.Value = !(bool)App.Settings.Local.Sim.IsLeagueSimulated.Value;
            UpdateILS();
        });

        // Toggle.isOn fires onValueChanged when the value actually changes, so these assignments
        // run the listeners from Awake. Turning one toggle on clears all four flags and sets only
        // its own, and later lines read the flags after that reset. For example, if the toggles
        // start off and both win and draw were stored true, turning AlwaysWin on clears draw
        // first, so AlwaysDraw stays off.
        AlwaysWin.isOn = (bool)App.Settings.Local.Sim.IsUserAlwaysWin.Value;
        AlwaysDraw.isOn = (bool)App.Settings.Local.Sim.IsUserAlwaysDraw.Value;
        AlwaysLose.isOn = (bool)App.Settings.Local.Sim.IsUserAlwaysLose.Value;
        OtherResult.isOn = (bool)App.Settings.Local.Sim.IsUsingOtherResult.Value;

        string detailResult = (string)App.Settings.Local.Sim.IsUsingOtherResultDetail.Value;

        // Only a non-empty stored value is split. It must contain at least one comma, or reading
        // data[1] throws.
        if (detailResult != string.Empty)
        {
            string[] data = detailResult.Split(',');
            OtherResultMine.text = data[0];
            OtherResultOppo.text = data[1];
        }

        IESBtn.onClick.AddListener(() =>
        {
            App.Settings.Local.Sim.IsEasyShoot.Value = !(bool)App.Settings.Local.Sim.IsEasyShoot.Value;
            UpdateIES();
        });

        AddCoinBtn.onClick.AddListener(() =>
        {
            AddCoin();
        });
    }

    private void UpdateILS()
    {
        TournamentSimTxt.text = string.Format("Is tournament simulated: {0}",
            (bool)App.Settings.Local.Sim.IsLeagueSimulated.Value ? "YES" : "NO");
    }

    /// <summary>
    /// Also shows or hides the custom-result panel to match the flag.
    /// </summary>
    private void UpdateIMS()
    {
        bool isMatchSimulated = (bool)App.Settings.Local.Sim.IsMatchSimulated.Value;

        MatchSimPnl.gameObject.SetActive(isMatchSimulated);
        MatchSimTxt.text = string.Format("Is match simulated: {0}", isMatchSimulated ? "YES" : "NO");
    }

    private void UpdateIKNS()
    {
        IKNSText.text = string.Format("Is keeper never stupid: {0}",
            (bool)App.Settings.Local.Sim.IsKeeperNeverStupid.Value ? "YES" : "NO");
    }

    private void UpdateIOVS()
    {
        IOVSText.text = string.Format("Is offer video simulated: {0}",
            (bool)App.Settings.Local.Sim.IsOfferVideo.Value ? "YES" : "NO");
    }

    /// <summary>
    /// Called by every result toggle listener. It clears only the four result flags and leaves the
    /// saved IsUsingOtherResultDetail as it is.
    /// </summary>
    public void ResetToggleValue()
    {
        App.Settings.Local.Sim.IsUserAlwaysWin.Value = false;
        App.Settings.Local.Sim.IsUserAlwaysDraw.Value = false;
        App.Settings.Local.Sim.IsUserAlwaysLose.Value = false;
        App.Settings.Local.Sim.IsUsingOtherResult.Value = false;
    }

    private void UpdateIES()
    {
        IESText.text = string.Format("Is easy shoot?: {0}",
            (bool)App.Settings.Local.Sim.IsEasyShoot.Value ? "YES" : "NO");
    }

    private void AddCoin()
    {
        // Input that is not a whole number in int range adds nothing. Negative numbers pass
        // through to IncreaseCoin.
        int coin;
        if (int.TryParse(AddCoinInput.text, out coin))
            EventManager.IncreaseCoin(coin);
    }

    #endregion
}
