/*
 * Response types for each server action. Every one inherits the error field, which
 * ServerAPI.parseResponse checks before handing the object to the caller. Flags arrive as strings
 * and become bools only when they equal the exact text "true".
 */
using System;

namespace QuizMaker.Server
{
	[Serializable]
	public class Response
	{
		/// <summary>
		/// parseResponse reads error.id, so a null error here makes the caller receive (false,
		/// null).
		/// </summary>
		public Error error;
	}

	[Serializable]
	public class LoginResponse : Response {
		public string token;
	}

	[Serializable]
	public class UserProfileResponse : Response
	{
		public UserProfile userProfile;
	}

	[Serializable]
	public class GeneralDataResponse : Response
	{
		public GeneralData data;
	}

	[Serializable]
	public class FollowTopicsResponse : Response
	{
		public int[] topics;
	}

	[Serializable]
	public class FindGameResponse : Response
	{
		/// <summary>
		/// Kept as raw text; no code here interprets it.
		/// </summary>
		public string status;
		public GameInfo game;
	}

	[Serializable]
	public class WaitForAnotherPlayerResponse : Response
	{
		public string readyString;

		public bool readyBool
		{
			get { return readyString == "true"; }
		}
	}

	[Serializable]
	public class AnswerResponse : Response
	{
		public string successString;

		public bool success
		{
			get { return successString == "true"; }
		}
	}

	[Serializable]
	public class WaitBothPlayersResponse : Response
	{
		/// <summary>
		/// Wraps readiness plus each player's profile and game result.
		/// </summary>
		public GameInfoUpdate info;
	}

	[Serializable]
	public class GetQuestionsCountByTopicResponse : Response
	{
		public int questionsNumber;
		public int topicID;
	}

	[Serializable]
	public class GetPlaceInTopicResponse : Response
	{
		/// <summary>
		/// The place arrives as text, not as a number.
		/// </summary>
		public string place;
		public int topicID;
	}

	[Serializable]
	public class LeaderboardRow
	{
		public string player;
		public int topic;
		public int score;
		/// <summary>
		/// The full profile of the row's player, alongside the player string.
		/// </summary>
		public UserProfile playerObject;
	}

	[Serializable]
	public class GetLeaderboardForTopicResponse : Response
	{
		public LeaderboardRow[] leaderboard;
		public int topic;
	}

	[Serializable]
	public class GetAppSettingsResponse : Response
	{
		public GameSettings settings;
	}
}
