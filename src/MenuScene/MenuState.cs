/*
 * Multiplayer menu state that subscribes to profile updates and requests a fresh profile. When the
 * profile arrives, it fills the user panel and then fades the menu in.
 */
using QuizMaker.MenuScene;
using UnityEngine;

namespace QuizMaker.MenuScene
{	
	public class MenuState : AppStateMachine.StateManager
	{
		[SerializeField]
		private UserPanelController userPanel;
		
		[SerializeField]
		private MenuUI view;

		private void Start()
		{
			ProfileManager.OnUpdateProfile += onUpdateProfile;
			ProfileManager.UpdateProfile();
		}

		void OnDestroy ()
		{
			ProfileManager.OnUpdateProfile -= onUpdateProfile;
		}
		
		void onUpdateProfile (UserProfile profile)
		{
			userPanel.initialize(profile);
			view.fadeIn();
		}
	}
}
