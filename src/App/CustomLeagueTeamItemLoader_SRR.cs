/*
 * One selectable team entry. Init stores the team, loads its flag sprite from Textures/Flags by
 * team id and shows the name. A click hands the item to the panel's Select, which moves it between
 * holders and flips IsSelected.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App
{
    public class CustomLeagueTeamItemLoader_SRR : MonoBehaviour
    {
        public Image MyImg;
        public Button MyBtn;
        public Image FlagImg;
        public Text NameTxt;

        private CustomLeaguePnlLoader_SRR _parentLoader;
        private Team _team;

        public Team MyTeam
        {
            get { return _team; }
        }
        public bool IsSelected { get; set; }

        private void Awake()
        {
            MyImg.color = ColorPool.Instance.Blue1;
        }

        public void Init(Team team, CustomLeaguePnlLoader_SRR parentLoader)
        {
            _team = team;
            _parentLoader = parentLoader;
            FlagImg.sprite = Resources.Load<Sprite>("Textures/Flags/" + _team.Id);
            NameTxt.text = _team.Name;

            MyBtn.onClick.AddListener(() =>
            {
                _parentLoader.Select(this);
            });
        }
    }
}
