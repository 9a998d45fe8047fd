/*
 * Static front for the in-game panels. setState starts a coroutine on the live instance that hides
 * and shows panels for the requested stage. Short waits let a hide animation play before the next
 * panel appears. Calls made before Awake are dropped, and Exit returns the app to the single-mode
 * menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QuizMaker.AppStateMachine;

namespace QuizMaker.InGame
{
	public class InGameUI_SM : MonoBehaviour
	{
		private static InGameUI_SM singleton;
		private InGameUIState state;

		[Header("Panels")]
		[SerializeField]
		private Panel_GameResult_SM gameResultPanel;
		[SerializeField]
		private Panel_GameProcess_SM gameProcessPanel;
		[SerializeField]
		private Panel_Loading_SM loadingPanel;


		private void Awake()
		{
			singleton = this;
		}

		public static void setState(InGameUIState state)
		{
			if (singleton != null)
			{
				// Each call runs its own coroutine; none stops a previous one.
				singleton.StartCoroutine(singleton.changeStateRoutine(state));
			}
		}

		private IEnumerator changeStateRoutine(InGameUIState toState)
		{
			state = toState;
			switch (state)
			{
				case InGameUIState.Enter:
					// Enter uses instant hides, so the result and process panels are gone at once
					// while loading shows.
					gameResultPanel.InstaHide();
					gameProcessPanel.InstaHide();
					loadingPanel.Show();
					break;
				case InGameUIState.GameProcess:
					loadingPanel.Hide();
					yield return new WaitForSeconds(0.75f);
					gameProcessPanel.Show();
					break;
				case InGameUIState.Result:
					gameProcessPanel.Hide();
					yield return new WaitForSeconds(0.25f);
					gameResultPanel.Show();
					break;
				case InGameUIState.Exit:
					gameResultPanel.Hide();
					yield return new WaitForSeconds(0.5f);

					StateMachine.ChangeState(State.MenuSingleMode);
					break;
			}
		}
	}
}
