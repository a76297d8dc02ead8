/*
 * Shows the current knockout round: it clears the holder, then adds a MatchInfo row for each match
 * in MySGKManager.CurMatches. Awake hides CupPrefab, so it acts as a template, copied and
 * activated above the rows only when exactly one match remains.
 */
using System.Collections;
using System.Collections.Generic;
using Gamelogic;
using UnityEngine;

namespace App
{
	public class SGKKnockoutStageLoader : MonoBehaviour
	{
		public GameObject CupPrefab;

		public Transform Holder;

		private void Awake()
		{
			CupPrefab.SetActive(false);
		}

		public IEnumerator IEInit()
		{
			//Reset
			if (Holder.childCount > 0)
			{
				Holder.DestroyChildren();
			}

			// With exactly one match, e.g. the final, the cup copy is added first so it sits above
			// the match row; with zero matches the holder stays empty.
			if (ControlCenter.Instance.MySGKManager.CurMatches.Count == 1)
			{
				GameObject obj = GameObject.Instantiate(CupPrefab);
				obj.SetActive(true);
				obj.transform.SetParent(Holder, false);
			}

			for (int i = 0; i < ControlCenter.Instance.MySGKManager.CurMatches.Count; i++)
			{
				GameObject obj = GameObject.Instantiate(PrefabPool.Instance.MatchInfo);
				obj.transform.SetParent(Holder, false);

				MatchInfoLoader info = obj.GetComponent<MatchInfoLoader>();
				info.Init(ControlCenter.Instance.MySGKManager.CurMatches[i]);
			}
			
			yield return null;
		}
	}
}
