/*
 * Serializable data shapes for JSON exchanged with the server, plus a static topic lookup.
 * GeneralData keeps the most recently constructed instance in a static field. Question resolves
 * its topic through that instance by topicId. Sprite members are properties, not fields, so
 * JsonUtility leaves them unset.
 */
using System;
using UnityEngine;

namespace QuizMaker
{
	[Serializable]
	public class Error
	{
		/// <summary>
		/// An id above zero marks a failed request in ServerAPI.parseResponse.
		/// </summary>
		public int id;
		public string message;
	}

	[Serializable]
	public class UserProfile
	{
		public string id;
		public string username;
		public int[] topics;
		public int level;
		public int correctAnswers;
		public string fbID;
		public Sprite avatar;
	}

	[Serializable]
	public class Topic
	{
		public int id;
		public string name;
		public string imageUrl;
		public int followersNumber;

		public Sprite Sprite { get; set;}
	}

	[Serializable]
	public class GameSettings
	{
		public int requiredNumberOfTopics;
		public int numberOfQuestionsInGame;
	}

	[Serializable]
	public class GeneralData
	{
		/// <summary>
		/// Set by the constructor, so every new GeneralData replaces the one that the static
		/// members read.
		/// </summary>
		private static GeneralData Instance;

		public Topic[] topics;
		public GameSettings settings;

		public static GeneralData Data
		{
			get
			{
				return Instance;
			}
		}

		/// <summary>
		/// Returns an empty array rather than null before any GeneralData exists.
		/// </summary>
		public static Topic[] Topics
		{
			get
			{
				if (Instance != null)
					return Instance.topics;
				else
					return new Topic[0];
			}
		}

		/// <summary>
		/// A linear scan that returns the first topic with the id; it returns null when nothing
		/// matches or no GeneralData exists.
		/// </summary>
		public static Topic getTopicById(int id)
		{
			if (Instance != null)
			{
				foreach (Topic topic in Instance.topics)
				{
					if (topic.id == id)
						return topic;
				}
			}
			return null;
		}

		public GeneralData()
		{
			this.topics = new Topic[0];
			this.settings = new GameSettings();
			Instance = this;
		}

	}

	[Serializable]
	public class Question
	{
		public int id;
		private Topic _topic;
		/// <summary>
		/// Looked up lazily and cached. A null result is not cached, so a later access looks the
		/// topic up again.
		/// </summary>
		public Topic topic
		{
			get
			{
				if (_topic == null)
				{
					_topic = GeneralData.getTopicById(topicId);
				}
				return _topic;
			}
		}
		public int topicId;
		public string body;
		public string imageUrl;
		public Answer[] answers;
		public int correctAnswer;

		public Sprite Sprite { get; set;}
	}

	[Serializable]
	public class Answer
	{
		public int id;
		public string body;
		public string imageUrl;

		public Sprite Sprite { get; set;}
	}

	[Serializable]
	public class GameInfo : GeneralGameInfo
	{
		public UserProfile me;
		public UserProfile opponent;
	}

	[Serializable]
	public class GeneralGameInfo
	{
		public string id;
		public Question[] questions;
		public Topic topic;
	}

	[Serializable]
	public class QuestionsData
	{
		public System.Collections.Generic.List<Question> questions;

		public QuestionsData()
		{
			questions = new System.Collections.Generic.List<Question>();
		}
	}

	[Serializable]
	public class AnswerInfo
	{
		public int question_id;
		public int answer_id;
	}

	[Serializable]
	public class GameResult
	{
		public int score;
		public AnswerInfo[] correctAnswers;
		public AnswerInfo[] answers;
	}

	[Serializable]
	public class InGamePlayerInfoWrapper
	{
		public UserProfile playerObject;
		public GameResult gameInfo;
	}

	[Serializable]
	public class GameInfoUpdate
	{
		public string readyString;
		public InGamePlayerInfoWrapper me;
		public InGamePlayerInfoWrapper opponent;
		public bool readyBool
		{
			// Only the exact string "true" counts as ready; "True" or null give false.
			get { return readyString == "true"; }
		}
	}
}
