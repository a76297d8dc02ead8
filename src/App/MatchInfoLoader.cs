/*
 * Fills one match row: each team's flag sprite is loaded from Resources by team id and its
 * upper-cased id is shown as its name, then the two scores are coloured by who leads. Awake turns
 * on rich text for both score labels, and Init applies the row and name highlights for the user.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App
{
	public class MatchInfoLoader : MonoBehaviour
	{
		[SerializeField] public Image MyImage;
		[SerializeField] public Image FlagA;
		[SerializeField] public Text NameA;
		[SerializeField] public Text GoalA;

		[SerializeField] public Image FlagB;
		[SerializeField] public Text NameB;
		[SerializeField] public Text GoalB;

		public bool IsDone { get; set; }

		private void Awake()
		{
			GoalA.supportRichText = true;
			GoalB.supportRichText = true;
		}

		public void Init(Match match)
		{
			//A
			FlagA.sprite = Resources.Load<Sprite>("Textures/Flags/" + match.TeamA.Id);
			NameA.text = match.TeamA.Id.ToUpper();

			//B
			FlagB.sprite = Resources.Load<Sprite>("Textures/Flags/" + match.TeamB.Id);
			NameB.text = match.TeamB.Id.ToUpper();

			UpdateGoal(match.GoalA, match.GoalB, match.IsFinished);

			// Both checks set the same highlight colour: a match involving the user is highlighted
			// while it is tracked, or always in SRR game mode.
			if (match.HasUser && match.IsTracking)
			{
				MyImage.color = ColorPool.Instance.HighlightMatchItem;
			}
			if (match.HasUser && ControlCenter.Instance.CurGameMode == ControlCenter.GameMode.SRR)
			{
				MyImage.color = ColorPool.Instance.HighlightMatchItem;
			}

			// Only one name is tinted; when team A is the user's, team B is not checked.
			if (match.TeamA.IsMine)
			{
				NameA.color = ColorPool.Instance.Orange2;
			}
			else if (match.TeamB.IsMine)
			{
				NameB.color = ColorPool.Instance.Orange2;
			}
		}

		private void UpdateGoal(int goalA, int goalB, bool isMatchFinished)
		{
			// Colours follow the score even before the match ends, e.g. 0–0 gives both labels
			// Orange1; only the text is blanked below.
			if (goalA > goalB)
			{
				GoalA.color = ColorPool.Instance.Green;
				GoalB.color = ColorPool.Instance.Red;
			}
			else if (goalA < goalB)
			{
				GoalA.color = ColorPool.Instance.Red;
				GoalB.color = ColorPool.Instance.Green;
			}
			else
			{
				GoalA.color = ColorPool.Instance.Orange1;
				GoalB.color = ColorPool.Instance.Orange1;
			}

			// Unfinished matches show empty score labels, so their colours stay invisible until
			// scores are written.
			if (!isMatchFinished)
			{
				GoalA.text = GoalB.text = string.Empty;
			}
			else
			{
				GoalA.text = goalA.ToString();
				GoalB.text = goalB.ToString();
			}
		}
	}
}
