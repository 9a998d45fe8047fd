/*
 * Single-mode topic popup showing a topic's name and sprite. Play hands that topic to the
 * single-player game state and then switches to it.
 */
using QuizMaker.AppStateMachine;
using QuizMaker.InGame;
using UnityEngine;
using UnityEngine.UI;

namespace QuizMaker.MenuScene
{
	public class TopicPopup : Popup
	{	
		[SerializeField]
        protected Text title;
		
		[SerializeField]
        protected Image image;

        protected Topic current;
		
		private void initialize(Topic topic)
        {
            title.text = topic.name;
            image.sprite = topic.Sprite;
            current = topic;
        }
		
		public virtual void ShowPopup(Topic t)
		{
			base.ShowPopup();
			initialize(t);
		}
		
		public virtual void OnClickPlay()
		{
			InGameState_SM.SetTopic(current);
			StateMachine.ChangeState(AppStateMachine.State.InGameSingleMode);
		}
		
		public override void HidePopup()
		{
			base.HidePopup();
			// Cleared after the base hides the popup, so a later Play without a new ShowPopup has
			// no topic.
			current = null;
		}
	}
}
