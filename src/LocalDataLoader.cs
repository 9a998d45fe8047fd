/*
 * Loads general data, topic images and questions from files under the StreamingAssets localData
 * folder. Static helpers build a random game for a topic and add, edit or remove questions and
 * topics, writing each change straight back to the JSON files. The questions live in a static
 * field shared by every helper, so loading must finish before any helper is used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

namespace QuizMaker
{
	public class LocalDataLoader : DataLoader
	{	
		/// <summary>
		/// Stays null until the load routine has read questionsData.json.
		/// </summary>
		private static QuestionsData questionsData;
		
		public override void loadData()
		{
			base.loadData();
			// Directory.CreateDirectory leaves an existing folder as it is, so repeated loads do
			// not fail here.
			createDefaultFolder();
			StartCoroutine(loadDataRoutine());
		}
		
		private void createDefaultFolder()
		{
			Directory.CreateDirectory(Path.Combine(Application.streamingAssetsPath, "localData/images"));
		}

		
		/// <summary>
		/// The order is general data, then topic images (which fire onGeneralDataLoaded), then
		/// questions. Listeners therefore hear of the general data before questionsData is set.
		/// </summary>
		private IEnumerator loadDataRoutine()
		{	
			FileLoader generalDataLoader = new FileLoader("generalData.json");
			yield return generalDataLoader.load();
			GeneralData generalData = JsonUtility.FromJson<GeneralData>(generalDataLoader.json);
			
			yield return loadTopicsImages(generalData);

			FileLoader questionsLoader = new FileLoader("questionsData.json");
			yield return questionsLoader.load();
			questionsData = JsonUtility.FromJson<QuestionsData>(questionsLoader.json);
		}
		
		/// <summary>
		/// A topic whose image does not load keeps no sprite. After each sprite is created, the
		/// routine yields one frame.
		/// </summary>
		private IEnumerator loadTopicsImages(GeneralData data)
		{
			foreach(Topic t in data.topics)
			{
				ImageLoader imageLoader = new ImageLoader(t.imageUrl);
				yield return imageLoader.load();
				Texture2D texture = imageLoader.texture;
				if(texture != null)
				{
					t.Sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
					yield return null;
				}
			}
			// Fires after every topic has been tried, passing the same data object whose topics
			// now carry sprites.
			if(onGeneralDataLoaded != null)
				onGeneralDataLoaded(data);
		}
		
		public class ImageLoader
		{
			private string imagePath;
			public Texture2D texture;
			
			public ImageLoader(string url)
			{
				string imagesPath = Path.Combine(Application.streamingAssetsPath, "localData/images");
				imagePath = Path.Combine(imagesPath, url);
			}
			
			public IEnumerator load()
			{
				// Paths containing "://" are fetched with WWW and others are read from disk. A
				// missing file leaves texture null.
				if (imagePath.Contains("://")) 
				{
					WWW www = new WWW(imagePath);
					yield return www;
					texture = www.texture;
				}
				else if(File.Exists(imagePath))
				{
					byte[] data = File.ReadAllBytes(imagePath);
					Texture2D tex = new Texture2D(1, 1);
					tex.LoadImage(data); //..this will auto-resize the texture dimensions.
					texture = tex;
				}
			}
		}
		
		public class FileLoader
		{
			private string filePath;
			public string json;
			
			public FileLoader(string url)
			{
				string globalPath = Path.Combine(Application.streamingAssetsPath, "localData/");
				filePath = Path.Combine(globalPath, url);
			}
			
			public IEnumerator load()
			{
				// Uses the same rule as ImageLoader: URL-like paths go through WWW, and a missing
				// local file leaves json null.
				if (filePath.Contains("://")) 
				{
					WWW www = new WWW(filePath);
					yield return www;
					json = www.text;
				}
				else if(File.Exists(filePath))
				{
					json = File.ReadAllText(filePath);
				}
				
			}
		}
		
		/// <summary>
		/// Picks min(questionsInAGame, questions matching the topic) questions. It draws a random
		/// index and removes that question from the working list, so none repeats. For example, 10
		/// per game with 4 topic questions gives an array of 4 in random order.
		/// </summary>
		public static GeneralGameInfo GenerateGameByTopic(Topic t)
		{
			GeneralGameInfo generatedGameInfo = new GeneralGameInfo();
	        generatedGameInfo.topic = t;
	        List<Question> topicQuestions = questionsData.questions.FindAll((x)=>x.topic.id == t.id);
	        generatedGameInfo.questions = new Question[Mathf.Min(AppConfig.Instance.questionsInAGame, topicQuestions.Count)];
	        for (int i = 0; i < generatedGameInfo.questions.Length; i++)
	        {
	            int questionIndex = UnityEngine.Random.Range(0, topicQuestions.Count);
	            Question randomQuestion = topicQuestions[questionIndex];
	            generatedGameInfo.questions[i] = randomQuestion;
	            topicQuestions.RemoveAt(questionIndex);
	        }
	        return generatedGameInfo;
		}
		
		public static void SaveGeneralData(GeneralData data)
		{
			File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "localData/generalData.json"), JsonUtility.ToJson(data, true));
		}
		
		public static void SaveQuestion(QuestionsData data)
		{
			File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "localData/questionsData.json"), JsonUtility.ToJson(data, true));
		}
		
		public static void AddQuestion(int topicId, string body, string imageUrl, string[] answersTexts, string[] answersImages, int correctAnswer)
		{
			Question q = new Question();
			q.id = GetNextQuestionId();
			q.body = body;
			q.imageUrl = imageUrl;
			// answersImages must be at least as long as answersTexts, and answer ids are their
			// positions 0, 1, 2 and so on.
			q.answers = new Answer[answersTexts.Length];
			q.topicId = topicId;

			for(int i = 0; i < answersTexts.Length; i++)
			{
				q.answers[i] = new Answer();
				q.answers[i].id = i;
				q.answers[i].body = answersTexts[i];
				q.answers[i].imageUrl = answersImages[i];
			}
			
			q.correctAnswer = correctAnswer;
			
			questionsData.questions.Add(q);
			
			SaveQuestion(questionsData);
		}
		
		/// <summary>
		/// Starts at 1 and ends one above the largest id. For ids 3, 7 and 5: 1 becomes 4, then 8,
		/// and 5 leaves it at 8. An empty list gives 1.
		/// </summary>
		public static int GetNextQuestionId()
		{
			int maxID = 1;
			foreach(Question q in questionsData.questions)
			{
				if(maxID <= q.id)
				    maxID = q.id + 1;
			}
			return maxID;
		}
		
		public static QuestionsData GetQuestionsData()
		{
			return questionsData;
		}
		
		/// <summary>
		/// Edits the matching question in place and reuses its answers array, so answersTexts must
		/// not outnumber the existing answers.
		/// </summary>
		public static void EditQuestion(int questionId, int topicId, string body, string imageUrl, string[] answersTexts, string[] answersImages, int correctAnswer)
		{
			Question q = questionsData.questions.Find((x)=>x.id == questionId);
			q.body = body;
			q.imageUrl = imageUrl;
			q.topicId = topicId;
			for(int i = 0; i < answersTexts.Length; i++)
			{
				q.answers[i].id = i;
				q.answers[i].body = answersTexts[i];
				q.answers[i].imageUrl = answersImages[i];
			}
			q.correctAnswer = correctAnswer;
			
			SaveQuestion(questionsData);
		}
		
		/// <summary>
		/// Appends the topic through a new array on GeneralData.Data and saves it. Topic ids follow
		/// the same highest-plus-one rule as question ids.
		/// </summary>
		public static void AddTopic(string name, string imageUrl)
		{
			Topic topic = new Topic();
			topic.id = GetNextTopicId();
			topic.name = name;
			topic.imageUrl = imageUrl;
			GeneralData newData = GeneralData.Data;
			List<Topic> topics = new List<Topic>(newData.topics);
			topics.Add(topic);
			newData.topics = topics.ToArray();
			
			SaveGeneralData(newData);
		}
		
		public static int GetNextTopicId()
		{
			int maxID = 1;
			foreach(Topic t in GeneralData.Topics)
			{
				if(maxID <= t.id)
				    maxID = t.id + 1;
			}
			return maxID;
		}
		
		public static void EditTopic(int topicId, string name, string imageUrl)
		{
			List<Topic> topics = new List<Topic>(GeneralData.Topics);
			Topic topic = topics.Find((x)=>x.id == topicId);
			topic.name = name;
			topic.imageUrl = imageUrl;
			
			SaveGeneralData(GeneralData.Data);
		}
		
		/// <summary>
		/// FindIndex returns -1 for an unknown id, and RemoveAt rejects -1 with an exception.
		/// </summary>
		public static void RemoveQuestion(int id)
		{
			int index = questionsData.questions.FindIndex((x)=>x.id == id);
			questionsData.questions.RemoveAt(index);
			
			SaveQuestion(questionsData);
		}
		
		public static void RemoveTopic(int id)
		{
			GeneralData newData = GeneralData.Data;
			List<Topic> topics = new List<Topic>(newData.topics);
			int index = topics.FindIndex((x)=>x.id == id);
			topics.RemoveAt(index);
			newData.topics = topics.ToArray();
			
			SaveGeneralData(newData);
		}
	}
}
