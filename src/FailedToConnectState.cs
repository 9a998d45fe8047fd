using UnityEngine;
using UnityEngine.UI;
using QuizMaker.AppStateMachine;

public class FailedToConnectState : QuizMaker.AppStateMachine.StateManager
{
	/// <summary>
	/// Retrying restarts from the general-data loading state.
	/// </summary>
	public void OnClickRetry()
	{
		StateMachine.ChangeState(State._LoadGeneralData);
	}
}
