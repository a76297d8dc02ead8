/*
 * Drives one clickable team entry in the team picker list. An Init method stores the team, colours
 * the background, loads the flag sprite from Resources by team Id and hooks the button. A click
 * then hands this entry to the owning TeamPnlLoader's SelectItem, which calls Select or Deselect
 * to recolour it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App
{
    public class TeamItemLoader : MonoBehaviour
    {
        #region Editor fields

        public Image MyImage;
        public Button MyButton;
        public Image Flag;
        public Text Name;

        #endregion

        #region Public fields

        public Team MyTeam
        {
            get;
            private set;
        }

        public SGKManager.SGKGroup MySGKGroup
        {
            get;
            private set;
        }

        #endregion

        #region Private fields

        private TeamPnlLoader _parentLoader;

        #endregion

        #region Public methods

        /// <summary>
        /// Each call adds one more click listener, because AddListener appends to any already
        /// registered.
        /// </summary>
        public void InitSGKTeam(SGKManager.SGKGroup group, Team team, TeamPnlLoader parentLoader)
        {
            _parentLoader = parentLoader;

            MySGKGroup = group;
            MyTeam = team;

            MyImage.color = ColorPool.Instance.Blue1;

            //load sprite
            Flag.sprite = Resources.Load<Sprite>("Textures/Flags/" + MyTeam.Id);
            Name.text = MyTeam.Name;

            MyButton.onClick.AddListener(() =>
            {
                Debug.Log("name=" + MyTeam.Name + " id=" + MyTeam.Id);
                _parentLoader.SelectItem(this);
            });
        }

        /// <summary>
        /// Same as InitSGKTeam but does not assign MySGKGroup, so only MyTeam is meaningful for
        /// entries built here.
        /// </summary>
        public void InitSRRTeam(Team team, TeamPnlLoader parentLoader)
        {
            _parentLoader = parentLoader;
            MyTeam = team;

            MyImage.color = ColorPool.Instance.Blue1;

            // The path is "Textures/Flags/" plus the team Id; an Id with no matching sprite leaves
            // Flag.sprite null, as Resources.Load returns null.
            Flag.sprite = Resources.Load<Sprite>("Textures/Flags/" + MyTeam.Id);
            Name.text = MyTeam.Name;

            MyButton.onClick.AddListener(() =>
            {
                Debug.Log("My team: " + MyTeam.Name + " Id " + MyTeam.Id);
                _parentLoader.SelectItem(this);
            });
        }

        public void Select()
        {
            MyImage.color = ColorPool.Instance.Red;
        }

        public void Deselect()
        {
            MyImage.color = ColorPool.Instance.Blue1;
        }
        #endregion
    }
}
