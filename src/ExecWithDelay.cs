using System;
using System.Collections;
using UnityEngine;

namespace game_manager
{
	/// <summary>
	/// Runs an action once after a delay in game time, on a runner kept across scene loads, so
	/// the action runs whatever scene is loaded by then.
	/// </summary>
	public class ExecWithDelay : MonoBehaviour
	{
		private static ExecWithDelay runner;

		public static void Exec(float seconds, Action action)
		{
			if (runner == null)
			{
				GameObject go = new GameObject("ExecWithDelay");
				DontDestroyOnLoad(go);
				runner = go.AddComponent<ExecWithDelay>();
			}
			runner.StartCoroutine(execRoutine(seconds, action));
		}

		private static IEnumerator execRoutine(float seconds, Action action)
		{
			yield return new WaitForSeconds(seconds);
			action();
		}
	}
}
