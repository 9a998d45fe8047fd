/*
 * Tests the multiplayer start-up and account flow: loading general data, sign-up, sign-in, profile
 * setup, the menu's profile, a saved token, Facebook connect, sign-out and the connection-failed
 * scene. Each test starts a game against a fresh Server and checks the shown scene, the console
 * log and the server's own answers about the account. Tests that start the game a second time pass
 * it the first game's data folder, which holds the saved token and the avatar file.
 */
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using QuizMaker.Server;
using Xunit;

namespace QuizMaker.Tests
{
	public class SignInTests
	{
		/// <summary>
		/// The animator flag, spelled as the game spells it, while the forms are visible.
		/// </summary>
		private const string Forms = "Auth/Forms: animator IsVisiable=True";
		/// <summary>
		/// Full alpha with nothing after it means the auth canvas takes input; while a sign-in is
		/// out, " not interactable" follows.
		/// </summary>
		private const string Usable = "Canvas/Auth: alpha 1";
		private const string Alice = "Username: text \"alice\"";
		/// <summary>
		/// The three topics' titles and image sizes, in the order the game lists them.
		/// </summary>
		private static readonly string[] Topics = { "Geography", "Science", "History" }, Images = { "40x52", "44x52", "48x52" };

		private static Game start(Server server, string dataDir = null)
		{
			Game game = new Game(GameMode.Multiplayer, dataDir, port: server.Port);
			game.WaitFor("scene Auth");
			return game;
		}

		private static void signIn(Game game, string name, string password = "secret")
		{
			// The typing and the click give no command output.
			Assert.Equal("", game.Run("type SignIn/Username " + name, "type SignIn/Password " + password, "click SignIn/SignIn"));
		}

		/// <summary>Alice, following the topics, signed in by the form until the text shows.</summary>
		private static Game signedIn(Server server, string ids, string shown, string dataDir = null)
		{
			// An empty ids list leaves alice without topics, which sends her to profile setup.
			server.Post("follow-topics", "token", server.SignUp("alice"), "ids", ids);
			Game game = start(server, dataDir);
			signIn(game, "alice");
			game.WaitFor(shown);
			game.Wait(0.5f);
			return game;
		}

		/// <summary>The server's profile of alice, signed in with the password (null if refused).</summary>
		private static JToken alice(Server server, string password = "secret")
		{
			string token = (string)server.Post("signin", "username", "alice", "password_hash", Util.Sha256(password))["token"];
			return server.Post("get-user-profile", "token", token)["userProfile"];
		}

		private static string[] items(Game game, string pattern)
		{
			// Group 1 of the pattern from each topic item, in shown order.
			return Regex.Matches(game.Show(), "TopicItem\\(Clone\\)/" + pattern).Select(m => m.Groups[1].Value).ToArray();
		}

		private static string withAvatar()
		{
			string dir = Directory.CreateTempSubdirectory("quiz").FullName;
			// science.png is 44x52, so an avatar of that size shows the saved file was used.
			File.Copy(Path.Combine(Game.Root, "StreamingAssets/localData/images/science.png"), Path.Combine(dir, "Avatar.png"));
			return dir;
		}

		[Fact]
		public void StartLoadsTheGeneralDataBehindTheSpinnerThenShowsTheAuthForms()
		{
			using Server server = new Server();
			using Game game = new Game(GameMode.Multiplayer, port: server.Port);
			// The first frame shows the spinner, before general data has come back.
			Assert.Contains("DataManager/Trobber: image", game.Show());
			string screen = game.WaitFor("scene Auth");
			Assert.Contains(Forms, screen);
			Assert.DoesNotContain("DataManager/Trobber", screen);
			Assert.Contains("[API_RES get-general-data]", game.Log);
		}

		[Fact]
		public void SignUpMakesTheAccountAndAProfileWithoutTopicsGoesToProfileSetup()
		{
			using Server server = new Server();
			using Game game = start(server);
			game.Run("click ToSignUp", "type SignUp/Username alice", "type SignUp/Password secret", "click SignUp/SignUp");
			game.WaitFor("scene InitializeProfile");
			Assert.Empty(alice(server)["topics"]);
		}

		[Fact]
		public void ProfileSetupListsTheTopicsAndApplyFollowsTheChosenOnesThenOpensTheMenu()
		{
			using Server server = new Server();
			using Game game = signedIn(server, "", "scene InitializeProfile");
			// The title's count comes from the server's settings.
			int required = (int)server.Post("get-app-settings")["settings"]["requiredNumberOfTopics"];
			Assert.Equal("Choose " + required + " topics you want to play", game.TextAt("ProfileInit/Title"));
			Assert.Equal(Topics, items(game, "Title: text \"(.*)\""));
			Assert.Equal(Images, items(game, "Image: image (.*)"));
			// Choosing items 1 and 3 follows topics 1 and 3.
			Assert.Equal("", game.Run("click TopicItem(Clone)[1]", "click TopicItem(Clone)[3]", "click ProfileInit/Apply"));
			game.WaitFor("scene MenuMultiplayerMode");
			Assert.Equal(new[] { 1, 3 }, alice(server)["topics"].Values<int>());
		}

		[Fact]
		public void TheMenuFadesInWithTheFetchedProfileTheDefaultAvatarAndTheTopics()
		{
			using Server server = new Server();
			string me = server.SignUp("alice"), bob = server.SignUp("bob");
			server.Post("follow-topics", "token", me, "ids", "2");
			// alice answers every question right in a match on topic 1 and one on topic 2; the
			// menu later shows these as score 10 and level 2.
			foreach (string topic in new[] { "1", "2" })
			{
				server.Post("find-game", "token", me, "topic", topic);
				JToken match = server.Post("find-game", "token", bob, "topic", topic)["game"];
				foreach (JToken q in match["questions"])
					server.Post("answer", "token", me, "game_id", (string)match["id"], "question_id", (string)q["id"], "answer_id", (string)q["correctAnswer"]);
			}
			using Game game = start(server);
			signIn(game, "alice");
			string screen = game.WaitFor("scene MenuMultiplayerMode");
			// The menu starts hidden with an empty name and fades in once the profile arrives.
			Assert.Contains("Canvas/Menu: alpha 0", screen);
			Assert.Contains("UserPanel/Username: text \"\"", screen);
			game.WaitFor(Alice);
			game.Wait(0.5f);
			Assert.Contains("Canvas/Menu: alpha 1", game.Show());
			Assert.Equal("Level 2", game.TextAt("UserPanel/Level"));
			Assert.Equal("10", game.TextAt("UserPanel/Score"));
			// No Avatar.png in the data folder, so the default 32x32 avatar shows.
			Assert.EndsWith("image 32x32", game.LineAt("UserPanel/Avatar"));
			Assert.Equal(Topics, items(game, "Title: text \"(.*)\""));
		}

		[Fact]
		public void SignInGoesStraightToTheMenuAndAnEmptyFieldSendsNothing()
		{
			using Server server = new Server();
			server.Post("follow-topics", "token", server.SignUp("alice"), "ids", "1,2");
			using Game game = start(server);
			// A missing password or name sends no request, and the canvas stays usable.
			signIn(game, "alice", "");
			signIn(game, "", "secret");
			game.Wait(0.5f);
			Assert.DoesNotContain("[API_REQ signin]", game.Log);
			Assert.Equal(Usable, game.LineAt("Canvas/Auth"));
			signIn(game, "alice");
			game.WaitFor("scene MenuMultiplayerMode");
		}

		[Fact]
		public void ASavedTokenSignsInByItselfAtTheNextStartWithTheFormsHidden()
		{
			using Server server = new Server();
			string data;
			using (Game game = signedIn(server, "1", Alice))
				data = game.DataDir;
			using Game again = start(server, data);
			// The saved token skips the forms and fetches the profile.
			Assert.DoesNotContain("IsVisiable=True", again.Show());
			again.WaitFor(Alice);
		}

		[Fact]
		public void FacebookConnectSignsInAsTheUserOfThatIdAndACancelledOneShowsTheError()
		{
			using Server server = new Server();
			// Facebook connect makes the account carol for this Facebook id, which then follows
			// topic 1.
			server.Post("follow-topics", "token", (string)server.Post("facebook-connect", "fbID", "777", "email", "carol@x.org")["token"], "ids", "1");
			using Game game = start(server, withAvatar());
			game.Run("click Auth/Facebook", "wait 0.5");
			// Without a Facebook user the connect fails and the sign-in form plays its error.
			Assert.Contains("Error=True", game.LineAt("Forms/SignIn"));
			try
			{
				// These variables supply the Facebook user the game connects as.
				Environment.SetEnvironmentVariable("FB_USER_ID", "777");
				Environment.SetEnvironmentVariable("FB_USER_EMAIL", "carol@x.org");
				game.Run("click Auth/Facebook");
				game.WaitFor("Username: text \"carol\"");
				Assert.EndsWith("image 44x52", game.LineAt("UserPanel/Avatar"));
			}
			finally
			{
				// Cleared in finally so no later test sees them.
				Environment.SetEnvironmentVariable("FB_USER_ID", null);
				Environment.SetEnvironmentVariable("FB_USER_EMAIL", null);
			}
		}

		[Fact]
		public void SignOutClearsTheSavedTokenAndAvatarAndShowsTheForms()
		{
			using Server server = new Server();
			string data = withAvatar();
			using (Game game = signedIn(server, "1", Alice, data))
			{
				Assert.EndsWith("image 44x52", game.LineAt("UserPanel/Avatar"));
				game.Run("click Menu/Settings", "wait 0.5", "click SettingsPopup/SignOut");
				Assert.Contains(Forms, game.WaitFor("scene Auth"));
				// Signing out deletes the saved avatar.
				Assert.False(File.Exists(Path.Combine(data, "Avatar.png")));
			}
			using Game again = start(server, data);
			Assert.Contains(Forms, again.Show());
			// No token is left, so the next start asks for no profile.
			Assert.DoesNotContain("[API_REQ get-user-profile]", again.Log);
		}

		[Fact]
		public void WithoutTheServerTheConnectionFailedSceneRetriesUntilTheServerIsUp()
		{
			// A free port with nothing listening yet.
			int port = Game.FreePort();
			using Game game = new Game(GameMode.Multiplayer, port: port);
			game.WaitFor("scene ConnectionFailed");
			Assert.Equal("Could not connect to the server", game.TextAt("ConnectionFailed/Message"));
			game.Run("click Retry", "wait 0.5");
			Assert.Contains("scene ConnectionFailed", game.Show());
			// One request at start and one from the retry.
			Assert.Equal(2, Regex.Matches(game.Log, "API_REQ get-general-data").Count);
			using Server server = new Server(port);
			game.Run("click Retry");
			Assert.Contains(Forms, game.WaitFor("scene Auth"));
		}

		[Fact]
		public void GetAppSettingsAnswersTheServersSettings()
		{
			using Server server = new Server();
			using Game game = new Game(GameMode.Multiplayer, port: server.Port);
			GameSettings answer = null;
			ServerAPI.getAppSettings((ok, res) => answer = ok ? res.settings : new GameSettings());
			// Polls up to 100 frames, 5 s of game time, for the callback.
			for (int i = 0; i < 100 && answer == null; i++)
				game.Wait(0.05f);
			// Compared as JSON, so the settings object must round-trip every field the server
			// sends.
			Assert.Equal(server.Post("get-app-settings")["settings"], JToken.FromObject(answer), JToken.EqualityComparer);
		}

		[Fact]
		public void ARefusedSignInPlaysTheFormsErrorKeepsItUsableAndSavesNoToken()
		{
			using Server server = new Server();
			server.SignUp("alice");
			string data;
			using (Game game = start(server))
			{
				data = game.DataDir;
				signIn(game, "bob");
				// Right after the click the canvas takes no input while the request is out.
				Assert.Equal(Usable + " not interactable", game.LineAt("Canvas/Auth"));
				game.Wait(0.5f);
				Assert.Contains("Error=True", game.LineAt("Forms/SignIn"));
				Assert.Equal(Usable, game.LineAt("Canvas/Auth"));
				// A wrong password for a real account is refused the same way.
				signIn(game, "alice", "wrong");
				game.Wait(0.5f);
				Assert.Equal(Usable, game.LineAt("Canvas/Auth"));
			}
			using Game again = start(server, data);
			Assert.Contains(Forms, again.Show());
			// The refused sign-ins saved no token, so the next start asks for no profile.
			Assert.DoesNotContain("[API_REQ get-user-profile]", again.Log);
		}

		[Fact]
		public void ATakenNameIsRefusedOnTheSignUpFormAndTheAccountKeepsItsPassword()
		{
			using Server server = new Server();
			server.SignUp("alice");
			using Game game = start(server);
			game.Run("click ToSignUp", "type SignUp/Username alice", "type SignUp/Password other", "click SignUp/SignUp", "wait 0.5");
			Assert.Contains("Error=True", game.LineAt("Forms/SignUp"));
			// The error plays on the sign-up form; the sign-in form is not shown.
			Assert.Null(game.LineAt("Forms/SignIn"));
			// The taken name's password is unchanged.
			Assert.Null(alice(server, "other"));
			Assert.NotNull(alice(server));
		}

		[Fact]
		public void ABadSavedTokenIsClearedAndTheFormsAreShownWithoutAnError()
		{
			string data;
			// The token saved here belongs to the first server and is unknown to the second.
			using (Server first = new Server())
			using (Game game = signedIn(first, "1", Alice))
				data = game.DataDir;
			using Server server = new Server();
			using (Game game = start(server, data))
			{
				// The saved token is tried, refused, and the forms come up without an error.
				Assert.Contains(Forms, game.WaitFor("IsVisiable=True"));
				Assert.Null(game.LineAt("Forms/SignIn"));
				Assert.Equal(Usable, game.LineAt("Canvas/Auth"));
				Assert.Contains("[API_REQ get-user-profile]", game.Log);
			}
			using Game again = start(server, data);
			Assert.Contains(Forms, again.Show());
			Assert.DoesNotContain("[API_REQ get-user-profile]", again.Log);
		}

		[Fact]
		public void ApplyIsEnabledOnlyWhileTheRequiredNumberOfTopicsIsChosen()
		{
			using Server server = new Server();
			using Game game = signedIn(server, "", "scene InitializeProfile");
			Assert.EndsWith("button not interactable", game.LineAt("ProfileInit/Apply"));
			// Each click and whether Apply is enabled after it: one chosen, two, one again, all three.
			foreach ((int item, bool enabled) in new[] { (2, false), (3, true), (2, false), (1, true), (2, true) })
			{
				game.Run("click TopicItem(Clone)[" + item + "]");
				Assert.Equal(enabled, game.LineAt("ProfileInit/Apply").EndsWith("image none, button"));
			}
			// Item 2 was clicked three times, so it ends chosen together with items 1 and 3.
			Assert.Equal(3, game.Count("image none green"));
		}
	}
}
