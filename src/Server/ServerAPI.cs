/*
 * Client for the quiz server. Each public action is a static wrapper that forwards to the
 * surviving singleton, which starts the shared api_call coroutine with a flat key/value array.
 * api_call posts those pairs as a form with Date and Order headers and a hash field, logs the
 * request and reply with secrets masked, and hands the text to parseResponse. parseResponse either
 * switches the app to ConnectionFailed or decodes the JSON into the action's Response type and
 * invokes the callback. Callbacks run after the request completes, not during the call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

using QuizMaker.AppStateMachine;

namespace QuizMaker.Server
{
	public class ServerAPI : MonoBehaviour, IServerAPI
	{
		/// <summary>
		/// The first instance to wake. Later copies destroy themselves, and static calls are
		/// ignored until an instance exists.
		/// </summary>
		private static ServerAPI singleton;

		private void Awake()
		{
			if (singleton != null)
			{
				Destroy(gameObject);
				return;
			}

			singleton = this;
			DontDestroyOnLoad(gameObject);
		}

		/// <summary>
		/// data holds alternating keys and values, such as {"token", t, "game_id", g}; T fixes
		/// which Response type the reply is decoded into.
		/// </summary>
		private IEnumerator api_call<T>(string action, string[] data, Callback<T> callback)
			where T : Response
		{
			if (singleton != null)
			{
				WWWForm form = new WWWForm();

				string logString = string.Format("[API_REQ {0}]", action);
				// if there is no data we just add empty one
				if (data.Length == 0)
					data = new string[]{ "key", "val" };

				// Steps through the array in pairs. With an odd length, the last key has no value
				// and is skipped; for example, 3 elements add one field.
				for (int i = 0; i < data.Length - 1; i += 2)
				{
					form.AddField(data[i], data[i + 1]);
					// The values of password_hash and token appear as *** only in the log; the
					// form still carries the real values.
					string logValue = (data[i] == "password_hash" || data[i] == "token") ? "***" : data[i + 1];
					logString += string.Format(" [{0}: {1}]", data[i], logValue);
				}

				// The same local time string goes into the Date header and into generateHash,
				// tying the hash to that header.
				string date = DateTime.Now.ToString();
				Dictionary<string, string> headers = form.headers;
				headers["Date"] = date;
				// Order and hash are built from data after the empty-input placeholder is
				// substituted, so actions without parameters still send both.
				headers["Order"] = Util.generateOrderString(data);
				// The hash field is not one of the data pairs given to either helper.
				form.AddField("hash", Util.generateHash(data, date));

				print(logString);
				// The URL is serverUrl with the action name appended directly, with nothing
				// inserted between them.
				WWW www = new WWW(AppConfig.Instance.serverUrl + action, form.data, headers);
				// Yielding the WWW suspends the coroutine until the request finishes.
				yield return www;
				print(string.Format("[API_RES {0}] [{1}]", action, www.text));
				// An empty or null error string counts as transport success, whatever the body
				// holds.
				parseResponse(string.IsNullOrEmpty(www.error), www.text, callback);
			}
		}

		/// <summary>
		/// On transport failure, the callback is never called; the app moves to ConnectionFailed
		/// instead.
		/// </summary>
		private void parseResponse<T>(bool success, string json, Callback<T> callback) where T : Response
		{
			if (!success)
			{
				StateMachine.ChangeState(State.ConnectionFailed);
				return;
			}

			T obj = null;
			// An empty body skips decoding and reports (false, null).
			if (json.Length > 0)
			{
				try
				{
					obj = JsonUtility.FromJson<T>(json);
					// If the JSON has no error object, this dereference throws and ends up in the
					// catch, so the caller gets (false, null). An exception of the callback itself
					// is not caught here.
					if (obj.error.id > 0)
					{
						// A positive error id still passes the decoded object, with false, so the
						// caller can read error.message.
						callback(false, obj);
					}
					else
					{
						// success is true here, because the failure branch returned earlier.
						callback(success, obj);
					}
					return;
				}
				catch(Exception e) when (obj == null || obj.error == null)
				{
					// Only failures with no decoded object or no error object are logged and fall
					// through to the final (false, null).
					Debug.LogError(e.Message);
				}
			}
			// Reached for an empty body or a filtered exception.
			callback(false, null);
		}

		/// <summary>
		/// Like every static wrapper here, this does nothing without a singleton, so the callback
		/// is then never invoked.
		/// </summary>
		public static void signIn(string username, string password, Callback<LoginResponse> callback)
		{
			if (singleton != null)
			{
				singleton._signIn(username, password, callback);
			}
		}

		/// <summary>
		/// The password goes through Util.Sha256 before entering the form, and its field is masked
		/// in the log.
		/// </summary>
		public void _signIn(string username, string password, Callback<LoginResponse> callback)
		{
			StartCoroutine(api_call(
				"signin",
				new string[]{
					"username", username,
					"password_hash", Util.Sha256(password)
				},
				callback)
			);
		}

		public static void signUp(string username, string password, Callback<LoginResponse> callback)
		{
			if (singleton != null)
			{
				singleton._signUp(username, password, callback);
			}
		}

		/// <summary>
		/// Sends the same fields as signin, but to the signup action.
		/// </summary>
		public void _signUp(string username, string password, Callback<LoginResponse> callback)
		{
			StartCoroutine(api_call(
				"signup",
				new string[]{
					"username", username,
					"password_hash", Util.Sha256(password)
				},
				callback)
			);
		}

		public static void facebookConnect(string fbID, string email, Callback<LoginResponse> callback)
		{
			if (singleton != null)
			{
				singleton._facebookConnect(fbID, email, callback);
			}
		}

		/// <summary>
		/// Sends the Facebook id and the email, with no password.
		/// </summary>
		public void _facebookConnect(string fbID, string email, Callback<LoginResponse> callback)
		{
			StartCoroutine(api_call(
				"facebook-connect",
				new string[]{
					"fbID", fbID,
					"email", email
				},
				callback)
			);
		}

		public static void getUserProfile(string token, Callback<UserProfileResponse> callback)
		{
			if (singleton != null)
			{
				singleton._getUserProfile(token, callback);
			}
		}

		/// <summary>
		/// The token is the only field, and it is masked in the request log.
		/// </summary>
		public void _getUserProfile(string token, Callback<UserProfileResponse> callback)
		{
			StartCoroutine(api_call(
				"get-user-profile",
				new string[]{
					"token", token
				},
				callback)
			);
		}

		public static void getGeneralData(Callback<GeneralDataResponse> callback)
		{
			if (singleton != null)
			{
				singleton._getGeneralData(callback);
			}
		}

		/// <summary>
		/// With no parameters, api_call substitutes its placeholder pair.
		/// </summary>
		public void _getGeneralData(Callback<GeneralDataResponse> callback)
		{
			StartCoroutine(api_call(
				"get-general-data",
				new string[]{},
				callback)
			);
		}

		public static void followTopics(string token, int[] ids, Callback<FollowTopicsResponse> callback)
		{
			if (singleton != null)
			{
				singleton._followTopics(token, ids, callback);
			}
		}

		/// <summary>
		/// The ids are sent as one comma-joined string: {3, 7, 12} becomes "3,7,12", and an empty
		/// array becomes an empty string.
		/// </summary>
		public void _followTopics(string token, int[] ids, Callback<FollowTopicsResponse> callback)
		{
			StartCoroutine(api_call(
				"follow-topics",
				new string[]{
					"token", token,
					"ids", string.Join(",", Array.ConvertAll<int, string>(ids, Convert.ToString))
				},
				callback)
			);
		}

		public static void unfollowTopics(string token, int[] ids, Callback<FollowTopicsResponse> callback)
		{
			if (singleton != null)
			{
				singleton._unfollowTopics(token, ids, callback);
			}
		}

		/// <summary>
		/// Uses the same encoding as followTopics, on the unfollow action.
		/// </summary>
		public void _unfollowTopics(string token, int[] ids, Callback<FollowTopicsResponse> callback)
		{
			StartCoroutine(api_call(
				"unfollow-topics",
				new string[]{
					"token", token,
					"ids", string.Join(",", Array.ConvertAll<int, string>(ids, Convert.ToString))
				},
				callback)
			);
		}

		public static void findGame(string token, int topicID, Callback<FindGameResponse> callback)
		{
			if (singleton != null)
			{
				singleton._findGame(token, topicID, callback);
			}
		}

		/// <summary>
		/// The topic id is sent as decimal text under the key "topic".
		/// </summary>
		public void _findGame(string token, int topicID, Callback<FindGameResponse> callback)
		{
			StartCoroutine(api_call(
				"find-game",
				new string[]{
					"token", token,
					"topic", topicID.ToString()
				},
				callback)
			);
		}

		public static void waitForAnotherPlayer(string token, string gameID, Callback<WaitForAnotherPlayerResponse> callback)
		{
			if (singleton != null)
			{
				singleton._waitForAnotherPlayer(token, gameID, callback);
			}
		}

		/// <summary>
		/// Sends the token and game id; the reply's readyBool is true only for the text "true".
		/// </summary>
		public void _waitForAnotherPlayer(string token, string gameID, Callback<WaitForAnotherPlayerResponse> callback)
		{
			StartCoroutine(api_call(
				"wait-for-another-player",
				new string[]{
					"token", token,
					"game_id", gameID
				},
				callback)
			);
		}

		public static void answer(string token, int answerID, string gameID, int questionID, Callback<AnswerResponse> callback)
		{
			if (singleton != null)
			{
				singleton._answer(token, answerID, gameID, questionID, callback);
			}
		}

		/// <summary>
		/// Fields go in the order token, game_id, question_id, answer_id, which is also the order
		/// given to the Order header helper.
		/// </summary>
		public void _answer(string token, int answerID, string gameID, int questionID, Callback<AnswerResponse> callback)
		{
			StartCoroutine(api_call(
				"answer",
				new string[]{
					"token", token,
					"game_id", gameID,
					"question_id", questionID.ToString(),
					"answer_id", answerID.ToString()
				},
				callback)
			);
		}

		public static void skipQuestion(string token, string gameID, int questionID, Callback<AnswerResponse> callback)
		{
			if (singleton != null)
			{
				singleton._skipQuestion(token, gameID, questionID, callback);
			}
		}

		/// <summary>
		/// Same as answer, but without answer_id.
		/// </summary>
		public void _skipQuestion(string token, string gameID, int questionID, Callback<AnswerResponse> callback)
		{
			StartCoroutine(api_call(
				"skip-question",
				new string[]{
					"token", token,
					"game_id", gameID,
					"question_id", questionID.ToString()
				},
				callback)
			);
		}

		public static void waitBothPlayers(string token, string gameID, Callback<WaitBothPlayersResponse> callback)
		{
			if (singleton != null)
			{
				singleton._waitBothPlayers(token, gameID, callback);
			}
		}

		/// <summary>
		/// The reply carries a GameInfoUpdate with both players' results.
		/// </summary>
		public void _waitBothPlayers(string token, string gameID, Callback<WaitBothPlayersResponse> callback)
		{
			StartCoroutine(api_call(
				"wait-both-players",
				new string[]{
					"token", token,
					"game_id", gameID
				},
				callback)
			);
		}

		public static void getQuestionsCountByTopic(int topicID, Callback<GetQuestionsCountByTopicResponse> callback)
		{
			if (singleton != null)
			{
				singleton._getQuestionsCountByTopic(topicID, callback);
			}
		}

		/// <summary>
		/// No token is sent, only the topic id.
		/// </summary>
		public void _getQuestionsCountByTopic(int topicID, Callback<GetQuestionsCountByTopicResponse> callback)
		{
			StartCoroutine(api_call(
				"get-questions-count-by-topic",
				new string[]{
					"topic", topicID.ToString()
				},
				callback)
			);
		}

		public static void getPlaceInTopic(string token, int topicID, Callback<GetPlaceInTopicResponse> callback)
		{
			if (singleton != null)
			{
				singleton._getPlaceInTopic(token, topicID, callback);
			}
		}

		/// <summary>
		/// Sends the token along with the topic, unlike the leaderboard call.
		/// </summary>
		public void _getPlaceInTopic(string token, int topicID, Callback<GetPlaceInTopicResponse> callback)
		{
			StartCoroutine(api_call(
				"get-place-in-topic",
				new string[]{
					"token", token,
					"topic", topicID.ToString()
				},
				callback)
			);
		}

		public static void getLeaderboardForTopic(int topicID, Callback<GetLeaderboardForTopicResponse> callback)
		{
			if (singleton != null)
			{
				singleton._getLeaderboardForTopic(topicID, callback);
			}
		}

		/// <summary>
		/// The action name, get-leaderboard-by-topic, differs from the method name.
		/// </summary>
		public void _getLeaderboardForTopic(int topicID, Callback<GetLeaderboardForTopicResponse> callback)
		{
			StartCoroutine(api_call(
				"get-leaderboard-by-topic",
				new string[]{
					"topic", topicID.ToString()
				},
				callback)
			);
		}

		public static void getAppSettings(Callback<GetAppSettingsResponse> callback)
		{
			if (singleton != null)
			{
				singleton._getAppSettings(callback);
			}
		}

		/// <summary>
		/// Like getGeneralData, it sends only the placeholder pair.
		/// </summary>
		public void _getAppSettings(Callback<GetAppSettingsResponse> callback)
		{
			StartCoroutine(api_call(
				"get-app-settings",
				new string[]{ },
				callback)
			);
		}
	}
}
