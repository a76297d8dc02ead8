/*
 * A collapsible chapter row in the home panel. IEInit fills the content area with one league item
 * for each league id in the chapter, builds them one after another, and then collapses the row.
 * Clicking the header hands the row to the parent loader's ToggleChapter. Open and Close set the
 * row height and the LayoutElement minimum height, show or hide the content, and swap the right
 * and down arrow icons.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace App
{
    public class ChapterLoader : MonoBehaviour
    {
        public RectTransform MyRT;
        public LayoutElement MyLE;

        public RectTransform HeaderRT;
        public Image HeaderImg;
        public Button HeaderBtn;
        public Text ChapterNameTxt;

        public RectTransform ContentRT;

        public GameObject RightIcon;
        public GameObject DownIcon;

        public string Name { get; set; }

        private HomePnlLoader _parentLoader;

        private List<GameObject> _leagueItemObjs = new List<GameObject>();

        public SGKManager.SGKChapter MyChapter;

        private void Awake()
        {
            // The row starts in the collapsed icon state, the same state Close sets at the end of
            // IEInit.
            RightIcon.SetActive(true);
            DownIcon.SetActive(false);

            HeaderImg.color = ColorPool.Instance.Blue2;
        }

        public IEnumerator IEInit(SGKManager.SGKChapter chapter, HomePnlLoader parentLoader)
        {
            MyChapter = chapter;
            _parentLoader = parentLoader;

            ChapterNameTxt.text = MyChapter.Id + ". " + MyChapter.Name;
            HeaderBtn.onClick.AddListener(() =>
            {
                _parentLoader.ToggleChapter(this);
            });

            foreach (string id in MyChapter.LeagueIds)
            {
                // An id with no matching league gives null from FirstOrDefault, and that null is
                // still passed on to the item's loader.
                SGKLeague league = ControlCenter.Instance.MySGKManager.Leagues.FirstOrDefault(x => x.Id == id);
                GameObject leagueObj = GameObject.Instantiate(parentLoader.LeagueItemPrefab);
                leagueObj.transform.SetParent(ContentRT, false);

                LeagueItemLoader loader = leagueObj.GetComponent<LeagueItemLoader>();
                loader.MySGKLeague = league;
                loader.MyParentLoader = parentLoader;

                // Waiting on each item's IEInit builds the items one at a time, in LeagueIds
                // order, before the next prefab is created.
                yield return StartCoroutine(loader.IEInit());
            }

            // The row is collapsed only after every item exists, so it starts with only the header
            // showing.
            Close();
        }

        public void Open()
        {
            // Expanded height is header height plus content height, so a header of 80 and content
            // of 400 give 480. The LayoutElement minimum height gets the same value so a parent
            // layout group reserves that space.
            MyRT.sizeDelta = new Vector2(MyRT.sizeDelta.x, HeaderRT.sizeDelta.y + ContentRT.sizeDelta.y);
            MyLE.minHeight = MyRT.sizeDelta.y;

            ContentRT.gameObject.SetActive(true);

            RightIcon.SetActive(false);
            DownIcon.SetActive(true);
        }

        public void Close()
        {
            // Collapsed height is the header alone, and the LayoutElement follows it so the rows
            // below move up.
            MyRT.sizeDelta = new Vector2(MyRT.sizeDelta.x, HeaderRT.sizeDelta.y);
            MyLE.minHeight = MyRT.sizeDelta.y;

            ContentRT.gameObject.SetActive(false);

            RightIcon.SetActive(true);
            DownIcon.SetActive(false);
        }
    }
}
