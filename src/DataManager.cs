/*
 * Persistent singleton that picks a local or remote loader from the configured game mode and
 * starts it when the "_LoadGeneralData" scene opens. It stores the result in the static Data and
 * then moves the state machine on after a short pause. Its static helpers pass topic queries to
 * the server or search the loaded topics.
 */
using QuizMaker.AppStateMachine;
using QuizMaker.Server;
using game_manager;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace QuizMaker
{
	public class DataManager : MonoBehaviour
	{	
		public static GeneralData Data;
		public static DataLoader dataLoader;
		
		[SerializeField]
		private Trobber trobber;
		
		protected GeneralData data;
		
		private State nextState;
		
		private void Awake()
		{
			// A second instance destroys itself, because a non-null static dataLoader marks setup
			// as already done.
			if(dataLoader != null)
			{
				Destroy(gameObject);
				return;
			}
			
			DontDestroyOnLoad(gameObject);
			
			LocalDataLoader local = GetComponent<LocalDataLoader>();
			RemoteDataLoader remote = GetComponent<RemoteDataLoader>();
			
			// Only the chosen loader stays enabled. Multiplayer leads next to Auth, and Single
			// leads to the single-mode menu.
			switch (AppConfig.Instance.gameMode) 
			{
				case GameMode.Multiplayer:
					nextState = AppStateMachine.State.Auth;
					dataLoader = remote;
					local.enabled= false;
					break;
				case GameMode.Single:
					nextState = AppStateMachine.State.MenuSingleMode;
					dataLoader = local;
					remote.enabled = false;
					break;
			}
			
			dataLoader.onGeneralDataLoaded += onLoadData;
			dataLoader.onStartLoading += onStartLoading;
			dataLoader.onFailed += onFailed;
			
			SceneManager.sceneLoaded += onSceneLoaded;
		}

		void onSceneLoaded (Scene scene, LoadSceneMode mode)
		{
			if(scene.name == "_LoadGeneralData")
				dataLoader.loadData();
		}

		void onFailed ()
		{
			StateMachine.ChangeState(AppStateMachine.State.ConnectionFailed);
		}

		void onStartLoading ()
		{
			if(trobber != null)
				trobber.TurnOn();
		}

		void onLoadData (GeneralData data)
		{
			if(trobber != null)
				trobber.TurnOff();
			
			Data = data; 

			// The state change waits 1.5 seconds and runs only after Data has been set and the
			// trobber turned off.
			ExecWithDelay.Exec(1.5f, delegate { 
				StateMachine.ChangeState(nextState);
			});
		}
		
		public static void GetQuestionsCount(int topicID, Callback<GetQuestionsCountByTopicResponse> callback)
		{
			ServerAPI.getQuestionsCountByTopic(topicID, callback);
		}
		
		public static void GetLeaderboardByTopic(int topicID, Callback<GetLeaderboardForTopicResponse> callback)
		{
			ServerAPI.getLeaderboardForTopic(topicID, callback);
		}
		
		/// <summary>
		/// Linear search of the loaded topics that returns null when no id matches. It needs Data
		/// to be loaded first.
		/// </summary>
		public static Topic GetTopicByID(int id)
		{
			foreach(Topic t in Data.topics)
			{
				if(t.id == id)
					return t;
			}
			return null;
		}
	}
}
