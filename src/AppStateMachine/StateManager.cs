/*
 * Base class for scene controllers: each one registers itself with StateMachine on Awake and may
 * override the unloading step.
 */
using System.Collections;
using UnityEngine;

namespace QuizMaker.AppStateMachine
{
	public class StateManager : MonoBehaviour
	{
		/// <summary>
		/// Subclasses that override Awake must call base, or StateMachine keeps the previous
		/// manager.
		/// </summary>
		protected virtual void Awake()
		{
			StateMachine.SetCurrentState(this);
		}

		/// <summary>
		/// By default it waits one frame.
		/// </summary>
		public virtual IEnumerator onStateUnloading()
		{
			yield return null;
		}
	}
}
