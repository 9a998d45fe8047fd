/*
 * Exposes Application.Quit as a public method that UI events can call.
 */
using UnityEngine;
public class QuitApplication : MonoBehaviour
{
	public void quit()
	{
		Application.Quit ();
	}
}
