/*
 * Builds and animates the team selection panel. Awake records the editor-placed positions of the
 * Top and Mid panels as targets and moves both panels to start positions. IEInit clears Content,
 * clones the group-title and team-item templates for the current game mode, then moves the panels
 * to their targets, and IEExit moves them back. Canvas events stay locked for the whole of each
 * coroutine. Clicks on the created items come back through SelectItem, which keeps one highlighted
 * item and passes the pick to the SGK or SRR manager.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace App
{
    public class TeamPnlLoader : MonoBehaviour
    {
        #region Public fields

        /// <summary>
        /// Currently highlighted entry; null until the first SelectItem call.
        /// </summary>
        public TeamItemLoader MySelectionGroupItemLoader
        {
            get;
            set;
        }

        #endregion

        #region Editor fields

        public RectTransform Top;
        private Vector2 _startTopPos;
        private Vector2 _endTopPos;

        public RectTransform Mid;
        private Vector2 _startMidPos;
        private Vector2 _desMidPos;

        public Transform Content;
        public GameObject GroupTitlePrefab;
        public GameObject TeamItemPrefab;

        #endregion

        #region Private fields

        #endregion

        #region Private funcs

        /// <summary>
        /// The positions set in the editor become the targets for IEInit. Each panel's start
        /// differs in one axis only: Top starts at y = 600 with its editor x, and Mid starts at x =
        /// 800 with its editor y.
        /// </summary>
        private void Awake()
        {
            //top
            _startTopPos = new Vector2(Top.anchoredPosition.x, 600);
            _endTopPos = Top.anchoredPosition;
            Top.anchoredPosition = _startTopPos;

            //mid
            _startMidPos = new Vector2(800, Mid.anchoredPosition.y);
            _desMidPos = Mid.anchoredPosition;
            Mid.anchoredPosition = _startMidPos;

            // Both templates are left active here; IEInit later decides which of them stays
            // visible for the current mode.
            GroupTitlePrefab.SetActive(true);
            TeamItemPrefab.SetActive(true);
        }

        public IEnumerator IEInit()
        {
            EventManager.CanvasEvent.Lock();

            //reset content
            if (Content.childCount > 0)
            {
                // Destroy takes effect at the end of the frame, so the old children are still
                // present while the new items are added below.
                foreach (Transform t in Content)
                {
                    Destroy(t.gameObject);
                }
            }

            // An earlier run hid the item template after cloning; copies of it must start active.
            TeamItemPrefab.SetActive(true);

            // SGK mode lays out one title per group followed by that group's teams, in the order
            // the league stores them. SRR mode lists all league teams sorted by Name, with no
            // titles.
            if (ControlCenter.Instance.CurGameMode == ControlCenter.GameMode.SGK)
            {
                GroupTitlePrefab.SetActive(true);

                //sgk mode
                foreach (SGKManager.SGKGroup group in ControlCenter.Instance.MySGKManager.CurLeague.Groups)
                {
                    //title
                    GameObject bGroup = Instantiate(GroupTitlePrefab);
                    bGroup.name = group.Name;
                    bGroup.transform.SetParent(Content, false);
                    // The title template's first child must carry a Text component, or
                    // GetComponent returns null and this assignment throws.
                    bGroup.transform.GetChild(0).GetComponent<Text>().text = group.Name;

                    foreach (Team team in group.Teams)
                    {
                        GameObject bItem = Instantiate(TeamItemPrefab);
                        bItem.name = team.Name;
                        bItem.transform.SetParent(Content, false);
                        TeamItemLoader itemLoader = bItem.GetComponent<TeamItemLoader>();
                        itemLoader.InitSGKTeam(group, team, this);
                    }
                }

                // Hiding the template does not affect the titles already cloned, which stay
                // active.
                GroupTitlePrefab.SetActive(false);
            }
            else if (ControlCenter.Instance.CurGameMode == ControlCenter.GameMode.SRR)
            {
                GroupTitlePrefab.SetActive(false);

                //srr mode
                foreach (Team team in ControlCenter.Instance.MySRRManager.CurLeague.Teams.OrderBy(x => x.Name))
                {
                    GameObject bItem = Instantiate(TeamItemPrefab);
                    bItem.name = team.Name;
                    bItem.transform.SetParent(Content, false);
                    TeamItemLoader itemLoader = bItem.GetComponent<TeamItemLoader>();
                    itemLoader.InitSRRTeam(team, this);
                }
            }


            // Hidden after cloning in either mode; the item clones already made stay active.
            TeamItemPrefab.SetActive(false);


            //end pos
            StartCoroutine(CanvasManager.Instance.IEMoveObject(Top.gameObject, _endTopPos, 0f));
            // Top's move is started without waiting. Only Mid's move is awaited, so Unlock runs
            // once Mid reaches its target.
            yield return StartCoroutine(CanvasManager.Instance.IEMoveObject(Mid.gameObject, _desMidPos, 0f));

            EventManager.CanvasEvent.Unlock();
        }

        /// <summary>
        /// Reverses IEInit's move, sending both panels back to the start positions from Awake, with
        /// events locked for the same span.
        /// </summary>
        public IEnumerator IEExit()
        {
            EventManager.CanvasEvent.Lock();
            StartCoroutine(CanvasManager.Instance.IEMoveObject(Top.gameObject, _startTopPos, 0f));
            yield return StartCoroutine(CanvasManager.Instance.IEMoveObject(Mid.gameObject, _startMidPos, 0f));
            EventManager.CanvasEvent.Unlock();
        }

        /// <summary>
        /// The old item is deselected before the new one is assigned, so picking the same item
        /// again still ends with it selected and repeats the PickTeam call. The pick goes to the
        /// manager that matches the current mode; in any other mode only the colours change.
        /// </summary>
        public void SelectItem(TeamItemLoader loader)
        {
            if (MySelectionGroupItemLoader != null)
            {
                MySelectionGroupItemLoader.Deselect();
            }

            MySelectionGroupItemLoader = loader;
            MySelectionGroupItemLoader.Select();

            if (ControlCenter.Instance.CurGameMode == ControlCenter.GameMode.SGK)
            {
                ControlCenter.Instance.MySGKManager.PickTeam(loader.MySGKGroup, loader.MyTeam);
            }
            else if (ControlCenter.Instance.CurGameMode == ControlCenter.GameMode.SRR)
            {
                ControlCenter.Instance.MySRRManager.PickTeam(loader.MyTeam);
            }
        }

        #endregion
    }
}
