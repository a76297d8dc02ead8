/*
 * Fills one row of a group table with a team's flag, name and results, and colours the row.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App
{
    public class SGKTeamInfoLoader : MonoBehaviour
    {
        public Image MyImage;
        public Image Flag;
        public Text Name;
        public Transform StatsGroup;

        public Text Pts;
        public Text W;
        public Text D;
        public Text L;
        public Text GD;

        public Team ThisTeam
        {
            get; set;
        }

        public SGKManager.SGKGroup ThisGroup
        {
            get; set;
        }

        private void Awake()
        {
            MyImage.color = ColorPool.Instance.Blue1;
        }

        /// <summary>
        /// Needs ThisTeam set first. It loads the flag sprite by team Id and fills the win, draw,
        /// loss, points and goal-difference texts. It also resets every colour, so a row that was
        /// highlighted before goes back to the plain look. The user's team name is shown in orange.
        /// </summary>
        public void Init()
        {
            Sprite flagSprite = Resources.Load<Sprite>("Textures/Flags/" + ThisTeam.Id);

            Flag.sprite = flagSprite;
            Name.text = ThisTeam.Name;

            W.text = ThisTeam.WinCount.ToString();
            D.text = ThisTeam.DrawCount.ToString();
            L.text = ThisTeam.LoseCount.ToString();

            Pts.text = ThisTeam.PointCount.ToString();
            GD.text = ThisTeam.GDCount.ToString();

            MyImage.color = ColorPool.Instance.Blue1;

            if (ThisTeam.IsMine)
            {
                Name.color = ColorPool.Instance.Orange1;
            }
            else
            {
                Name.color = ColorPool.Instance.White;
            }

            W.color = ColorPool.Instance.White;
            D.color = ColorPool.Instance.White;
            L.color = ColorPool.Instance.White;
            Pts.color = ColorPool.Instance.White;
            GD.color = ColorPool.Instance.White;
        }

        /// <summary>
        /// Turns the row background green. It only recolours the name text, so the stat colours
        /// stay as Init left them.
        /// </summary>
        public void Highlight()
        {
            MyImage.color = ColorPool.Instance.Green;

            if (ThisTeam.IsMine)
            {
                Name.color = ColorPool.Instance.Orange1;
            }
            else
            {
                Name.color = ColorPool.Instance.White;
            }
        }
    }
}
