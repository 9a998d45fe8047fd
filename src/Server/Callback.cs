namespace QuizMaker.Server
{
	/// <summary>
	/// The answer of a server call; success is false on a refusal or an unreadable reply.
	/// </summary>
	public delegate void Callback<T>(bool success, T response);
}
