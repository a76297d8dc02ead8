/*
 * Fills one league row from either an SGK or an SRR league, set by HomePnlLoader before IEInit
 * runs. It picks colors, badges and the click action from the league's IsAvailable, IsUnlocked and
 * IsAchieved flags. Clicking an unlocked row reports to MyParentLoader.SelectLeagueItem, and
 * clicking a locked but available row starts the coin purchase in IEUnlock, which redraws the row
 * through IEInit. An unavailable row's click names the league it depends on. Select and UnSelect
 * only recolor the background as the parent tracks selection.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace App
{
  public class LeagueItemLoader : MonoBehaviour
  {
    public Image MyBgImg;
    public Button MyBtn;
    public RectTransform MyRT;
    public CanvasGroup MyCG;

    public LayoutElement MyLE;
    public Text Name;
    public Button EditBtn;
    public Image EditBtnIconImg;

    public GameObject Cup;
    public Text CupCountTxt;
    public Transform RequiredCoinArea;
    public Text RequiredCoin;
    public Transform ProgressBarArea;
    public Slider ProgressSlider;

    /// <summary>
    /// Set by HomePnlLoader right after cloning; IEInit sets up each of the two league properties
    /// that is non-null.
    /// </summary>
    public HomePnlLoader MyParentLoader { get; set; }
    public SGKLeague MySGKLeague { get; set; }
    public SRRLeague MySRRLeague { get; set; }

    /// <summary>
    /// All optional badges start hidden, and IEInit turns on the ones the league needs.
    /// </summary>
    private void Awake()
    {
      MyBgImg.color = ColorPool.Instance.Blue1;
      EditBtnIconImg.color = ColorPool.Instance.Orange1;

      EditBtn.gameObject.SetActive(false);
      Cup.SetActive(false);
      CupCountTxt.transform.parent.gameObject.SetActive(false);
      RequiredCoinArea.gameObject.SetActive(false);
      ProgressBarArea.gameObject.SetActive(false);
    }

    public IEnumerator IEInit()
    {
      // Pins the layout minimums to the prefab's own size so the layout group keeps the row at
      // that size.
      MyLE.minHeight = MyRT.sizeDelta.y;
      MyLE.minWidth = MyRT.sizeDelta.x;

      if (MySGKLeague != null)
      {
        Name.text = MySGKLeague.Name;

        // Three looks: unavailable rows fade to 0.75 alpha and show the price; available but
        // locked rows show the price and buy on click; unlocked rows select on click and show cup
        // and progress.
        if (MySGKLeague.IsAvailable)
        {
          MyCG.alpha = 1f;

          if (MySGKLeague.IsUnlocked)
          {
            // Listeners are cleared first because IEUnlock reruns IEInit on the same row;
            // otherwise one click would fire both Unlock and PreSelect.
            MyBtn.onClick.RemoveAllListeners();
            MyBtn.onClick.AddListener(() =>
            {
              PreSelect();
            });

            MyBgImg.color = ColorPool.Instance.Blue1;
            RequiredCoinArea.gameObject.SetActive(false);
            
            Cup.SetActive(MySGKLeague.IsAchieved);

            // The cup count comes from the "<id>_cup_count" pref and is 0 when the pref is absent.
            if (Cup.activeSelf)
            {
              int cupCount = ExtendedPlayerPrefs.GetInt(MySGKLeague.Id + "_cup_count", 0);
              CupCountTxt.text = cupCount.ToString();
              CupCountTxt.transform.parent.gameObject.SetActive(true);
            }

            // The progress bar appears once the league has saved data, with the slider set to its
            // Progress.
            if (MySGKLeague.HasSavedData())
            {
              ProgressBarArea.gameObject.SetActive(true);
              ProgressSlider.value = MySGKLeague.Progress;
            }
          }
          else
          {
            MyBtn.onClick.RemoveAllListeners();
            MyBtn.onClick.AddListener(() =>
            {
              Unlock();
            });

            MyBgImg.color = ColorPool.Instance.Grey;
            RequiredCoinArea.gameObject.SetActive(true);
            RequiredCoin.text = MySGKLeague.Price.ToString();
          }
        }
        else
        {
          MyCG.alpha = 0.75f;
          MyBgImg.color = ColorPool.Instance.Grey;
          RequiredCoinArea.gameObject.SetActive(true);
          RequiredCoin.text = MySGKLeague.Price.ToString();

          // RequiredCup is passed to FindLeague as an id, and the found league's name fills the
          // not-available message.
          string requiredLeagueName = ControlCenter.Instance.MySGKManager.FindLeague(MySGKLeague.RequiredCup).Name;

          MyBtn.onClick.RemoveAllListeners();
          MyBtn.onClick.AddListener(() =>
          {
            string msg = string.Format(LanguageManager.Instance.CurModel.MsgLeagueNotAvailable, requiredLeagueName);
            PopupUtils.LoadMessage(msg);
          });
        }
      }


      if (MySRRLeague != null)
      {
        Name.text = MySRRLeague.Name;
        if (MySRRLeague.IsAvailable)
        {
          MyCG.alpha = 1f;

          if (MySRRLeague.IsUnlocked)
          {
            MyBtn.onClick.RemoveAllListeners();
            MyBtn.onClick.AddListener(() =>
            {
              PreSelect();
            });

            MyBgImg.color = ColorPool.Instance.Blue1;
            RequiredCoinArea.gameObject.SetActive(false);

            Cup.SetActive(MySRRLeague.IsAchieved);

            if (Cup.activeSelf)
            {
              int cupCount = ExtendedPlayerPrefs.GetInt(MySRRLeague.Id + "_cup_count", 0);
              CupCountTxt.text = cupCount.ToString();
              CupCountTxt.transform.parent.gameObject.SetActive(true);
            }

            if (MySRRLeague.HasSavedData())
            {
              ProgressBarArea.gameObject.SetActive(true);
              ProgressSlider.value = MySRRLeague.Progress;
            }
          }
          else
          {
            MyBtn.onClick.RemoveAllListeners();
            MyBtn.onClick.AddListener(() =>
            {
              Unlock();
            });

            MyBgImg.color = ColorPool.Instance.Grey;
            RequiredCoinArea.gameObject.SetActive(true);
            RequiredCoin.text = MySRRLeague.Price.ToString();
          }
        }
        else
        {
          MyCG.alpha = 0.75f;
          MyBgImg.color = ColorPool.Instance.Grey;
          RequiredCoinArea.gameObject.SetActive(true);
          RequiredCoin.text = MySRRLeague.Price.ToString();

          // If no SRR league's id equals RequiredCup, First throws InvalidOperationException.
          string requiredLeagueName = ControlCenter.Instance.MySRRManager.Leagues.First(x => x.Id == MySRRLeague.RequiredCup).Name;

          MyBtn.onClick.RemoveAllListeners();
          MyBtn.onClick.AddListener(() =>
          {
            string msg = string.Format(LanguageManager.Instance.CurModel.MsgLeagueNotAvailable, requiredLeagueName);
            PopupUtils.LoadMessage(msg);
          });
        }

        // Custom SRR leagues get an edit button that stores the id in Vars.EditingLeagueId before
        // switching to edit mode.
        if (MySRRLeague.IsCustom)
        {
          EditBtn.gameObject.SetActive(true);
          EditBtn.onClick.RemoveAllListeners();
          EditBtn.onClick.AddListener(() =>
          {
            Vars.EditingLeagueId = MySRRLeague.Id;

            Debug.Log("[IEInit] MySRRLeague.Id=" + MySRRLeague.Id, this);
            EventManager.SelectEditMode();
          });
        }
      }

      // The single frame wait keeps IEInit a coroutine that callers can yield on.
      yield return null;
    }

    private void PreSelect()
    {
      MyParentLoader.SelectLeagueItem(this);
    }

    /// <summary>
    /// Red marks the selected row; UnSelect puts back Blue1 or Grey depending on the unlock flag.
    /// </summary>
    public void Select()
    {
      MyBgImg.color = ColorPool.Instance.Red;
    }

    public void UnSelect()
    {
      if (MySGKLeague != null)
      {
        if (MySGKLeague.IsUnlocked)
        {
          MyBgImg.color = ColorPool.Instance.Blue1;
        }
        else
        {
          MyBgImg.color = ColorPool.Instance.Grey;
        }
      }
      if (MySRRLeague != null)
      {
        if (MySRRLeague.IsUnlocked)
        {
          MyBgImg.color = ColorPool.Instance.Blue1;
        }
        else
        {
          MyBgImg.color = ColorPool.Instance.Grey;
        }
      }
    }

    private void Unlock()
    {
      StartCoroutine(IEUnlock());
    }

    /// <summary>
    /// Enough coins let the purchase go ahead. The confirm popup is awaited until it unloads.
    /// Cancelling leaves the league locked; confirming unlocks it, rebuilds the row and then
    /// deducts the price.
    /// </summary>
    private IEnumerator IEUnlock()
    {
      if (MySGKLeague != null)
      {
        // Coins are checked before the popup, e.g. 80 coins against a price of 100 shows the
        // not-enough-coin message and no confirm.
        if (ProfileManager.Instance.MyProfile.Coin >= MySGKLeague.Price)
        {
          GameObject confirmObj = PopupUtils.LoadConfirm(LanguageManager.Instance.CurModel.MsgConfirm_UnlockLeague);
          var loader = confirmObj.GetComponent<PopupConfirmLoader>();
          while (loader.IsUnloaded == false) yield return null;

          if (loader.IsConfirmed == false) yield break;

          // The profile decides the unlock from the id and price; the row is redrawn with the
          // returned flag, and the price is then taken through DecreaseCoin.
          MySGKLeague.IsUnlocked = ProfileManager.Instance.MyProfile.IsLeagueUnlocked(MySGKLeague.Id, MySGKLeague.Price);
          yield return StartCoroutine(IEInit());
          EventManager.DecreaseCoin(MySGKLeague.Price);
        }
        else
        {
          PopupUtils.LoadMessage(LanguageManager.Instance.CurModel.MsgLeagueNotEnoughCoin);
        }
      }

      if (MySRRLeague != null)
      {
        if (ProfileManager.Instance.MyProfile.Coin >= MySRRLeague.Price)
        {
          GameObject confirmObj = PopupUtils.LoadConfirm(LanguageManager.Instance.CurModel.MsgConfirm_UnlockLeague);
          var loader = confirmObj.GetComponent<PopupConfirmLoader>();
          while (loader.IsUnloaded == false) yield return null;

          if (loader.IsConfirmed == false) yield break;

          MySRRLeague.IsUnlocked = ProfileManager.Instance.MyProfile.IsLeagueUnlocked(MySRRLeague.Id, MySRRLeague.Price);
          yield return StartCoroutine(IEInit());
          EventManager.DecreaseCoin(MySRRLeague.Price);
        }
        else
        { 
          PopupUtils.LoadMessage(LanguageManager.Instance.CurModel.MsgLeagueNotEnoughCoin);
        }
      }

    }
  }
}
