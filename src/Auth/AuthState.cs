/*
 * Parent state for sign-in and sign-up. On the static auth success event it sends a user whose
 * profile has at least one topic to the multiplayer menu, and any other user to profile setup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QuizMaker.AppStateMachine;
using UnityEngine.Networking;
using UnityEngine.Advertisements;

namespace QuizMaker.Auth
{
    /// <summary>
    /// Родительское состояние машины состояний кригистрации и авторизации
    /// </summary>
    public class AuthState : StateManager
    {
		private void Start()
		{
            AuthManager.onAuthSuccessful += onAuthSuccessful;
		}

        private void OnDestroy()
        {
            // The event is static, so without this it would keep calling a destroyed state.
            AuthManager.onAuthSuccessful -= onAuthSuccessful;
        }

        private void onAuthSuccessful(UserProfile profile)
		{
		    if(profile.topics.Length > 0)
			{
                StateMachine.ChangeState(State.MenuMultiplayerMode);
			}
			else
			{
			    StateMachine.ChangeState(State.InitializeProfile);
			}
		}
        
		/* Кода кода покидает состояние, то возращаемой коурутиной рутину */
		public override IEnumerator onStateUnloading()
		{
		    yield return new WaitForSeconds(0.75f);
		}
    }
}
