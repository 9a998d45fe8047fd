namespace QuizMaker.AppStateMachine
{
	/// <summary>
	/// The app's states; each member's name is the name of its scene. The first member is the
	/// scene the app starts in.
	/// </summary>
	public enum State
	{
		_LoadGeneralData,
		Auth,
		InitializeProfile,
		MenuMultiplayerMode,
		MenuSingleMode,
		InGameSingleMode,
		InGameMultiplayerMode,
		ConnectionFailed
	}
}
