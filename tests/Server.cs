using System.Net.Http;
using System.Reflection;
using GameServerStandIn;
using Newtonsoft.Json.Linq;

namespace QuizMaker.Tests
{
	/// <summary>
	/// The server stand-in on a free port of this machine, fresh for each test.
	/// </summary>
	public sealed class Server : IDisposable
	{
		private static readonly HttpClient http = new HttpClient();
		private readonly GameServer server;
		public readonly int Port;

		public Server(int port = 0)
		{
			Port = port > 0 ? port : Game.FreePort();
			server = new GameServer(Path.Combine(Game.Root, "StreamingAssets", "localData"));
			server.Start(Port);
		}

		/// <summary>
		/// A form post as ServerAPI sends it, answered as JSON.
		/// </summary>
		public JObject Post(string action, params string[] fields)
		{
			List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
			for (int i = 0; i + 1 < fields.Length; i += 2)
				form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
			HttpResponseMessage response = http.PostAsync("http://127.0.0.1:" + Port + "/" + action, new FormUrlEncodedContent(form)).Result;
			return JObject.Parse(response.Content.ReadAsStringAsync().Result);
		}

		/// <summary>
		/// Makes an account as the game does, answering its token.
		/// </summary>
		public string SignUp(string name, string password = "secret")
		{
			return (string)Post("signup", "username", name, "password_hash", QuizMaker.Server.Util.Sha256(password))["token"];
		}

		/// <summary>
		/// Refuses the token's requests as a bad token until the returned action takes it back.
		/// </summary>
		public Action Refuse(string token)
		{
			BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
			object gate = typeof(GameServer).GetField("gate", flags).GetValue(server);
			System.Collections.IDictionary tokens = (System.Collections.IDictionary)typeof(GameServer).GetField("tokens", flags).GetValue(server);
			object user = tokens[token];
			lock (gate)
				tokens.Remove(token);
			return () => { lock (gate) tokens[token] = user; };
		}

		public void Dispose()
		{
			server.Stop();
		}
	}
}
