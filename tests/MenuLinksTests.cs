/*
 * Checks the single-mode menu's Share, Rate Us and Quit buttons through what the player logs:
 * Share logs an Android chooser intent with a subject and an https text, Rate Us logs a market URL
 * being opened, and Quit sets the player's quit flag.
 */
using Xunit;

namespace QuizMaker.Tests
{
	public class MenuLinksTests
	{
		[Fact]
		public void ShareLogsTheIntentRateUsOpensTheStoreAndQuitEndsTheProgram()
		{
			using Game game = new Game();
			game.WaitFor("scene MenuSingleMode");
			game.Run("wait 0.5", "click Menu/Share", "wait 0.1", "click Menu/RateUs");
			Assert.Matches("\\[android\\] startActivity android.content.Intent.createChooser\\(android.content.Intent \\{ "
				+ "setAction\\(\"android.content.Intent.ACTION_SEND\"\\), setType\\(\"text/plain\"\\), "
				+ "putExtra\\(\"android.content.Intent.EXTRA_SUBJECT\", \"[^\"]+\"\\), "
				+ "putExtra\\(\"android.content.Intent.EXTRA_TEXT\", \"https://[^\"]+\"\\) \\}, \"Share Via\"\\)", game.Log);
			Assert.Contains("[application] open URL market://details?id=", game.Log);
			Assert.False(game.Player.QuitRequested);
			game.Run("click Menu/Quit");
			Assert.True(game.Player.QuitRequested);
		}
	}
}
