/*
 * One leaderboard row showing place, user name and score, and reset blanks all three texts.
 */
using QuizMaker.Server;
using UnityEngine;
using UnityEngine.UI;

namespace QuizMaker.MenuScene
{
	public class LeaderboardItem : MonoBehaviour
	{
		[SerializeField]
		private Text place;
		
		[SerializeField]
		private Text username;
		
		[SerializeField]
		private Text score;
		
		public void reset()
		{
			place.text = string.Empty;
			username.text = string.Empty;
			score.text = string.Empty;
		}
		
		public void initialize(LeaderboardRow data, int index)
		{
			// index is the 1-based place supplied by the caller, shown as "# 1", "# 2" and so on.
			place.text = string.Format("# {0}", index);
			score.text = data.score.ToString();
			username.text = data.playerObject.username;
		}
	}
}
