/*
 * Drives the quiz through a scripted Game harness to check the single-player flow end to end: the
 * loading spinner and menu fade-in, topic popups, question drawing and answer marking, timeouts,
 * score, ad frequency and the stored sound setting. The helpers menu and play bring a fresh game
 * to the menu and then into a round on one topic. current reads the shown question back from the
 * screen and matches it against the locally loaded question data, and rightButton turns that into
 * a button number. Tests of persistence open a second Game on the first one's data directory.
 */
using UnityEngine;
using Xunit;

namespace QuizMaker.Tests
{
	public class SingleModeTests
	{
		/// <summary>
		/// Path prefix of the answer buttons; appending 1 to 4 gives one button, e.g.
		/// "Question(Clone)/Answers/Answer3".
		/// </summary>
		private const string Answers = "Question(Clone)/Answers/Answer";

		/// <summary>
		/// Starts a game and waits half a second past the menu scene for its fade-in, so later
		/// clicks land on a visible menu.
		/// </summary>
		private static Game menu()
		{
			Game game = new Game();
			game.WaitFor("scene MenuSingleMode");
			game.Wait(0.5f);
			return game;
		}

		/// <summary>
		/// The topic number is the 1-based index in brackets; once the first answer text appears it
		/// waits 0.3 seconds more before returning.
		/// </summary>
		private static void play(Game game, int topic)
		{
			game.Run("click TopicItem(Clone)[" + topic + "]", "wait 0.5", "click TopicPopup/Play");
			game.WaitFor("Answer1/Text");
			game.Wait(0.3f);
		}

		/// <summary>
		/// The shown question's body and its answers in button order.
		/// </summary>
		private static Question current(Game game, out string[] answers)
		{
			// Takes the big title's text and falls back to the small title's text when that is
			// null.
			string body = game.TextAt("Question(Clone)/BigTitle/Text") ?? game.TextAt("Question(Clone)/SmallTitle/Text");
			answers = Enumerable.Range(1, 4).Select(i => game.TextAt(Answers + i + "/Text")).ToArray();
			// Single throws unless exactly one question in the data has this body, so question
			// bodies must be unique.
			return LocalDataLoader.GetQuestionsData().questions.Single(q => q.body == body);
		}

		private static int rightButton(Question q, string[] answers)
		{
			// IndexOf is zero-based, so 1 is added: the correct text shown on the third button
			// gives index 2 and returns 3. A text that is not shown gives 0.
			return Array.IndexOf(answers, q.answers.Single(a => a.id == q.correctAnswer).body) + 1;
		}

		[Fact]
		public void StartLoadsTheTopicsBehindTheSpinnerThenFadesInTheMenu()
		{
			using Game game = new Game();
			Assert.Contains("DataManager/Trobber: image", game.Show());
			string screen = game.WaitFor("scene MenuSingleMode");
			Assert.Contains("Canvas/Menu: alpha 0", screen);
			Assert.DoesNotContain("DataManager/Trobber", screen);
			game.Wait(0.5f);
			Assert.Contains("Canvas/Menu: alpha 1", game.Show());
			Assert.Equal(3, game.Count("TopicItem(Clone): "));
			foreach (string topic in new[] { "Geography", "Science", "History" })
				Assert.Contains("TopicItem(Clone)/Title: text \"" + topic + "\"", game.Show());
			Assert.Contains("TopicItem(Clone)/Image: image 44x52", game.Show());
		}

		[Fact]
		public void ATopicItemOpensItsPopupAndPlayStartsAGameOnIt()
		{
			using Game game = menu();
			game.Run("click TopicItem(Clone)[3]", "wait 0.5");
			Assert.Equal("History", game.TextAt("TopicPopup/Title"));
			Assert.Contains("TopicPopup/Image: image 48x52", game.Show());
			game.Run("click TopicPopup/Play");
			Assert.Contains("Loading/Trobber", game.WaitFor("scene InGameSingleMode"));
			game.WaitFor("Answer1/Text");
			Assert.Equal(3, current(game, out _).topicId);
		}

		[Fact]
		public void AGameDrawsDistinctQuestionsMarksTheAnswersAndCountsTheRightOnes()
		{
			using Game game = menu();
			play(game, 1);
			HashSet<int> seen = new HashSet<int>();
			int right = 0;
			for (int i = 0; i < 5; i++)
			{
				Question q = current(game, out string[] answers);
				Assert.Equal(1, q.topicId);
				Assert.True(seen.Add(q.id));
				int correct = rightButton(q, answers);
				// Even rounds pick the right button; odd rounds pick the next one cyclically, e.g.
				// 2 gives 3 and 4 gives 1.
				int pick = i % 2 == 0 ? correct : correct % 4 + 1;
				right += pick == correct ? 1 : 0;
				game.Run("click " + Answers + pick);
				Assert.EndsWith("green, button", game.LineAt(Answers + correct));
				if (pick != correct)
					Assert.EndsWith("red, button", game.LineAt(Answers + pick));
				// After 1.9 seconds the answered question must still be shown; after 0.6 seconds
				// more the next one is expected.
				game.Wait(1.9f);
				Assert.Equal(q.body, current(game, out _).body);
				game.Wait(0.6f);
			}
			// Rounds 0, 2 and 4 are answered right, so the score text must read "3".
			Assert.Equal(right.ToString(), game.WaitFor("Result/Score").Length > 0 ? game.TextAt("Result/Score") : null);
			game.Run("click Continue");
			game.WaitFor("scene MenuSingleMode");
		}

		[Fact]
		public void AQuestionWithoutAnImageShowsTheAnswersImagesAndHidesAMissingOne()
		{
			using Game game = menu();
			AppConfig.Instance.SetQuestionsNumberInAGame(6);
			play(game, 2);
			while (current(game, out _).id != 8)
				game.Run("click " + Answers + "1", "wait 2.5");
			string screen = game.Show();
			Assert.DoesNotContain("ImageContainer", screen);
			current(game, out string[] answers);
			string[] images = Enumerable.Range(1, 4).Select(i => game.LineAt(Answers + i + "/Image")).ToArray();
			// Exactly three of the four answer images are present, and one of them is 16x16.
			Assert.Equal(3, images.Count(l => l != null));
			Assert.Contains(images, l => l != null && l.EndsWith("image 16x16"));
		}

		[Fact]
		public void ATopicWithFewerQuestionsGivesAShorterGameAndTenSecondsWithoutAnswerMoveOn()
		{
			using Game game = menu();
			play(game, 3);
			HashSet<int> seen = new HashSet<int>();
			for (int i = 0; i < 3; i++)
			{
				Question q = current(game, out _);
				Assert.True(seen.Add(q.id));
				Assert.DoesNotContain("ImageContainer", game.Show());
				Assert.Equal(q.body, game.TextAt("BigTitle/Text"));
				// At 9.4 seconds the question must still be shown; the loop then polls up to 20
				// times 0.05 seconds for it to move on without an answer.
				game.Wait(9.4f);
				Assert.Equal(q.id, current(game, out _).id);
				for (int k = 0; k < 20 && game.TextAt("BigTitle/Text") == q.body; k++)
					game.Wait(0.05f);
			}
			// No answer was ever given, so the score must be "0".
			Assert.Equal("0", game.WaitFor("Result/Score: text").Length > 0 ? game.TextAt("Result/Score") : null);
		}

		[Fact]
		public void ContinueAfterEveryNthGameShowsAnAdAndOnlyThenResetsTheCount()
		{
			string data;
			using (Game game = menu())
			{
				data = game.DataDir;
				// The counter starts at 1; one game and Continue raise it to 2 with no ad. The
				// second Game reads the stored value and shows an ad, which resets it to 0.
				PlayerPrefs.SetInt("GamesAfterLastAd", 1);
				play(game, 3);
				game.WaitFor("Result/Score: text", 40f);
				game.Run("click Continue");
				game.WaitFor("scene MenuSingleMode", 1f);
				Assert.DoesNotContain("[ads]", game.Log);
				Assert.Equal(2, PlayerPrefs.GetInt("GamesAfterLastAd", 0));
			}
			using (Game game = new Game(dataDir: data))
			{
				game.WaitFor("scene MenuSingleMode");
				game.Wait(0.5f);
				play(game, 3);
				game.WaitFor("Result/Score: text", 40f);
				game.Run("click Continue", "wait 1");
				Assert.Contains("[ads] showing an ad", game.Log);
				Assert.Equal(0, PlayerPrefs.GetInt("GamesAfterLastAd", -1));
				Assert.Contains("scene InGameSingleMode", game.Show());
				game.WaitFor("scene MenuSingleMode", 2f);
			}
		}

		[Fact]
		public void TheSoundSettingIsKeptAndSilencesClicksFadesAndScrolling()
		{
			string data;
			using (Game game = menu())
			{
				data = game.DataDir;
				// Opening and closing the settings popup and scrolling the topics must each log a
				// sound, with fades at volume 0.1.
				game.Run("click Menu/Settings", "wait 0.5", "scroll Topics 0.4 1", "scroll Topics 0.9 1", "click SettingsPopup/Close", "wait 0.5");
				Assert.Contains("[sound] click", game.Log);
				Assert.Contains("[sound] fadeIn at volume 0.1", game.Log);
				Assert.Contains("[sound] fadeOut at volume 0.1", game.Log);
				Assert.Contains("[sound] scroll", game.Log);
				game.Run("click Menu/Settings", "wait 0.5");
				Assert.EndsWith("toggle off", game.LineAt("SettingsPopup/SoundOff"));
				// Turns sound off; the second Game on the same data directory must show the toggle
				// on and log no sound.
				game.Run("toggle SoundOff");
			}
			using (Game game = new Game(dataDir: data))
			{
				game.WaitFor("scene MenuSingleMode");
				game.Run("wait 0.5", "click Menu/Settings", "wait 0.5", "scroll Topics 0.4 1", "scroll Topics 0.9 1");
				Assert.EndsWith("toggle on", game.LineAt("SettingsPopup/SoundOff"));
				Assert.DoesNotContain("[sound]", game.Log);
			}
		}
	}
}
