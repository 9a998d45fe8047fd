/*
 * Multiplayer topic popup that adds followers, question count, the player's place, a follow toggle
 * and a leaderboard panel. Question count, place and leaderboard arrive asynchronously. Each reply
 * is applied only if it still matches the topic on show.
 */
using QuizMaker.AppStateMachine;
using QuizMaker.Server;
using UnityEngine;
using UnityEngine.UI;

namespace QuizMaker.MenuScene
{
	public class TopicPopup_MM : TopicPopup
	{
		[SerializeField]
        private Text followersCount;
		
		[SerializeField]
        private Text questionsCount;
		
		[SerializeField]
        private Text yourPlace;
		
		[SerializeField]
		private Text followButtonTitle;
		
		[SerializeField]
		private LeaderboardItem[] leaderboardItems;
		
		[SerializeField]
		private GameObject emptyLeaderboardMessage;
		
		[SerializeField]
		private Animator contentAnimator;
		
		/// <summary>
		/// This hides the base class's private initialize. base.ShowPopup still runs that one
		/// first, then this one repeats its steps, blanks the async fields and sends the two
		/// requests.
		/// </summary>
		private void initialize(Topic topic)
        {
            title.text = topic.name;
            image.sprite = topic.Sprite;
            current = topic;
			
			questionsCount.text = string.Empty;
			yourPlace.text = string.Empty;

            followersCount.text = current.followersNumber.ToString();
            updateFollowButton();
			
			DataManager.GetQuestionsCount(topic.id, onGetQuestionsCount);
			ProfileManager.GetPlaceInTopic(topic.id, onGetPlaceInTopic);
        }
		
		private void updateFollowButton()
		{
			followButtonTitle.text = ProfileManager.IsTopicFollowedByMe(current.id) ? "Unfollow" : "Follow";
		}

		private void onGetQuestionsCount(bool success, GetQuestionsCountByTopicResponse res)
		{
			// Drops replies for a topic that is no longer open, such as after the popup closed
			// (current null) or switched topics.
			if(current != null && current.id == res.topicID)
			{
				questionsCount.text = res.questionsNumber.ToString();
			}
		}
		
		private void onGetPlaceInTopic(bool success, GetPlaceInTopicResponse res)
		{
			if(current != null && current.id == res.topicID)
			{
				yourPlace.text = res.place;
			}
		}
		
		public override void OnClickPlay()
		{
			FindGamePopup.ShowStatic(current);
		}
		
		public void OnClickFollow()
		{
			// The button text is not changed here. It updates when ProfileManager raises
			// OnChangeFollowedTopics after the server replies.
			if(ProfileManager.IsTopicFollowedByMe(current.id))
			{
				ProfileManager.UnfollowTopics(new Topic[]{current});
			}
			else
			{
				ProfileManager.FollowTopics(new Topic[]{current});
			}
		}

		public void OnClickLeaderboard()
		{
			// Old rows are blanked before the request, so earlier entries are not shown while it
			// loads.
			contentAnimator.SetTrigger("GoDown");
			resetLeaderboard();
			DataManager.GetLeaderboardByTopic(current.id, onLoadLeaderboard);
			
		}
		
		public void OnClickGoBackToDefault()
		{
			contentAnimator.SetTrigger("GoUp");
		}
		
		private void onLoadLeaderboard(bool success, GetLeaderboardForTopicResponse res)
		{
			if(current != null && current.id == res.topic)
			{
				emptyLeaderboardMessage.SetActive(res.leaderboard.Length == 0);
				// Fills one row per slot. With 5 slots and 3 results, rows 1–3 show places 1–3 and
				// rows 4–5 are blanked.
				for(int i = 0; i < leaderboardItems.Length; i++)
				{
					if(res.leaderboard.Length > i)
					{
						leaderboardItems[i].initialize(res.leaderboard[i], i+1);
					}
					else
					{
						leaderboardItems[i].reset();
					}
					
				}
			}
		}
		
		private void resetLeaderboard()
		{
			foreach(LeaderboardItem item in leaderboardItems)
			{
				item.reset();
			}
		}
		
		public override void ShowPopup(Topic t)
		{
			base.ShowPopup(t);
			initialize(t);

			// Subscribed on each show and removed in HidePopup and OnDestroy, so the button
			// follows follow changes while open.
			ProfileManager.OnChangeFollowedTopics += onChangeFollowedTopics;
			
			contentAnimator.SetTrigger("Default");
		}
		
		private void onChangeFollowedTopics(int[] followedTopics)
		{
			updateFollowButton();
		}
		
		public override void HidePopup()
		{
			base.HidePopup();
			current = null;
			ProfileManager.OnChangeFollowedTopics -= onChangeFollowedTopics;
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
			ProfileManager.OnChangeFollowedTopics -= onChangeFollowedTopics;
		}
	}
}
