/*
 * Persistent singleton holding the signed-in user's profile and offering static wrappers over the
 * server API that attach the auth token. It reaches the AuthManager and GameManager on its own
 * object through static fields. It checks a saved token whenever the "Auth" scene loads, stores
 * the profile on sign-in and replaces it on updates. Follow and unfollow replies overwrite the
 * profile's topic list and raise events, while the APICall classes turn game replies into simple
 * callbacks.
 */
using System;
using QuizMaker.AppStateMachine;
using QuizMaker.Auth;
using QuizMaker.Server;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace QuizMaker
{	
	public class ProfileManager : MonoBehaviour
	{
		public static event Action<UserProfile> OnUpdateProfile;
		public static UserProfile Profile {get; private set;}

		public static AuthManager authManager;

		public static GameManager gameManager;

		private static ProfileManager singleton;

		public static event Action OnFollowTopicsSuccessful;

		public static event Action OnFollowTopicsFailed;

		/// <summary>
		/// True once a profile has arrived from sign-in or an update.
		/// </summary>
		public static bool Initialized
		{
			get
			{
				return Profile != null;
			}
		}

		public static event Action<int[]> OnChangeFollowedTopics;
		
		private void Awake()
		{
			// Any later instance destroys itself, so the static managers keep pointing at the
			// first object's components.
			if(singleton != null)
			{
				Destroy(gameObject);
				return;
			}
			singleton = this;

			authManager = GetComponent<AuthManager>();
			gameManager = GetComponent<GameManager>();

			DontDestroyOnLoad(gameObject);

			SceneManager.sceneLoaded += onSceneLoaded;

			AuthManager.onAuthSuccessful += onAuthSuccessful;

			AuthManager.onProfileUpdated += onProfileUpdated;
		}

		void onSceneLoaded (Scene scene, LoadSceneMode mode)
		{
			if(scene.name == "Auth")
				authManager.CheckSavedToken();
		}

		void onAuthSuccessful (UserProfile profile)
		{
			Profile = profile;
		}
		
		public static void UpdateProfile()
		{
			authManager.updateProfile();
		}

		void onProfileUpdated (UserProfile profile)
		{
			// The update keeps the avatar of the stored profile, so sign-in must have set Profile
			// before any update arrives.
			profile.avatar = Profile.avatar;
			Profile = profile;
		
			if(OnUpdateProfile != null)
				OnUpdateProfile(Profile);
		}
		
		public static void FollowTopics(Topic[] topics)
		{
			// Only topic ids are sent, and the reply carries the full followed list.
			int[] topicIDs = new int[topics.Length];
			for(int i = 0; i < topicIDs.Length; i++)
			{
				topicIDs[i] = topics[i].id;
			}
			ServerAPI.followTopics(authManager.Token, topicIDs, onFollowTopics);
		}
		
		private static void onFollowTopics(bool success, FollowTopicsResponse res)
		{
			if(success)
			{
				// The server's list replaces the local one. Then the general success event fires,
				// followed by the changed-list event.
				Profile.topics = res.topics;
				if(OnFollowTopicsSuccessful != null)
					OnFollowTopicsSuccessful();
				
				if(OnChangeFollowedTopics != null)
					OnChangeFollowedTopics(Profile.topics);
			}
			else
			{
				if(OnFollowTopicsFailed != null)
					OnFollowTopicsFailed();
			}
		}
		
		public static void UnfollowTopics(Topic[] topics)
		{
			int[] topicIDs = new int[topics.Length];
			for(int i = 0; i < topicIDs.Length; i++)
			{
				topicIDs[i] = topics[i].id;
			}
			ServerAPI.unfollowTopics(authManager.Token, topicIDs, onUnfollowTopics);
		}
		
		private static void onUnfollowTopics(bool success, FollowTopicsResponse res)
		{
			if(success)
			{
				Profile.topics = res.topics;
				if(OnFollowTopicsSuccessful != null)
					OnFollowTopicsSuccessful();
				
				if(OnChangeFollowedTopics != null)
					OnChangeFollowedTopics(Profile.topics);
			}
			else
			{
				if(OnFollowTopicsFailed != null)
					OnFollowTopicsFailed();
			}
		}
		
		public static void GetPlaceInTopic(int topicID, Callback<GetPlaceInTopicResponse> callback)
		{
			ServerAPI.getPlaceInTopic(authManager.Token, topicID, callback);
		}
		
		/// <summary>
		/// Linear scan of the followed ids that returns false when no profile is loaded.
		/// </summary>
		public static bool IsTopicFollowedByMe(int topicID)
		{
			if(Profile != null)
			{
				foreach(int tid in Profile.topics)
				{
					if(tid == topicID)
						return true;
				}
			}
			return false;
		}
		
		public static void WaitForAnotherPlayer(string gameID, Action<bool> callback)
		{
			new APICallWaitForAnotherPlayer(gameID, callback);
		}
		
		/// <summary>
		/// Each call builds an object whose only job is to keep the caller's callback until onLoad
		/// runs.
		/// </summary>
		private class APICallWaitForAnotherPlayer
		{
			private Action<bool> callback;
			public APICallWaitForAnotherPlayer(string gameID, Action<bool> callback)
			{
				this.callback = callback;
				ServerAPI.waitForAnotherPlayer(authManager.Token, gameID, onLoad);
			}
			
			private void onLoad(bool success, WaitForAnotherPlayerResponse res)
			{
				// Reports true only when the request succeeded and the server says the other
				// player is ready.
				callback(success && res.readyBool);
			}
		}
			
		public static void SkipQuestion(string gameID, int questionID, Action<bool> callback)
		{
			new APICallSkipQuestion(gameID, questionID, callback);
		}
		
		private class APICallSkipQuestion
		{
			private Action<bool> callback;
			public APICallSkipQuestion(string gameID, int questionID, Action<bool> callback)
			{
				this.callback = callback;
				ServerAPI.skipQuestion(authManager.Token, gameID, questionID, onLoad);
			}
			
			private void onLoad(bool success, AnswerResponse res)
			{
				// Success needs both a working request and the server's own success flag.
				callback(success && res.success);
			}
		}
		
		public static void Answer(int answerID, string gameID, int questionID, Action<bool> callback)
		{
			new APICallAnswer(answerID, gameID, questionID, callback);
		}
		
		private class APICallAnswer
		{
			private Action<bool> callback;
			public APICallAnswer(int answerID, string gameID, int questionID, Action<bool> callback)
			{
				this.callback = callback;
				ServerAPI.answer(authManager.Token, answerID, gameID, questionID, onLoad);
			}
			
			private void onLoad(bool success, AnswerResponse res)
			{
				callback(success && res.success);
			}
		}
		
		public static void WaitBothPlayers(string gameID, Action<bool, GameInfoUpdate> callback)
		{
			new APICallWaitBothPlayers(gameID, callback);
		}
		
		private class APICallWaitBothPlayers
		{
			private Action<bool, GameInfoUpdate> callback;
			public APICallWaitBothPlayers(string gameID, Action<bool, GameInfoUpdate> callback)
			{
				this.callback = callback;
				ServerAPI.waitBothPlayers(authManager.Token, gameID, onLoad);
			}
			
			private void onLoad(bool success, WaitBothPlayersResponse res)
			{
				// Unlike the other wrappers, this passes on the success flag and res.info
				// separately, and passes res.info even when success is false.
				callback(success, res.info);
			}
		}
	}
}
