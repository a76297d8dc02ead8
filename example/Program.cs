// The start: builds the scene that the Unity editor would hold (engine scenes are not written) and
// hands it to the stand-in's player, which reads console commands from standard input.
//   dotnet run --project example [-- --promo ITEMS.json single|multi [SETTINGS.json]]
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using App;
using CrossPromoPopup;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// The scene is built and played first. After that come the optional cross-promo arguments, and
    /// console commands are read last.
    /// </summary>
    public static void Main(string[] args)
    {
        var player = new Player(Console.Out);
        player.Play(GameScene.Build());
        // The promo needs at least the flag, an items file and a mode; "--promo items.json multi"
        // gives three arguments, so no settings file is read.
        if (args.Length >= 3 && args[0] == "--promo")
        {
            // A fourth argument is a JSON settings file, deserialized into a Hashtable and stored
            // before the enable flag below is read.
            if (args.Length > 3)
                CrossPromoUtil.StorePromoSettings(JsonConvert.DeserializeObject<Hashtable>(File.ReadAllText(args[3])));
            // The stored value is cast straight to bool. Any mode word other than "multi" opens
            // the single-item popup.
            if ((bool)CrossPromoSettings.IsCrossPromoEnable.Value)
                OverlayManager.Instance.StartCoroutine(OverlayManager.Instance.IELoad(File.ReadAllText(args[1]),
                    args[2] == "multi" ? OverlayManager.PromoType.Multiple : OverlayManager.PromoType.Single));
        }

        player.Run(Console.In);
    }
}

/// <summary>
/// The game's scene: built under an inactive root and activated when complete, so Awake runs with
/// every reference set; prefabs sit under a holder that stays inactive.
/// </summary>
public static class GameScene
{
    public static GameObject Build()
    {
        var root = new GameObject("Scene");
        // While root is inactive, no component's Awake or OnEnable runs, so every reference can be
        // set first; root is activated only at the end.
        root.SetActive(false);
        var prefabs = Child(root.transform, "Prefabs");
        // The holder stays inactive after root is activated, so the templates under it never run;
        // ControlCenter.Open instantiates copies of the panels into the canvas.
        prefabs.SetActive(false);
        var p = prefabs.transform;

        var canvas = Add<CanvasManager>(root.transform, "Canvas");
        // The group must sit on the canvas object itself, since a CanvasGroup on a child object
        // would only lock that child's subtree.
        canvas.MyCanvasGroup = canvas.gameObject.AddComponent<CanvasGroup>();
        // Set by hand because Fill fills only GameObject and Component fields, and an animator
        // controller is neither.
        canvas.PopupAnimatorController = new RuntimeAnimatorController { name = "PopupAnimator" };
        var c = canvas.transform;

        // The control center's buttons and managers are left null, so FillAll later gives each a
        // child object named after its field.
        var control = Add<ControlCenter>(c, "ControlCenter");
        control.LoadingPnl = LoadingPanel(p);
        control.HomePnl = HomePanel(p);
        control.TeamPnl = TeamPanel(p);
        control.SGKGroupStagePnl = GroupStagePanel(p);
        control.SGKKnockoutStagePnl = KnockoutPanel(p);
        control.SRRFiguresPnl = FiguresPanel(p);
        control.MatchPnl = TopMenu(p);
        control.CustomLeaguePnl = CustomLeaguePanel(p);

        // The pool's Color fields are not Component types, so Fill leaves them at their defaults.
        Add<ColorPool>(root.transform, "ColorPool");
        var pool = Add<PrefabPool>(root.transform, "PrefabPool");
        pool.EffectIncreaseCoin = Add<EffectIncreaseCoinLoader>(p, "EffectIncreaseCoin").gameObject;
        // Own puts the Animation on the effect object itself rather than on a child; the
        // one-second clip gives the animation a length.
        pool.EffectIncreaseCoin.GetComponent<EffectIncreaseCoinLoader>().MyAnimation = Own<Animation>(pool.EffectIncreaseCoin);
        pool.EffectIncreaseCoin.GetComponent<Animation>().clip = new AnimationClip { length = 1f };
        pool.EffectIncreaseCoin_WorldSpace = Child(p, "EffectIncreaseCoin_WorldSpace");
        var shootResult = Add<EffectShootResultLoader>(p, "EffectShootResult");
        // Fill first creates MyImage as a child Image, and the CanvasGroup is then added to that
        // image's object.
        Fill(shootResult);
        shootResult.MyImageCG = Own<CanvasGroup>(shootResult.MyImage.gameObject);
        pool.EffectShootResult = shootResult.gameObject;
        pool.PopupMessage = Add<PopupMessageLoader>(p, "PopupMessage").gameObject;
        pool.PopupConfirm = Add<PopupConfirmLoader>(p, "PopupConfirm").gameObject;
        pool.PopupConfirmExitLeague = Add<PopupConfirmExitLeague>(p, "PopupConfirmExitLeague").gameObject;
        var settings = Add<PopupSettingsLoader>(p, "PopupSettings");
        Fill(settings);
        settings.ResumeBtnText.text = "Resume";
        settings.GuideBtnText.text = "Guide";
        settings.QuitBtnText.text = "Quit";
        // Fill makes each label and button a direct child of the popup; this loop moves each label
        // under its button. The Music and Sound labels keep no text.
        foreach (var (label, button) in new[] { (settings.ResumeBtnText, settings.ResumeBtn), (settings.MusicBtnText, settings.MusicBtn),
                     (settings.SoundBtnText, settings.SoundBtn), (settings.GuideBtnText, settings.GuideBtn), (settings.QuitBtnText, settings.QuitBtn) })
            label.transform.SetParent(button.transform, false);
        pool.PopupSettings = settings.gameObject;
        pool.PopupGuide = Add<PopupGuideLoader>(p, "PopupGuide").gameObject;
        pool.PopupEndMatch = Add<PopupEndMatchLoader>(p, "PopupEndMatch").gameObject;
        pool.PopupEndLeague = Add<PopupEndLeagueLoader>(p, "PopupEndLeague").gameObject;
        var matchInfo = Add<MatchInfoLoader>(p, "MatchInfo");
        matchInfo.MyImage = Own<Image>(matchInfo.gameObject);
        pool.MatchInfo = matchInfo.gameObject;
        pool.GreenKickIcon = Add<Image>(p, "GreenKickIcon").gameObject;
        pool.GreenKickIcon.GetComponent<Image>().color = new Color(0f, 0.8f, 0f);
        pool.RedKickIcon = Add<Image>(p, "RedKickIcon").gameObject;
        pool.RedKickIcon.GetComponent<Image>().color = new Color(0.8f, 0f, 0f);

        var resources = Add<ResourcePool>(root.transform, "ResourcePool");
        // Resources.Load gives null when no asset exists at that path.
        resources.DefaultSettingsAsset = Resources.Load<TextAsset>("Data/default_settings");
        resources.SameRank = new Sprite { name = "SameRank" };
        resources.UpRank = new Sprite { name = "UpRank" };
        resources.DownRank = new Sprite { name = "DownRank" };
        Add<LanguageManager>(root.transform, "LanguageManager");
        Add<ProfileManager>(root.transform, "ProfileManager");
        Add<WeatherManager>(root.transform, "WeatherManager");
        Add<AudioManager>(root.transform, "AudioManager");
        Add<MatchLoader>(root.transform, "MatchLoader").ConfettiPrefab = Add<Image>(p, "Confetti").gameObject;
        Add<Goal>(root.transform, "Goal");

        // The test panel goes directly under the canvas, not among the templates, so it is live
        // once root is active.
        var test = Add<TestPnlLoader>(c, "TestPnl");
        Fill(test);
        // With allowSwitchOff false, exactly one result toggle stays on; None is switched on below
        // as the starting choice.
        var results = Own<ToggleGroup>(test.MatchSimPnl.gameObject);
        results.allowSwitchOff = false;
        foreach (var toggle in new[] { test.AlwaysWin, test.AlwaysDraw, test.AlwaysLose, test.OtherResult, test.None })
            toggle.group = results;
        // A Component array lets toggles and the other parts move together under the simulation
        // panel.
        foreach (var part in new Component[] { test.AlwaysWin, test.AlwaysDraw, test.AlwaysLose, test.OtherResult, test.None, test.OtherResultMine, test.OtherResultOppo, test.OtherResultSaveBtn })
            part.transform.SetParent(test.MatchSimPnl, false);
        test.None.isOn = true;

        // The overlay has its own OverlayCanvas object under root, apart from the game canvas.
        var overlay = Add<OverlayManager>(Child(root.transform, "OverlayCanvas").transform, "OverlayManager");
        overlay.PopupPromoSinglePrefab = PromoPopup<PopupPromoSingleLoader>(p, "PopupPromoSingle").gameObject;
        overlay.PopupPromoMultiPrefab = PromoPopup<PopupPromoMultiLoader>(p, "PopupPromoMulti").gameObject;
        var promoChild = Add<PopupPromoMultiChildLoader>(p, "PopupPromoMultiChild");
        promoChild.MyButton = Own<Button>(promoChild.gameObject);
        overlay.PopupPromoMultiChildPrefab = promoChild.gameObject;
        overlay.PopupCloseButtonPrefab = Add<Button>(p, "PopupCloseButton").gameObject;
        var stars = Add<PopupStarsLoader>(p, "PopupStars");
        Fill(stars);
        // Fill has created StarParent, and five stars, each an Image with a CanvasGroup, go under
        // it.
        for (var i = 1; i <= 5; i++)
            Own<CanvasGroup>(Add<Image>(stars.StarParent, "Star" + i).gameObject);
        overlay.PopupStarPrefab = stars.gameObject;

        // FillAll also reaches the inactive holder's children. Fill skips fields already set, so
        // the assignments above are kept.
        FillAll(root.transform);
        root.SetActive(true);
        return root;
    }

    private static GameObject LoadingPanel(Transform p)
    {
        var loading = Add<LoadingPnlLoader>(p, "Loading");
        Fill(loading);
        // The cast relies on the Image bringing a RectTransform with it; the fill is sized 400 by
        // 30.
        var fill = Add<Image>(loading.MySlider.transform, "Fill");
        ((RectTransform)fill.transform).sizeDelta = new Vector2(400f, 30f);
        var gradient = Own<Gradient>(fill.gameObject);
        gradient.topColor = new Color32(120, 220, 90, 255);
        gradient.bottomColor = new Color32(20, 90, 30, 255);
        return loading.gameObject;
    }

    private static GameObject HomePanel(Transform p)
    {
        var home = Add<HomePnlLoader>(p, "Home");
        // The build step sets the chapter's own parts, and Template's Fill then creates the rest.
        home.ChapterPrefab = Template<ChapterLoader>(home, "ChapterPrefab", chapter =>
        {
            chapter.MyRT = (RectTransform)chapter.transform;
            chapter.MyLE = Own<LayoutElement>(chapter.gameObject);
            chapter.HeaderRT = (RectTransform)Child(chapter.transform, "Header").transform;
            chapter.HeaderImg = Own<Image>(chapter.HeaderRT.gameObject);
            chapter.HeaderBtn = Own<Button>(chapter.HeaderRT.gameObject);
            chapter.ChapterNameTxt = Add<Text>(chapter.HeaderRT, "ChapterNameTxt");
            chapter.HeaderRT.sizeDelta = new Vector2(600f, 80f);
        });
        home.LeagueItemPrefab = Template<LeagueItemLoader>(home, "LeagueItemPrefab", Row);
        // Fill runs after both templates are assigned, so it does not replace them with empty
        // children.
        Fill(home);
        // Fill puts every field directly under the panel; these calls nest the tabs under Tabs,
        // each holder and create button under its content, and each coin text under its button.
        home.HeaderBtn_1.transform.SetParent(home.Tabs, false);
        home.HeaderBtn_2.transform.SetParent(home.Tabs, false);
        home.Holder_1.SetParent(home.Content_1, false);
        home.CreateCustomLeagueBtn_SGK.transform.SetParent(home.Content_1, false);
        home.CreateCustomLeagueBtn_RequiredCoinTxt_SGK.transform.SetParent(home.CreateCustomLeagueBtn_SGK.transform, false);
        home.Holder_2.SetParent(home.Content_2, false);
        home.CreateCustomLeagueBtn_SRR.transform.SetParent(home.Content_2, false);
        home.CreateCustomLeagueBtn_RequiredCoinTxt_SRR.transform.SetParent(home.CreateCustomLeagueBtn_SRR.transform, false);
        return home.gameObject;
    }

    private static void Row(LeagueItemLoader item)
    {
        // The parts set here live on the row object itself; Fill then creates the remaining fields
        // as children, and three of them are moved under their areas.
        item.MyBgImg = Own<Image>(item.gameObject);
        item.MyBtn = Own<Button>(item.gameObject);
        item.MyRT = (RectTransform)item.transform;
        item.MyRT.sizeDelta = new Vector2(600f, 80f);
        item.MyCG = Own<CanvasGroup>(item.gameObject);
        item.MyLE = Own<LayoutElement>(item.gameObject);
        // The cup count text sits one level down, under a CupCount child.
        item.CupCountTxt = Add<Text>(Child(item.transform, "CupCount").transform, "CupCountTxt");
        Fill(item);
        item.EditBtnIconImg.transform.SetParent(item.EditBtn.transform, false);
        item.RequiredCoin.transform.SetParent(item.RequiredCoinArea, false);
        item.ProgressSlider.transform.SetParent(item.ProgressBarArea, false);
    }

    private static GameObject TeamPanel(Transform p)
    {
        var team = Add<TeamPnlLoader>(p, "Team");
        // The group title template is a plain object whose only child is a Title text.
        team.GroupTitlePrefab = Child(team.transform, "GroupTitlePrefab");
        Add<Text>(team.GroupTitlePrefab.transform, "Title");
        team.TeamItemPrefab = Template<TeamItemLoader>(team, "TeamItemPrefab", item =>
        {
            item.MyImage = Own<Image>(item.gameObject);
            item.MyButton = Own<Button>(item.gameObject);
        });
        return team.gameObject;
    }

    private static GameObject GroupStagePanel(Transform p)
    {
        var stage = Add<SGKGroupStageLoader>(p, "GroupStage");
        stage.SGKTeamInfoPrefab = Template<SGKTeamInfoLoader>(stage, "SGKTeamInfoPrefab", info => info.MyImage = Own<Image>(info.gameObject));
        // Unlike the other templates, this one is made inactive.
        stage.SGKTeamInfoPrefab.SetActive(false);
        return stage.gameObject;
    }

    private static GameObject KnockoutPanel(Transform p)
    {
        var knockout = Add<SGKKnockoutStageLoader>(p, "KnockoutStage");
        knockout.CupPrefab = Template<Image>(knockout, "CupPrefab", cup => cup.color = new Color(1f, 0.8f, 0.1f));
        return knockout.gameObject;
    }

    private static GameObject FiguresPanel(Transform p)
    {
        var figures = Add<SRRFiguresLoader>(p, "Figures");
        figures.TableItemPrefab = Template<SRRTableItemLoader>(figures, "TableItemPrefab", row => row.MyImage = Own<Image>(row.gameObject));
        return figures.gameObject;
    }

    private static GameObject TopMenu(Transform p)
    {
        var menu = Add<TopMenuLoader>(p, "TopMenu");
        Fill(menu);
        // Fifteen empty kick slots are made on each side, named Kick1 to Kick15.
        for (var i = 1; i <= 15; i++)
        {
            Child(menu.LeftHolder, "Kick" + i);
            Child(menu.RightHolder, "Kick" + i);
        }

        return menu.gameObject;
    }

    private static GameObject CustomLeaguePanel(Transform p)
    {
        var custom = Add<CustomLeaguePnlLoader_SRR>(p, "CustomLeague");
        // The team item template lives in the prefab holder rather than under its panel.
        var item = Add<CustomLeagueTeamItemLoader_SRR>(p, "CustomTeamItem");
        item.MyImg = Own<Image>(item.gameObject);
        item.MyBtn = Own<Button>(item.gameObject);
        custom.TeamItemPrefab = item.gameObject;
        Fill(custom);
        Own<CanvasGroup>(custom.TeamsPnl.gameObject);
        Own<Image>(custom.SelectedTeamsHolder.gameObject);
        Own<Image>(custom.AvailableTeamsHolder.gameObject);
        // The holders are nested into their panels, and both panels into TeamsPnl.
        custom.SelectedTeamsHolder.SetParent(custom.SelectedTeamsPnl, false);
        custom.AvailableTeamsHolder.SetParent(custom.AvailableTeamsPnl, false);
        custom.SelectedTeamsPnl.SetParent(custom.TeamsPnl, false);
        custom.AvailableTeamsPnl.SetParent(custom.TeamsPnl, false);
        return custom.gameObject;
    }

    private static T PromoPopup<T>(Transform p, string name) where T : CrossPromoPopup.PopupLoader
    {
        var popup = Add<T>(p, name);
        popup.MyCanvasGroup = Own<CanvasGroup>(popup.gameObject);
        Own<Animator>(popup.gameObject);
        return popup;
    }

    private static GameObject Child(Transform parent, string name)
    {
        // With SetParent(parent, false), the new object keeps its local position, rotation and
        // scale.
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    private static T Add<T>(Transform parent, string name) where T : Component
    {
        return Child(parent, name).AddComponent<T>();
    }

    private static T Own<T>(GameObject go) where T : Component
    {
        return go.AddComponent<T>();
    }

    /// <summary>A row template kept as a child of its panel, as the loaders that clone it expect.</summary>
    private static GameObject Template<T>(Component panel, string name, Action<T> build) where T : Component
    {
        // The build step runs before Fill, so the fields it sets are kept and only the rest get
        // empty children.
        var row = Add<T>(panel.transform, name);
        build(row);
        Fill(row);
        return row.gameObject;
    }

    /// <summary>
    /// The editor's references: each empty serialized field of a component or GameObject type
    /// gets a child object of that type named after the field.
    /// </summary>
    private static void Fill(Component component)
    {
        // Components whose type is in the same assembly as GameObject, such as Image or Button,
        // are left alone; this also ends the recursion at them.
        if (component.GetType().Assembly == typeof(GameObject).Assembly) return;
        // Each class from the concrete type up to MonoBehaviour, not including it, is read with
        // DeclaredOnly, so each level's fields are seen once.
        for (var t = component.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Only public or SerializeField fields are filled.
                if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                if (f.GetValue(component) != null) continue;
                if (f.FieldType == typeof(GameObject))
                {
                    f.SetValue(component, Child(component.transform, f.Name));
                }
                else if (typeof(Component).IsAssignableFrom(f.FieldType))
                {
                    var child = Child(component.transform, f.Name);
                    // Every GameObject already has a Transform, so a Transform field takes the
                    // child's transform instead of adding a component.
                    var value = typeof(Transform).IsAssignableFrom(f.FieldType) ? child.transform : child.AddComponent(f.FieldType);
                    f.SetValue(component, value);
                    // The new component's own fields are filled in turn, depth first.
                    Fill(value);
                }
            }
        }
    }

    private static void FillAll(Transform t)
    {
        foreach (var component in t.gameObject.GetComponents<Component>()) Fill(component);
        // Each object's components are filled before its children are visited.
        foreach (Transform child in t) FillAll(child);
    }
}
