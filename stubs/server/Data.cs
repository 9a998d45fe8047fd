// A stand-in of the quiz game's server, for local play and tests.
// These are the shapes of the JSON it reads and writes; the field names match the game's
// classes (src/Model.cs, src/Server/Response.cs), which are read with fields only.

namespace GameServerStandIn
{
	public class Error { public int id; public string message; }

	public class UserProfile
	{
		public string id;
		public string username;
		public int[] topics;
		public int level;
		public int correctAnswers;
		public string fbID;
	}

	public class Topic { public int id; public string name; public string imageUrl; public int followersNumber; }

	public class GameSettings { public int requiredNumberOfTopics; public int numberOfQuestionsInGame; }

	public class GeneralData { public List<Topic> topics = new(); public GameSettings settings = new(); }

	public class Answer { public int id; public string body; public string imageUrl; }

	public class Question
	{
		public int id;
		public int topicId;
		public string body;
		public string imageUrl;
		public List<Answer> answers = new();
		public int correctAnswer;
	}

	public class QuestionsData { public List<Question> questions = new(); }

	public class GameInfo
	{
		public string id;
		public List<Question> questions;
		public Topic topic;
		public UserProfile me;
		public UserProfile opponent;
	}

	public class AnswerInfo { public int question_id; public int answer_id; }

	public class GameResult { public int score; public List<AnswerInfo> correctAnswers; public List<AnswerInfo> answers; }

	public class InGamePlayerInfoWrapper { public UserProfile playerObject; public GameResult gameInfo; }

	public class GameInfoUpdate { public string readyString; public InGamePlayerInfoWrapper me; public InGamePlayerInfoWrapper opponent; }

	public class LeaderboardRow { public string player; public int topic; public int score; public UserProfile playerObject; }
}
