/*
 * Fills one row of a league table from a snapshot string, or turns the row into the column header
 * when the snapshot is null. Init splits the snapshot on '+' and writes the position, the name and
 * seven stat fields into the row's Text components. It then picks a background colour from the
 * position and a rank-change icon by comparing the first two fields. A row flagged as the user's
 * gets its own colour, and IsMine reports that flag to callers. Awake caches the name and stats
 * RectTransforms and the stats holder's starting width.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App
{
    public class SRRTableItemLoader : MonoBehaviour
    {
        #region Public fields

        /// <summary>
        /// Init sets this to true when the snapshot's eleventh field is exactly "True"; Init never
        /// sets it back to false.
        /// </summary>
        public bool IsMine
        {
            get;
            private set;
        }

        #endregion

        #region Editor fields

        public Image MyImage;
        public Image PosStatusIcon;
        public Text PositionTxt;
        public Text NameTxt;
        public Transform StatsHolder;
        public Text WinTxt;
        public Text DrawTxt;
        public Text LoseTxt;
        public Text FTxt;
        public Text ATxt;
        public Text GDTxt;
        public Text PtsTxt;

        #endregion

        #region Private fields

        private SRRFiguresLoader _parentLoader;
        RectTransform _rtNameTxt;
        RectTransform _rtStatsHolder;
        float _rtStatsHolderWidth;
        bool _isShowingFull = true;

        #endregion

        #region Public funcs

        public enum PosEnum
        {
            Down,
            Up,
            Same
        }

        #endregion

        #region Private funcs

        private void Awake()
        {
            _rtNameTxt = NameTxt.GetComponent<RectTransform>();
            _rtStatsHolder = StatsHolder.GetComponent<RectTransform>();
            // Read in Awake, before any Init call, so this is the stats holder's width as laid out
            // in the editor.
            _rtStatsHolderWidth = _rtStatsHolder.sizeDelta.x;
        }

        /// <summary>
        /// A non-null snapshot must hold at least eleven '+'-separated fields (indexes 0 to 10), or
        /// indexing data throws. data[0] must parse as an int, and so must data[1] unless data[0]
        /// is 0.
        /// </summary>
        public void Init(string snapshot, SRRFiguresLoader loader)
        {
            _parentLoader = loader;

            // Null builds the header row: column labels in place of numbers, the rank icon hidden
            // and a distinct background colour.
            if (snapshot == null)
            {
                PosStatusIcon.enabled = false;
                PositionTxt.text = "#";
                NameTxt.text = "Name";
                WinTxt.text = "W";
                DrawTxt.text = "D";
                LoseTxt.text = "L";
                FTxt.text = "F";
                ATxt.text = "A";
                GDTxt.text = "GD";
                PtsTxt.text = "Pts";

                MyImage.color = ColorPool.Instance.Blue2;
            }
            else
            {
                string[] data = snapshot.Split('+');

                PositionTxt.text = data[1];
                // Position "0" shows as a blank cell, but the raw "0" is still used below for the
                // colour and icon choice, where it gets the default colour.
                if (data[1] == "0")
                    PositionTxt.text = string.Empty;
                NameTxt.text = data[2];
                WinTxt.text = data[3];
                DrawTxt.text = data[4];
                LoseTxt.text = data[5];
                FTxt.text = data[6];
                ATxt.text = data[7];
                GDTxt.text = data[8];
                PtsTxt.text = data[9];

                //for highlight
                if (data[1] == "1" || data[1] == "2" || data[1] == "3")
                {
                    // Positions are compared as strings, so "1", "2" and "3" match here but a
                    // padded "01" would not; "18" to "20" get the bottom colour below.
                    MyImage.color = ColorPool.Instance.ItemHighlight_Table_Top3;
                }
                else if (data[1] == "18" || data[1] == "19" || data[1] == "20")
                {
                    MyImage.color = ColorPool.Instance.ItemHighlight_Table_Bot3;
                }
                else
                {
                    MyImage.color = ColorPool.Instance.Blue1;
                }

                // A data[0] of 0 is treated as no change. Otherwise a smaller data[0] than data[1]
                // picks DownRank. For example, 4 and 6 gives 4 < 6 and a red down icon, while 6
                // and 4 gives a green up icon; equal values fall to the orange same icon.
                if (int.Parse(data[0]) == 0)
                {
                    PosStatusIcon.sprite = ResourcePool.Instance.SameRank;
                    PosStatusIcon.color = ColorPool.Instance.Orange1;
                }
                else if (int.Parse(data[0]) < int.Parse(data[1]))
                {
                    PosStatusIcon.sprite = ResourcePool.Instance.DownRank;
                    PosStatusIcon.color = ColorPool.Instance.Red;
                }
                else if (int.Parse(data[0]) > int.Parse(data[1]))
                {
                    PosStatusIcon.sprite = ResourcePool.Instance.UpRank;
                    PosStatusIcon.color = ColorPool.Instance.Green;
                }
                else
                {
                    PosStatusIcon.sprite = ResourcePool.Instance.SameRank;
                    PosStatusIcon.color = ColorPool.Instance.Orange1;
                }

                // This runs after the position colour is set, so HighlightMine replaces the top,
                // bottom or default colour on the user's row.
                if (data[10] == "True")
                {
                    IsMine = true;
                    HighlightMine();
                }
            }

            // Runs for both header and data rows, so the visibility of the W, D, L, F and A
            // columns always follows _isShowingFull.
            WinTxt.enabled = _isShowingFull;
            DrawTxt.enabled = _isShowingFull;
            LoseTxt.enabled = _isShowingFull;
            FTxt.enabled = _isShowingFull;
            ATxt.enabled = _isShowingFull;
        }

        private void HighlightMine()
        {
            MyImage.color = ColorPool.Instance.Orange2;
        }

        #endregion
    }
}
