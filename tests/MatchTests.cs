/*
 * Tests multiplayer matches with one game client signed in as alice, while the test plays the
 * other side by posting straight to the server. Helpers sign alice in, pair an opponent on a
 * topic, answer or skip for them, and read scores, stars, markers and leaderboard rows from the
 * shown scene. The match JSON from find-game holds each question's id, body, answers and correct
 * answer, so both sides can be steered right or wrong. Timing rests on Game's 0.05 s frames, with
 * waits sized to the client's polling, the answer reveal and the question timer.
 */
using Newtonsoft.Json.Linq;
using Xunit;

namespace QuizMaker.Tests
{
	public class MatchTests
	{
		/// <summary>
		/// TextAt and LineAt find a path anywhere in a line, so this prefix needs no full path.
		/// </summary>
		private const string Q = "Question(Clone)/";
		private const string Answers = Q + "Answers/Answer";
		/// <summary>
		/// Opens the third topic item, History (id 3), and presses Play, leaving half a second
		/// after each click for the popup.
		/// </summary>
		private static readonly string[] PlayHistory = { "click TopicItem(Clone)[3]", "wait 0.5", "click TopicPopup/Play", "wait 0.5" };

		// Signs up on the server following topics 1 and 2, then in to the game's menu.
		private static Game signIn(Server server, string name, out string token)
		{
			token = server.SignUp(name);
			// Following topics before signing in makes the client go straight to the menu instead
			// of profile setup.
			server.Post("follow-topics", "token", token, "ids", "1,2");
			Game game = new Game(GameMode.Multiplayer, port: server.Port);
			game.WaitFor("scene Auth");
			game.Run("type SignIn/Username " + name, "type SignIn/Password secret", "click SignIn/SignIn");
			game.WaitFor("scene MenuMultiplayerMode");
			game.Wait(0.5f);
			return game;
		}

		private static JObject post(Server server, string token, JObject match, string action, params string[] fields)
		{
			// Puts the token and the match id in front of the given name/value pairs; Server.Post
			// reads all of them two by two.
			return server.Post(action, new[] { "token", token, "game_id", (string)match["id"] }.Concat(fields).ToArray());
		}

		// The opponent is paired on the topic: the match as the opponent sees it.
		private static JObject join(Server server, string token, int topic)
		{
			// Expects ready at once, so another player must already be searching on the same
			// topic.
			JObject reply = server.Post("find-game", "token", token, "topic", topic.ToString());
			Assert.Equal("ready", (string)reply["status"]);
			return (JObject)reply["game"];
		}

		// The player plays History, the opponent joins and is ready.
		private static JObject start(Server server, Game game, string opponent)
		{
			game.Run(PlayHistory);
			JObject match = join(server, opponent, 3);
			// The opponent's wait-for-another-player post marks them ready; the client shows the
			// answers only after that.
			post(server, opponent, match, "wait-for-another-player");
			game.WaitFor(Answers + "1/Text");
			return match;
		}

		private static void answer(Server server, string token, JObject match, JToken q, int id)
		{
			if (id < 0)
				post(server, token, match, "skip-question", "question_id", (string)q["id"]);
			else
				post(server, token, match, "answer", "question_id", (string)q["id"], "answer_id", id.ToString());
		}

		private static JToken current(Game game, JObject match)
		{
			// The body shows in either the big or the small title; it is matched to the match JSON
			// to get the question's ids.
			string body = game.TextAt(Q + "BigTitle/Text") ?? game.TextAt(Q + "SmallTitle/Text");
			return match["questions"].Single(q => (string)q["body"] == body);
		}

		private static int right(JToken q)
		{
			return (int)q["correctAnswer"];
		}

		private static int wrong(JToken q)
		{
			// Another answer id in 0 to 3: with the right answer 2 this gives 3, with 3 it wraps
			// to 0.
			return (right(q) + 1) % 4;
		}

		private static void pick(Game game, JToken q, int answer, float wait)
		{
			game.Run("click " + Answers + button(game, q, answer));
			game.Wait(wait);
		}

		private static string ready(Server server, string token, JObject match)
		{
			// Asked as the given player, it tells whether both players have finished the current
			// question.
			return (string)post(server, token, match, "wait-both-players")["info"]["readyString"];
		}

		// The answer button (1 to 4) showing the answer of that id.
		private static int button(Game game, JToken q, int answer)
		{
			string body = (string)q["answers"].Single(a => (int)a["id"] == answer)["body"];
			// Finds the button whose text equals that answer's body; Single throws if none or more
			// than one match.
			return Enumerable.Range(1, 4).Single(i => game.TextAt(Answers + i + "/Text") == body);
		}

		private static string texts(Game game, string prefix, params string[] names)
		{
			// A missing text joins as an empty string, so absent objects leave only spaces.
			return string.Join(" ", names.Select(n => game.TextAt(prefix + n)));
		}

		private static string shown(Game game, string prefix, params string[] names)
		{
			// Keeps only the names whose objects are shown, so hidden ones drop out of the result.
			return string.Join(" ", names.Where(n => game.LineAt(prefix + n) != null));
		}

		private static string scores(Game game)
		{
			return texts(game, "Player", "1Score", "2Score");
		}

		// The leaderboard's rows, "place name score".
		private static string rows(Game game)
		{
			// Each row is trimmed, so an empty row joins as nothing: two filled rows and three
			// cleared ones read "# 1 carol 2|# 2 dave 1|||".
			return string.Join("|", Enumerable.Range(1, 5).Select(i => texts(game, "Row" + i + "/", "Place", "Username", "Score").Trim()));
		}

		// Opens the topic (closing one open) and its leaderboard.
		private static void leaderboard(Game game, int topic)
		{
			game.Run("click TopicPopup/Close", "wait 0.5", "click TopicItem(Clone)[" + topic + "]", "wait 0.5", "click Content/Leaderboard", "wait 0.3");
		}

		private static string topics(Server server, string token)
		{
			// The followed topic ids as a comma list, for example "1,2,3".
			return string.Join(",", server.Post("get-user-profile", "token", token)["userProfile"]["topics"]);
		}

		private static int count(Game game, string request)
		{
			// Splitting the log on the tag gives one piece more than there are requests of that
			// kind.
			return game.Log.Split("[API_REQ " + request + "]").Length - 1;
		}

		[Fact]
		public void TheTopicPopupShowsFollowersQuestionsAndPlaceAndFollowTogglesOnTheServer()
		{
			using Server server = new Server();
			// bob follows History, so its popup shows one follower.
			server.Post("follow-topics", "token", server.SignUp("bob"), "ids", "3");
			using Game game = signIn(server, "alice", out string alice);
			game.Run("click TopicItem(Clone)[3]", "wait 0.5");
			// alice has no score on History yet, so her place shows "-".
			Assert.Equal("History 1 3 - Follow", texts(game, "", "TopicPopup/Title", "Followers", "Questions", "Content/Place", "Follow/Text"));
			game.Run("click Content/Follow", "wait 0.3");
			Assert.Equal("Unfollow", game.TextAt("Follow/Text"));
			Assert.Equal("1,2,3", topics(server, alice));
			game.Run("click Content/Follow", "wait 0.3");
			Assert.Equal("Follow", game.TextAt("Follow/Text"));
			Assert.Equal("1,2", topics(server, alice));
		}

		[Fact]
		public void TheLeaderboardListsScoresBestFirstClearsTheRestAndShowsTheEmptyMessage()
		{
			using Server server = new Server();
			string carol = server.SignUp("carol"), dave = server.SignUp("dave");
			// carol is searching on topic 1 when dave joins it; she answers both questions right
			// (2) and dave one right, one wrong (1).
			server.Post("find-game", "token", carol, "topic", "1");
			JObject match = join(server, dave, 1);
			for (int i = 0; i < 2; i++)
			{
				JToken q = match["questions"][i];
				answer(server, carol, match, q, right(q));
				answer(server, dave, match, q, i == 0 ? right(q) : wrong(q));
			}
			using Game game = signIn(server, "alice", out _);
			leaderboard(game, 1);
			// The animator flag the popup content gets when the leaderboard opens; GoUp follows on
			// Back.
			Assert.Contains("GoDown=True", game.LineAt("TopicPopup/Content"));
			Assert.Equal("# 1 carol 2|# 2 dave 1|||", rows(game));
			Assert.Null(game.LineAt("Board/Empty"));
			game.Run("click Board/Back", "wait 0.3");
			Assert.Contains("GoUp=True", game.LineAt("TopicPopup/Content"));
			leaderboard(game, 2);
			// Nobody scored on topic 2, so the rows left from topic 1 are cleared and the empty
			// message shows.
			Assert.Equal("||||", rows(game));
			Assert.Equal("Nobody has scored yet", game.TextAt("Board/Empty"));
		}

		[Fact]
		public void PlayAsksEachSecondUntilStoppedAndTwoPlayersOnOneTopicEnterTheMatch()
		{
			using Server server = new Server();
			using Game game = signIn(server, "alice", out _);
			game.Run(PlayHistory);
			game.Wait(3f);
			Assert.Equal("Looking for an opponent", game.TextAt("FindGamePopup/Text"));
			// One find-game a second while searching: the 0.5 s in PlayHistory plus 3 s cover
			// requests at 0, 1, 2 and 3 s, four in all.
			Assert.Equal(4, count(game, "find-game"));
			game.Run("click FindGamePopup/Stop", "wait 1.5");
			Assert.Null(game.LineAt("FindGamePopup/Text"));
			int stopped = count(game, "find-game");
			game.Wait(3f);
			Assert.Equal(stopped, count(game, "find-game"));
			game.Run("click TopicPopup/Play", "wait 2.5");
			// In 2.5 s of searching again, requests at 0, 1 and 2 s make three more.
			Assert.Equal(stopped + 3, count(game, "find-game"));
			string bob = server.SignUp("bob");
			JObject match = join(server, bob, 3);
			game.WaitFor("scene InGameMultiplayerMode", 1.5f);
			game.Wait(0.1f);
			Assert.Equal("bob", game.TextAt("Intro/Player2Name"));
			// bob's poll says alice isn't ready during the intro, and ready two seconds later.
			Assert.Equal("false", (string)post(server, bob, match, "wait-for-another-player")["readyString"]);
			game.Wait(2f);
			Assert.Equal("true", (string)post(server, bob, match, "wait-for-another-player")["readyString"]);
		}

		[Fact]
		public void AMatchShowsBothAnswersStarsAndScoresEndsInADrawAndCountsInTheMenu()
		{
			using Server server = new Server();
			using Game game = signIn(server, "alice", out _);
			string bob = server.SignUp("bob");
			// Two games since the last ad, so this match counts as the third and shows an ad at
			// Continue.
			AppConfig.Instance.gamesAfterLastAd = 2;
			game.Run(PlayHistory);
			JObject match = join(server, bob, 3);
			game.Wait(5f);
			Assert.Equal("alice bob History", texts(game, "Intro/", "Player1Name", "Player2Name", "Topic"));
			// After the intro nothing is answerable until bob has said he is ready.
			Assert.Null(game.LineAt(Q + "Answers"));
			post(server, bob, match, "wait-for-another-player");
			game.WaitFor(Answers + "1/Text", 1.5f);

			// The player right, the opponent wrong: nothing is told until both have answered.
			JToken q = current(game, match);
			int mine = button(game, q, right(q)), theirs = button(game, q, wrong(q));
			game.Run("click " + Answers + mine, "wait 1");
			Assert.NotNull(game.LineAt(Answers + mine + "/MarkerMe"));
			// Until bob answers, alice's choice is marked but not coloured.
			Assert.DoesNotContain("green", game.LineAt(Answers + mine));
			answer(server, bob, match, q, wrong(q));
			game.Wait(0.5f);
			Assert.EndsWith("green, button", game.LineAt(Answers + mine));
			Assert.NotNull(game.LineAt(Answers + theirs + "/MarkerOpponent"));
			Assert.Equal("Star1", shown(game, Q, "Star1", "Star2"));
			// Only alice's right answer scored.
			Assert.Equal("x 1 x 0", scores(game));
			game.Wait(1f);
			// After the reveal the question stays up for at least another second and changes
			// within 1.9 s.
			Assert.Equal((int)q["id"], (int)current(game, match)["id"]);
			game.Wait(0.9f);
			Assert.NotEqual((int)q["id"], (int)current(game, match)["id"]);

			// The opponent right; the player's 15 s run out and a skip is sent.
			q = current(game, match);
			answer(server, bob, match, q, right(q));
			game.Wait(13.3f);
			// 13.3 s plus the 1.7 s below make up the 15 s timer; no skip may go out before it
			// runs out.
			Assert.Equal(0, count(game, "skip-question"));
			game.Wait(1.7f);
			// The log masks the token as ***.
			Assert.Contains("[API_REQ skip-question] [token: ***] [game_id: " + match["id"] + "] [question_id: " + q["id"] + "]", game.Log);
			Assert.NotNull(game.LineAt(Q + "Star2"));
			Assert.Equal("x 1 x 1", scores(game));
			game.Wait(2f);

			// Both right: both stars fly.
			q = current(game, match);
			pick(game, q, right(q), 0.1f);
			answer(server, bob, match, q, right(q));
			game.Wait(0.5f);
			Assert.Equal("Star1 Star2", shown(game, Q, "Star1", "Star2"));
			game.WaitFor("Result/Player1Score", 3f);
			game.Wait(0.5f);
			// Both reach 2: alice from the first and third questions, bob from the second and
			// third.
			Assert.Equal("alice 2 Level 1 bob 2 Level 1", texts(game, "Result/Player", "1Name", "1Score", "1Level", "2Name", "2Score", "2Level"));
			Assert.Equal("Draw", shown(game, "Result/", "Win", "Lose", "Draw"));

			// The third game shows an ad; back in the menu the match counts.
			game.Run("click Result/Continue", "wait 1");
			Assert.Contains("[ads] showing an ad", game.Log);
			game.WaitFor("scene MenuMultiplayerMode", 2f);
			game.Wait(0.5f);
			Assert.Equal("2", game.TextAt("UserPanel/Score"));
			leaderboard(game, 3);
			Assert.Equal("1", game.TextAt("Content/Place"));
			// Tied at 2, alice ranks first because her second point came before bob's.
			Assert.Equal("# 1 alice 2|# 2 bob 2|||", rows(game));
		}

		[Fact]
		public void AnOpponentNotReadyWithinThirtySecondsSendsThePlayerBackToTheMenu()
		{
			using Server server = new Server();
			using Game game = signIn(server, "alice", out _);
			game.Run(PlayHistory);
			join(server, server.SignUp("bob"), 3);
			game.WaitFor("scene InGameMultiplayerMode", 1.5f);
			// bob never posts ready, so the intro stays up until the 30 s limit.
			game.Wait(29.5f);
			Assert.Equal("bob", game.TextAt("Intro/Player2Name"));
			// The scene is left in the frame that sends the next poll, so its reply comes in the menu.
			for (int sent = count(game, "wait-for-another-player"); count(game, "wait-for-another-player") == sent; )
				game.Wait(0.05f);
			UnityEngine.Host.Frame(1f);
			UnityEngine.Host.Frame(0.3f);
			game.WaitFor("scene MenuMultiplayerMode", 1.5f);
			game.Wait(0.5f);
			int asked = count(game, "wait-for-another-player");
			game.Wait(2f);
			// Once in the menu the readiness polling has stopped: no new request in two seconds.
			Assert.Equal(asked, count(game, "wait-for-another-player"));
		}

		[Fact]
		public void AnAnswerOrASkipTheServerRefusesIsSentAgainUntilItIsTaken()
		{
			using Server server = new Server();
			using Game game = signIn(server, "alice", out _);
			string bob = server.SignUp("bob");
			JObject match = start(server, game, bob);
			JToken q = current(game, match);
			// Removing alice's token makes the server refuse her answer; the client keeps
			// resending it.
			Action takeBack = server.Refuse(ProfileManager.authManager.Token);
			pick(game, q, right(q), 0.5f);
			// With the token back, the next resend is taken, and bob's wrong answer then reveals a
			// point for alice only.
			takeBack();
			answer(server, bob, match, q, wrong(q));
			game.Wait(0.5f);
			Assert.Equal("x 1 x 0", scores(game));
			game.Wait(2f);
			q = current(game, match);
			takeBack = server.Refuse(ProfileManager.authManager.Token);
			// The skip after the 15 s timer is refused the same way until the token is back; bob's
			// right answer then scores him.
			game.Wait(15.5f);
			takeBack();
			answer(server, bob, match, q, right(q));
			game.Wait(0.5f);
			Assert.Equal("x 1 x 1", scores(game));
		}

		[Fact]
		public void PlayersArePairedOnlyOnTheSameTopic()
		{
			using Server server = new Server();
			using Game game = signIn(server, "alice", out _);
			string bob = server.SignUp("bob"), carol = server.SignUp("carol");
			game.Run(PlayHistory);
			// bob searching on topic 2 is not paired with alice searching on topic 3.
			Assert.Equal("searching", (string)server.Post("find-game", "token", bob, "topic", "2")["status"]);
			game.Wait(2f);
			Assert.Contains("scene MenuMultiplayerMode", game.Show());
			Assert.Equal("alice", (string)join(server, carol, 3)["opponent"]["username"]);
			// Once alice is paired with carol, bob on topic 3 finds nobody and keeps searching.
			Assert.Equal("searching", (string)server.Post("find-game", "token", bob, "topic", "3")["status"]);
			game.WaitFor("scene InGameMultiplayerMode", 1.5f);
			game.Wait(0.1f);
			Assert.Equal("carol", game.TextAt("Intro/Player2Name"));
		}

		[Fact]
		public void AnOpponentAheadIsShownOnlyUpToThePlayersQuestionAndASkipScoresNothingUnmarked()
		{
			using Server server = new Server();
			using Game game = signIn(server, "alice", out _);
			string bob = server.SignUp("bob");
			JObject match = start(server, game, bob);
			JToken q1 = match["questions"][0], q2 = match["questions"][1];
			// bob skips the first question and then answers it right anyway, and answers the
			// second right, running a question ahead of alice.
			answer(server, bob, match, q1, -1);
			answer(server, bob, match, q1, right(q1));
			answer(server, bob, match, q2, right(q2));
			// alice hasn't answered yet, so bob's view says not ready.
			Assert.Equal("false", ready(server, bob, match));
			pick(game, q1, right(q1), 0.3f);
			Assert.EndsWith("green, button", game.LineAt(Answers + button(game, q1, right(q1))));
			// bob's skip gives no marker and no point, so only alice scores.
			Assert.DoesNotContain("MarkerOpponent", game.Show());
			Assert.Equal("x 1 x 0", scores(game));
			Assert.Equal("false", ready(server, bob, match));
			game.Wait(2.2f);
			Assert.Equal((int)q2["id"], (int)current(game, match)["id"]);
			pick(game, q2, wrong(q2), 0.3f);
			// bob's answer to the second question was already in, so it is marked as soon as alice
			// answers.
			Assert.NotNull(game.LineAt(Answers + button(game, q2, right(q2)) + "/MarkerOpponent"));
			Assert.Equal("x 1 x 1", scores(game));
			// The player's own wrong answer stays marked; only answers nobody chose fade out.
			string mine = Answers + button(game, q2, wrong(q2));
			game.Wait(1.2f);
			// Alpha 1 means the player's own wrong answer did not fade.
			Assert.Contains(mine + ": alpha 1,", game.Show());
			Assert.NotNull(game.LineAt(mine + "/MarkerMe"));
			JToken info = post(server, bob, match, "wait-both-players")["info"];
			Assert.Equal("true", (string)info["readyString"]);
			// The server kept the skip for the first question rather than the later answer, so bob
			// has one right answer.
			Assert.Equal(new[] { -1, right(q2) }, info["me"]["gameInfo"]["answers"].Select(a => (int)a["answer_id"]));
			Assert.Equal(1, (int)info["me"]["playerObject"]["correctAnswers"]);
		}

		[Fact]
		public void TheResultIsAWinOrALoseByTheScoresOfTwoMatchesInARow()
		{
			using Server server = new Server();
			using Game game = signIn(server, "alice", out _);
			string bob = server.SignUp("bob");
			// First alice answers right and bob wrong three times, then the other way round.
			foreach (bool win in new[] { true, false })
			{
				JObject match = start(server, game, bob);
				for (int i = 0; i < 3; i++)
				{
					JToken q = current(game, match);
					pick(game, q, win ? right(q) : wrong(q), 0.1f);
					answer(server, bob, match, q, win ? wrong(q) : right(q));
					// 2.5 s covers the reveal and the move to the next question.
					game.Wait(2.5f);
				}
				game.WaitFor("Result/Player1Score", 2f);
				game.Wait(0.5f);
				Assert.Equal(win ? "3 0" : "0 3", texts(game, "Result/Player", "1Score", "2Score"));
				Assert.Equal(win ? "Win" : "Lose", shown(game, "Result/", "Win", "Lose", "Draw"));
				game.Run("click Result/Continue");
				game.WaitFor("scene MenuMultiplayerMode", 2f);
				game.Wait(0.5f);
			}
		}

		[Fact]
		public void TheLeaderboardRanksByScoreThenByWhoReachedItFirstAndThePlaceFollows()
		{
			using Server server = new Server();
			using Game game = signIn(server, "alice", out string alice);
			string carol = server.SignUp("carol");
			server.Post("find-game", "token", alice, "topic", "1");
			JObject match = join(server, carol, 1);
			JToken q1 = match["questions"][0], q2 = match["questions"][1];
			answer(server, carol, match, q1, right(q1));
			// Tied at 1, carol got there first, so alice is second.
			answer(server, alice, match, q1, right(q1));
			leaderboard(game, 1);
			Assert.Equal("2", game.TextAt("Content/Place"));
			Assert.Equal("# 1 carol 1|# 2 alice 1|||", rows(game));
			answer(server, alice, match, q2, right(q2));
			// alice's second point puts her alone on top, and her place follows.
			leaderboard(game, 1);
			Assert.Equal("1", game.TextAt("Content/Place"));
			Assert.Equal("# 1 alice 2|# 2 carol 1|||", rows(game));
		}
	}
}
