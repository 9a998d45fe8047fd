/*
 * Popup that polls matchmaking for a topic while a trobber spins. It retries every second while
 * the call fails or the server says "searching". It switches to the multiplayer game state once a
 * game is "ready".
 */
using QuizMaker.AppStateMachine;
using QuizMaker.Server;
using UnityEngine;

namespace QuizMaker.MenuScene
{	
	public class FindGamePopup : Popup
	{		
		private static FindGamePopup singleton;
		
		[SerializeField]
		private Trobber trobber;
		
		private Topic current;
		
		private bool isActive;
		
		protected override void Awake() 
		{
			base.Awake();
			// The last instance to wake is the one ShowStatic uses.
			singleton = this;
		}
		
		public static void ShowStatic(Topic topic)
		{
			if(singleton != null)
			{
				singleton.isActive = true;
				ProfileManager.gameManager.FindGame(topic, singleton.onFound);
				singleton.ShowPopup();
				singleton.trobber.TurnOn();
				singleton.current = topic;
			}
		}
		
		public override void HidePopup()
		{
			trobber.TurnOff();
			base.HidePopup();
		}
		
		private void onFound(bool success, FindGameResponse response)
		{
			// Replies that arrive after Stop, or while the popup is disabled, are dropped, and
			// this also ends the retry loop.
			if(isActive && gameObject != null && isActiveAndEnabled)
			{
				if(!success || response.status == "searching")
				{
					StartCoroutine(pauseAndRequest());
				}
				else if(response.status == "ready")
				{
					StateMachine.ChangeState(State.InGameMultiplayerMode);
				}
			}
		}
		
		private System.Collections.IEnumerator pauseAndRequest()
		{
			yield return new WaitForSeconds(1f);
			ProfileManager.gameManager.FindGame(current, onFound);
		}
		
		public void onClickStop()
		{
			isActive = false;
			HidePopup();
		}
	}
}
