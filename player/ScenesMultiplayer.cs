using UnityEngine;

namespace QuizMaker.Player
{
	public static partial class Scenes
	{
		private static void auth() { }
		private static void initializeProfile() { }
		private static void menuMultiplayerMode() { }
		private static void inGameMultiplayerMode() { }
		private static void connectionFailed() { }
	}
}
