/*
 * Builds the group-stage view. It adds a row for each team of the user's group, ordered by
 * AppUtils.SortByPoint and highlighted when qualified, then a MatchInfo row for each group match.
 * Each IEInit call clears both holders first, so it can be rerun to refresh the view. Team rows
 * are copies of SGKTeamInfoPrefab, a template that is switched on only while the copies are made.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Gamelogic;
using UnityEngine;
using UnityEngine.UI;

namespace App
{
	public class SGKGroupStageLoader : MonoBehaviour
	{
		//Group
		[Header("Group")]
		public Image GroupHeaderBgImg;
		public Text GroupName;
		public Transform TeamsHolder;
		public GameObject SGKTeamInfoPrefab;
		
		//Matches
		[Header("Matches")]
		public Transform MatchesHolder;

		private void Awake()
		{
			GroupHeaderBgImg.color = ColorPool.Instance.Blue2;
		}

		public IEnumerator IEInit()
		{
			//Reset
			if (TeamsHolder.childCount > 0)
			{
				TeamsHolder.DestroyChildren();
			}

			SGKManager thisSGKManager = ControlCenter.Instance.MySGKManager;

			//Show SGKTeamInfo Prefab
			SGKTeamInfoPrefab.SetActive(true); 

			//Teams
			List<Team> teams = thisSGKManager.CurLeague.GetMyGroup().Teams.ToList();
			// The group's teams are copied into a new list before sorting, and the rows follow the
			// sorted order.
			teams = AppUtils.SortByPoint(teams);

			foreach (Team team in teams)
			{
				GameObject obj = GameObject.Instantiate(SGKTeamInfoPrefab);
				obj.name = team.Name;
				obj.transform.SetParent(TeamsHolder, false);

				SGKTeamInfoLoader info = obj.GetComponent<SGKTeamInfoLoader>();
				info.ThisTeam = team;
				info.ThisGroup = thisSGKManager.CurLeague.GetMyGroup();
				info.Init();

				// Highlight runs after Init, so its styling sits on top of what Init set for
				// qualified teams.
				if (info.ThisTeam.IsQualified)
				{
					info.Highlight();
				}
			}
			
			//Hide SGKTeamInfo Prefab
			SGKTeamInfoPrefab.SetActive(false); 

			GroupName.text = thisSGKManager.CurLeague.GetMyGroup().Name;
			GroupName.alignment = TextAnchor.MiddleLeft;

			//Matches
			LoadMatches();

			// All work is done before this single yield, so a caller waiting on the coroutine
			// resumes one frame after the view is built.
			yield return null;
		}

		private void LoadMatches()
		{
			//Reset
			if (MatchesHolder.childCount > 0)
			{
				MatchesHolder.DestroyChildren();
			}

			var thisSGKManager = ControlCenter.Instance.MySGKManager;

			foreach (var match in thisSGKManager.CurLeague.GetGroupMatches())
			{
				GameObject obj = GameObject.Instantiate(PrefabPool.Instance.MatchInfo);
				obj.transform.SetParent(MatchesHolder, false);

				MatchInfoLoader info = obj.GetComponent<MatchInfoLoader>();
				info.Init(match);
			}
		}
	}
}
