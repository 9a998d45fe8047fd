/*
 * First-run topic picker. List items call AddTopic and RemoveTopic on the live instance, which
 * keeps the chosen set and enables the apply button once enough topics are picked. submit sends
 * the topics through ProfileManager. It subscribes to ProfileManager's outcome events for that one
 * request and unsubscribes on either outcome. Success moves the app to the multiplayer menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuizMaker.ProfileInit
{
	public class ProfileInitState : AppStateMachine.StateManager
	{
		private static ProfileInitState singleton;
		private List<Topic> chosenTopics;
		[SerializeField]
		private ProfileInitUI view;
		[SerializeField]
		private TopicsListInitializer list;

		protected override void Awake()
		{
			base.Awake();
			singleton = this;
			if (chosenTopics == null)
			{
				chosenTopics = new List<Topic>();
			}
		}

		public override IEnumerator onStateUnloading()
		{
			yield return view.fadeOut();
		}

		public static void AddTopic(Topic c)
		{
			// Matches by id, so the same topic is never added twice.
			if (singleton.chosenTopics.Find((Topic a) => { return a.id == c.id; }) == null)
			{
				singleton.chosenTopics.Add(c);
				if (singleton != null)
				{
					singleton.updateInteractable();
				}
			}
		}

		public static void RemoveTopic(Topic c)
		{
			// Removes by the list's own equality check, not by id as AddTopic does.
			singleton.chosenTopics.Remove(c);
			if (singleton != null)
			{
				singleton.updateInteractable();
			}
		}

		/// <summary>
		/// Enables the button when the count reaches requiredNumberOfTopics, or when every listed
		/// topic is chosen. Example: with a requirement of 3 and only 2 topics listed, picking both
		/// enables it.
		/// </summary>
		private void updateInteractable()
		{
			if (chosenTopics.Count >= DataManager.Data.settings.requiredNumberOfTopics || chosenTopics.Count == list.Count)
			{
				view.interactable = true;
			}
			else
			{
				view.interactable = false;
			}
		}

		public void submit()
		{
			view.interactable = false;
			ProfileManager.OnFollowTopicsSuccessful += onSuccessful;
			ProfileManager.OnFollowTopicsFailed += onFailed;
			ProfileManager.FollowTopics(chosenTopics.ToArray());
		}

		private void onSuccessful()
		{
			ProfileManager.OnFollowTopicsSuccessful -= onSuccessful;
			ProfileManager.OnFollowTopicsFailed -= onFailed;
			AppStateMachine.StateMachine.ChangeState(AppStateMachine.State.MenuMultiplayerMode);
		}

		/// <summary>
		/// Re-enables the button according to the current choice, so the user can submit again.
		/// </summary>
		private void onFailed()
		{
			ProfileManager.OnFollowTopicsSuccessful -= onSuccessful;
			ProfileManager.OnFollowTopicsFailed -= onFailed;
			updateInteractable();
		}
	}
}
