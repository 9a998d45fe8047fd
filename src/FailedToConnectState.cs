/*
 * Retry button handler that sends the app state machine back to the general data loading state.
 */
using UnityEngine;
using UnityEngine.UI;
using QuizMaker.AppStateMachine;

public class FailedToConnectState : StateManager
{
	public void OnClickRetry()
	{
		StateMachine.ChangeState(State._LoadGeneralData);
	}
}
