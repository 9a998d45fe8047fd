/*
 * Keeps one scene-switching object alive across scene loads and maps each State value to the scene
 * with the same name. ChangeState records the new state immediately. A coroutine on the surviving
 * instance then lets the registered StateManager finish unloading before the scene loads. Nothing
 * loads when the state is unchanged.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace QuizMaker.AppStateMachine
{
	public class StateMachine : MonoBehaviour
	{
		private static StateMachine singleton;
		/// <summary>
		/// This is updated even when no instance exists, so the next change compares against it.
		/// </summary>
		private static State state;
		/// <summary>
		/// Set by each StateManager in its Awake; it is only ever replaced, never cleared.
		/// </summary>
		private static StateManager stateManager;

		private void Awake()
		{
			if (singleton != null)
			{
				Destroy(gameObject);
				return;
			}

			singleton = this;
			DontDestroyOnLoad(gameObject);
		}

		public static void ChangeState(State to)
		{
			State from = state;
			state = to;
			if (singleton != null)
			{
				singleton.StartCoroutine(singleton.onChangeState(from, state));
			}
		}

		private IEnumerator onChangeState(State from, State to)
		{
			if (to != from)
			{
				if (stateManager != null)
				{
					// Runs the outgoing manager's unloading coroutine to completion before the
					// scene load begins.
					yield return stateManager.onStateUnloading();
				}
				// The scene name is the enum name; for example, State.ConnectionFailed loads the
				// scene "ConnectionFailed".
				SceneManager.LoadScene(to.ToString());
			}
		}

		public static void SetCurrentState(StateManager state)
		{
			stateManager = state;
		}
	}
}
