/*
 * Single-mode menu state that fades the menu in at start.
 */
using QuizMaker.MenuScene;
using UnityEngine;

namespace QuizMaker
{	
	public class MenuState_SingleMode : AppStateMachine.StateManager
	{
		[SerializeField]
		private MenuScene.MenuUI view;

		private void Start()
		{
			view.fadeIn();
		}
	}
}
