using UnityEngine;

namespace QuizMaker
{
	/// <summary>
	/// Loading spinner: shown while on.
	/// </summary>
	public class Trobber : MonoBehaviour
	{
		public void TurnOn()
		{
			gameObject.SetActive(true);
		}

		public void TurnOff()
		{
			gameObject.SetActive(false);
		}
	}
}
