namespace QuizMaker
{
	public enum GameMode
	{
		Multiplayer,
		Single
	}
}
