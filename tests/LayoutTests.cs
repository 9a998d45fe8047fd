/*
 * Runs the multiplayer sign-up path on a 1080x2160 screen and checks the sizes the layout fitters
 * give the canvas, the profile-setup topic grid and the menu's topic row, read from the text the
 * scene shows.
 */
using UnityEngine;
using Xunit;

namespace QuizMaker.Tests
{
	public class LayoutTests
	{
		[Fact]
		public void TheFittersSizeTheCanvasTheTopicGridAndTheTopicRowToTheScreen()
		{
			using Server server = new Server();
			using Game game = new Game(GameMode.Multiplayer, port: server.Port);
			// Overrides the 1080x1920 that the Game constructor sets, so only frames run after
			// this see the taller screen.
			Screen.width = 1080;
			Screen.height = 2160;
			game.WaitFor("scene Auth");
			game.Run("type SignUp/Username ann", "type SignUp/Password secret", "click SignUp/SignUp");
			Assert.Contains("Canvas: world canvas 960x1920", game.WaitFor("scene InitializeProfile"));
			game.Wait(0.5f);
			Assert.Contains("ProfileInit/Topics: spacing (19.2, 19.2) cell (307.2, 399.36)", game.Show());
			game.Run("click TopicItem(Clone)[1]", "click TopicItem(Clone)[2]", "click Apply");
			game.WaitFor("scene MenuMultiplayerMode");
			string menu = game.Run("wait 0.5", "show");
			Assert.Contains("Topics/Content: spacing 32", menu);
			Assert.Contains("TopicItem(Clone): image none, button, preferred width 443.1", menu);
		}
	}
}
