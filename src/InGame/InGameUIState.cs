namespace QuizMaker.InGame
{
	public enum InGameUIState
	{
		Enter,
		Intro,
		GameProcess,
		Result,
		Exit
	}
}
