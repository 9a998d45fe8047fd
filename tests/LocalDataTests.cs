/*
 * Tests LocalDataLoader's edits against a copied data folder. The first test edits topics and
 * questions in one game, then starts a second game on the same folder to check that the menu, the
 * bank and a played question show the edits. The second test starts from empty topic and question
 * files and no images folder, to check id numbering from one, editing in place and removal of an
 * unknown id.
 */
using Xunit;

namespace QuizMaker.Tests
{
	public class LocalDataTests
	{
		/// <summary>
		/// One empty image name for each of the four answers, for questions without pictures.
		/// </summary>
		private static readonly string[] noImages = { "", "", "", "" };

		[Fact]
		public void EditsToTheQuestionBankAreSavedAndTheGamePlaysThem()
		{
			// Edits go to this copy, so the data under Game.Root stays as it was for other tests.
			string data = Game.CopyOfData();
			using (Game game = new Game(dataPath: data))
			{
				game.WaitFor("scene MenuSingleMode");
				LocalDataLoader.AddTopic("Music", "sun.png");
				// The next id is 5 after adding Music, so Music holds id 4, which the question,
				// the edit and the later click on the fourth item all use.
				Assert.Equal(5, LocalDataLoader.GetNextTopicId());
				LocalDataLoader.AddQuestion(4, "Which one has keys?", "", new[] { "Drum", "Piano", "Flute", "Harp" }, noImages, 1);
				Assert.Equal(17, LocalDataLoader.GetNextQuestionId());
				LocalDataLoader.EditTopic(4, "Music", "moon.png");
				LocalDataLoader.EditQuestion(16, 4, "Which one has black and white keys?", "", new[] { "Drum", "Piano", "Flute", "Harp" }, noImages, 1);
				LocalDataLoader.RemoveQuestion(1);
			}
			using (Game game = new Game(dataPath: data))
			{
				game.WaitFor("scene MenuSingleMode");
				game.Wait(0.5f);
				Assert.Equal(4, game.Count("TopicItem(Clone): "));
				Assert.Contains("TopicItem(Clone)/Title: text \"Music\"", game.Show());
				Assert.Contains("TopicItem(Clone)/Image: image 18x18", game.Show());
				List<Question> bank = LocalDataLoader.GetQuestionsData().questions;
				// The add took the bank up to id 16 (next id 17) and id 1 was removed, leaving 15.
				Assert.Equal(15, bank.Count);
				Assert.DoesNotContain(bank, q => q.id == 1);
				game.Run("click TopicItem(Clone)[4]", "wait 0.5", "click TopicPopup/Play");
				game.WaitFor("BigTitle/Text: text \"Which one has black and white keys?\"");
				game.Wait(0.3f);
				// The shown answer order need not follow the given order, so the button showing
				// Piano is found by its text.
				int piano = Enumerable.Range(1, 4).Single(i => game.TextAt("Answer" + i + "/Text") == "Piano");
				game.Run("click Answer" + piano, "wait 3");
				Assert.Equal("1", game.TextAt("Result/Score"));
			}
		}

		[Fact]
		public void AnEmptyBankStartsIdsAtOneAnEditKeepsTheIdAndAnUnknownIdThrows()
		{
			string data = Game.CopyOfData();
			string local = Path.Combine(data, "StreamingAssets", "localData");
			File.WriteAllText(Path.Combine(local, "generalData.json"), "{\"topics\":[],\"settings\":{\"requiredNumberOfTopics\":2}}");
			File.WriteAllText(Path.Combine(local, "questionsData.json"), "{\"questions\":[]}");
			Directory.Delete(Path.Combine(local, "images"), true);
			using Game game = new Game(dataPath: data);
			game.WaitFor("scene MenuSingleMode");
			// Starting the game made the images folder again.
			Assert.True(Directory.Exists(Path.Combine(local, "images")));
			Assert.Equal(1, LocalDataLoader.GetNextTopicId());
			Assert.Equal(1, LocalDataLoader.GetNextQuestionId());
			LocalDataLoader.AddQuestion(1, "First?", "", new[] { "a", "b" }, new[] { "", "" }, 0);
			LocalDataLoader.EditQuestion(1, 1, "First!", "", new[] { "a", "b" }, new[] { "", "" }, 1);
			Question only = Assert.Single(LocalDataLoader.GetQuestionsData().questions);
			Assert.Equal(1, only.id);
			Assert.Equal("First!", only.body);
			// An id that isn't in the bank throws rather than being ignored.
			Assert.Throws<ArgumentOutOfRangeException>(() => LocalDataLoader.RemoveQuestion(99));
		}
	}
}
