using System.Collections;
using Gamelogic;
using UnityEngine;

namespace App
{
    /// <summary>
    /// The SRR league panel: the table as the current round's snapshot gives it, and that
    /// round's matches.
    /// </summary>
    public class SRRFiguresLoader : MonoBehaviour
    {
        public Transform TableHolder;
        public GameObject TableItemPrefab;
        public Transform MatchesHolder;

        private void Awake()
        {
            // The template stays hidden; only its clones show.
            TableItemPrefab.SetActive(false);
        }

        public IEnumerator IEInit()
        {
            TableHolder.DestroyChildren();
            MatchesHolder.DestroyChildren();

            SRRRound round = ControlCenter.Instance.MySRRManager.CurRound;

            TableItemPrefab.SetActive(true);
            AddTableItem(null);
            foreach (string snapshot in round.SnapshotTeams.Split('/'))
            {
                AddTableItem(snapshot);
            }
            TableItemPrefab.SetActive(false);

            foreach (Match match in round.Matches)
            {
                GameObject obj = Instantiate(PrefabPool.Instance.MatchInfo);
                obj.transform.SetParent(MatchesHolder, false);
                obj.GetComponent<MatchInfoLoader>().Init(match);
            }

            yield return null;
        }

        /// <summary>
        /// A null snapshot makes the header row.
        /// </summary>
        private void AddTableItem(string snapshot)
        {
            GameObject obj = Instantiate(TableItemPrefab);
            obj.transform.SetParent(TableHolder, false);
            obj.GetComponent<SRRTableItemLoader>().Init(snapshot, this);
        }
    }
}
