namespace QuizMaker
{
	/// <summary>
	/// Cast to the popup animator's FadeType; 0 is the immediate hide.
	/// </summary>
	public enum PopupAnimationType
	{
		Instant,
		Fade
	}
}
