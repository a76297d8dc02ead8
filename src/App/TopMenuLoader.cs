/*
 * Shows the two teams, their goal counts and one row of kick-result icons per side. Awake collects
 * the child transforms of LeftHolder and RightHolder as ordered icon slots. Init sets flags, names
 * and zero scores and clears earlier icons. Each UpdateGoal call adds one green or red icon to the
 * next free slot on one side and raises that side's score on a goal. ResetKickIcons lets the same
 * slots be filled again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace App
{
    public class TopMenuLoader : MonoBehaviour
    {
        #region Public fields
        #endregion

        #region Enums

        public enum Position
        {
            Left,
            Right
        }

        #endregion

        #region Editor fields

        public Transform Top;
        public Image TopImgBg;
        public Transform LeftHolder;
        public Transform RightHolder;

        public Image GoalImgBg;
        public Image LeftFlag;
        public Image RightFlag;
        public Text LeftName;
        public Text RightName;
        public Text LeftGoal;
        public Text RightGoal;

        #endregion

        #region Private fields

        /// <summary>
        /// Index of the next free slot on each side; it equals the number of kicks recorded on that
        /// side since the last reset.
        /// </summary>
        private int _leftIndex = 0;
        private int _rightIndex = 0;
        private int _goalA = 0;
        private int _goalB = 0;

        /// <summary>
        /// Icons created on each side, kept so ResetKickIcons can destroy them.
        /// </summary>
        private List<GameObject> _leftIcons = new List<GameObject>();
        private List<Transform> _leftHolders = new List<Transform>();
        private List<GameObject> _rightIcons = new List<GameObject>();
        private List<Transform> _rightHolders = new List<Transform>();
        #endregion

        #region Private methods

        private void Awake()
        {
            // Slots are taken in the holders' child order, so the first kick on a side goes into
            // its first child.
            foreach (Transform t in LeftHolder)
            {
                _leftHolders.Add(t);
            }

            foreach (Transform t in RightHolder)
            {
                _rightHolders.Add(t);
            }

            TopImgBg.color = ColorPool.Instance.Blue2;
            GoalImgBg.color = ColorPool.Instance.Blue2;
        }


        public void Init(string teamAId, string teamBId)
        {
            LeftFlag.sprite = Resources.Load<Sprite>("Textures/Flags/" + teamAId);
            // The displayed names are the upper-cased team Ids, not team names.
            LeftName.text = teamAId.ToUpper();
            RightFlag.sprite = Resources.Load<Sprite>("Textures/Flags/" + teamBId);
            RightName.text = teamBId.ToUpper();

            LeftGoal.text = RightGoal.text = "0";

            ResetKickIcons();

            _goalA = 0;
            _goalB = 0;
        }

        /// <summary>
        /// Each call records one kick for one side. For example, if Left scores then misses, _goalA
        /// goes from 0 to 1 and LeftGoal shows "1", a green icon goes into slot 0 and a red one
        /// into slot 1, and _leftIndex ends at 2. More kicks on a side than it has slots makes the
        /// slot list indexer throw.
        /// </summary>
        public void UpdateGoal(Position position, bool isGoal)
        {
            if (isGoal)
            {
                if (position == Position.Left)
                {
                    _goalA++;
                    LeftGoal.text = _goalA.ToString();
                }
                else
                {
                    _goalB++;
                    RightGoal.text = _goalB.ToString();
                }
            }

            GameObject bItem = null;
            if (isGoal)
            {
                bItem = Instantiate(PrefabPool.Instance.GreenKickIcon);
            }
            else
            {
                bItem = Instantiate(PrefabPool.Instance.RedKickIcon);
            }

            if (position == Position.Left)
            {
                bItem.transform.SetParent(_leftHolders[_leftIndex], false);
                _leftIndex++;
                _leftIcons.Add(bItem);
            }
            else
            {
                bItem.transform.SetParent(_rightHolders[_rightIndex], false);
                _rightIndex++;
                _rightIcons.Add(bItem);
            }
        }

        /// <summary>
        /// Destroys the icons and rewinds both slot indexes to 0. Scores are not touched here; Init
        /// zeroes them separately.
        /// </summary>
        public void ResetKickIcons()
        {
            if (_leftIcons.Count > 0)
            {
                foreach (GameObject go in _leftIcons)
                {
                    Destroy(go);
                }
            }

            if (_rightIcons.Count > 0)
            {
                foreach (GameObject go in _rightIcons)
                {
                    Destroy(go);
                }
            }

            _leftIndex = 0;
            _rightIndex = 0;
        }
        #endregion
    }
}
