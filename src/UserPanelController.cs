/*
 * Fills a user panel from a profile: the name, the correct-answer count as the score, a "Level N"
 * label and the avatar sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuizMaker
{
	public class UserPanelController : MonoBehaviour
	{
		[SerializeField]
		private Text username;
		[SerializeField]
		private Image pic;
		[SerializeField]
		private Text level;
		[SerializeField]
		private Text score;

		public void initialize(UserProfile profile)
		{
			username.text = profile.username;
			score.text = profile.correctAnswers.ToString();
			// For example, level 5 shows "Level 5".
			level.text = string.Format("Level {0}", profile.level);
			pic.sprite = profile.avatar;
		}
	}
}
