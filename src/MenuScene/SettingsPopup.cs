/*
 * Settings popup with a sound toggle and a sign-out button.
 */
using QuizMaker.Sound;
using UnityEngine;
using UnityEngine.UI;
using QuizMaker.AppStateMachine;
using game_manager;

namespace QuizMaker.MenuScene
{
	public class SettingsPopup : Popup
	{
        [SerializeField]
        private Toggle soundToggle;
		
		protected override void Start()
		{
			base.Start();
			updateUI();
			updateListeners();
		}
		
		private void updateUI()
		{
			// The toggle is inverted, with checked meaning sound off, so both reading and writing
			// negate the value.
			soundToggle.isOn = !SoundManager.IsEnabled;
		}
		
		private void updateListeners()
		{
			soundToggle.onValueChanged.AddListener(onSoundSettingChanged);
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
			soundToggle.onValueChanged.RemoveListener(onSoundSettingChanged);
		}
		
		private void onSoundSettingChanged(bool isOn)
		{
            SoundManager.IsEnabled = !isOn;
		}

        public void OnClickSignOut()
        {
            ProfileManager.authManager.SignOut();
			
			// Sign-out runs first, and the change to the Auth state follows 0.1 seconds later.
			ExecWithDelay.Exec(0.1f, delegate { 
				StateMachine.ChangeState(State.Auth);
			});
        }
	}
}
