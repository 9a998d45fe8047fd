using System;
using System.Collections;
using UnityEngine;

namespace game_manager
{
	/// <summary>
	/// Runs an action once after a delay in game time, on a runner that lives in the current scene,
	/// so loading another scene ends what the old one scheduled.
	/// </summary>
	public class ExecWithDelay : MonoBehaviour
	{
		private static ExecWithDelay runner;

		public static void Exec(float seconds, Action action)
		{
			if (runner == null)
			{
				GameObject go = new GameObject("ExecWithDelay");
				runner = go.AddComponent<ExecWithDelay>();
			}
			runner.StartCoroutine(execRoutine(seconds, action));
		}

		private static IEnumerator execRoutine(float seconds, Action action)
		{
			yield return new WaitForSeconds(seconds);
			// An action of a script destroyed meanwhile is dropped, as that script's own coroutine would have ended with it.
			if (action.Target is UnityEngine.Object target && target == null)
				yield break;
			action();
		}
	}
}
