// A stand-in of the quiz game's server, for local play and tests.
// Plain and in memory: POST /<action> with a url-encoded form, JSON replies; GET /images/<file>.
// A match made for a player who does not collect it within WaitingTimeoutMs is dropped, so that
// player's next find-game searches anew. A question a player has not answered SkipAfterMs after the
// opponent did counts as that player's skip, so a match whose opponent has left reaches its result.

using System.Diagnostics;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace GameServerStandIn
{
	public class GameServer
	{
		class Refusal : Exception
		{
			public readonly int Id;
			public Refusal(int id, string message) : base(message) { Id = id; }
		}

		class User
		{
			public int Id;
			public string Username, PasswordHash, FbId = "";
			public SortedSet<int> Topics = new();
			public int CorrectAnswers;
		}

		class Score { public User User; public int Points; public long ReachedAt; }

		class Waiting { public User User; public long LastSeenMs; }

		class Game
		{
			public string Id;
			public Topic Topic;
			public List<Question> Questions;
			public User[] Players;
			public Dictionary<User, List<AnswerInfo>> Answers = new();
			public HashSet<User> Asked = new();
			public Dictionary<User, List<long>> AnsweredAt = new();
			public long MadeMs;
		}

		const long WaitingTimeoutMs = 5000;
		const long SkipAfterMs = 20000;

		readonly object gate = new();
		readonly string dataDir;
		readonly GeneralData general;
		readonly List<Question> questions;
		readonly List<User> users = new();
		readonly Dictionary<string, User> tokens = new();
		readonly Dictionary<int, List<Score>> boards = new();
		readonly Dictionary<int, Waiting> waiting = new();
		readonly Dictionary<User, Game> pending = new();
		readonly Dictionary<string, Game> games = new();
		readonly Random random = new();
		readonly Stopwatch clock = Stopwatch.StartNew();
		long sequence;
		HttpListener listener;
		string baseUrl;

		public GameServer(string localDataDir)
		{
			dataDir = localDataDir;
			general = JsonConvert.DeserializeObject<GeneralData>(File.ReadAllText(Path.Combine(dataDir, "generalData.json")));
			questions = JsonConvert.DeserializeObject<QuestionsData>(File.ReadAllText(Path.Combine(dataDir, "questionsData.json"))).questions;
		}

		public void Start(int port)
		{
			baseUrl = "http://127.0.0.1:" + port + "/";
			listener = new HttpListener();
			listener.Prefixes.Add(baseUrl);
			listener.Start();
			var loop = new Thread(() =>
			{
				while (true)
				{
					HttpListenerContext context;
					try { context = listener.GetContext(); }
					catch (Exception) { return; } // stopped
					ThreadPool.QueueUserWorkItem(_ => Handle(context));
				}
			});
			loop.IsBackground = true;
			loop.Start();
		}

		public void Stop()
		{
			try { listener?.Close(); } catch (Exception) { }
		}

		void Handle(HttpListenerContext context)
		{
			try
			{
				string path = context.Request.Url.AbsolutePath.Trim('/');
				if (context.Request.HttpMethod == "GET")
				{
					string file = path.StartsWith("images/") ? WebUtility.UrlDecode(path.Substring("images/".Length)) : "";
					string full = Path.Combine(dataDir, "images", file);
					if (file.Length > 0 && Path.GetFileName(file) == file && File.Exists(full))
						Write(context.Response, File.ReadAllBytes(full), "image/png");
					else
						{ context.Response.StatusCode = 404; context.Response.Close(); }
					return;
				}
				object reply;
				try
				{
					if (context.Request.HttpMethod != "POST") throw new Refusal(1, "unknown action");
					using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
					var form = ParseForm(reader.ReadToEnd());
					lock (gate) reply = Dispatch(path, form);
				}
				catch (Refusal r) { reply = new { error = new Error { id = r.Id, message = r.Message } }; }
				catch (Exception e) { reply = new { error = new Error { id = 99, message = "server error: " + e.Message } }; }
				Write(context.Response, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply)), "application/json");
			}
			catch (Exception)
			{
				try { context.Response.Abort(); } catch (Exception) { }
			}
		}

		static void Write(HttpListenerResponse response, byte[] bytes, string contentType)
		{
			response.ContentType = contentType;
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
			response.Close();
		}

		static Dictionary<string, string> ParseForm(string body)
		{
			var form = new Dictionary<string, string>();
			foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
				form[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
			return form;
		}

		static readonly Error Ok = new Error { id = 0, message = "" };

		object Dispatch(string action, Dictionary<string, string> f)
		{
			switch (action)
			{
				case "signup": return SignUp(Field(f, "username"), Field(f, "password_hash"));
				case "signin": return SignIn(Field(f, "username"), Field(f, "password_hash"));
				case "facebook-connect": return FacebookConnect(Field(f, "fbID"), Field(f, "email"));
				case "get-user-profile": return new { error = Ok, userProfile = Profile(Auth(f)) };
				case "get-general-data": return new { error = Ok, data = new GeneralData { topics = general.topics.Select(PublicTopic).ToList(), settings = general.settings } };
				case "get-app-settings": return new { error = Ok, settings = general.settings };
				case "follow-topics": return Follow(Auth(f), Field(f, "ids"), true);
				case "unfollow-topics": return Follow(Auth(f), Field(f, "ids"), false);
				case "get-questions-count-by-topic": return QuestionsCount(TopicOf(f));
				case "get-place-in-topic": return Place(Auth(f), TopicOf(f));
				case "get-leaderboard-by-topic": return Leaderboard(TopicOf(f));
				case "find-game": return FindGame(Auth(f), TopicOf(f));
				case "wait-for-another-player": { User u = Auth(f); return WaitForAnother(u, GameOf(f, u)); }
				case "answer": { User u = Auth(f); return Answer(u, GameOf(f, u), Int(f, "question_id"), Int(f, "answer_id")); }
				case "skip-question": { User u = Auth(f); return Answer(u, GameOf(f, u), Int(f, "question_id"), -1); }
				case "wait-both-players": { User u = Auth(f); return WaitBoth(u, GameOf(f, u)); }
				default: throw new Refusal(1, "unknown action");
			}
		}

		static string Field(Dictionary<string, string> f, string name)
		{
			return f.TryGetValue(name, out string v) ? v : "";
		}

		static int Int(Dictionary<string, string> f, string name)
		{
			if (!int.TryParse(Field(f, name), out int v)) throw new Refusal(2, "bad " + name);
			return v;
		}

		User Auth(Dictionary<string, string> f)
		{
			if (!tokens.TryGetValue(Field(f, "token"), out User u)) throw new Refusal(6, "bad token");
			return u;
		}

		Topic TopicOf(Dictionary<string, string> f)
		{
			int.TryParse(Field(f, "topic"), out int id);
			Topic t = general.topics.FirstOrDefault(x => x.id == id);
			if (t == null) throw new Refusal(7, "unknown topic");
			return t;
		}

		Game GameOf(Dictionary<string, string> f, User u)
		{
			if (!games.TryGetValue(Field(f, "game_id"), out Game g) || !g.Players.Contains(u)) throw new Refusal(8, "unknown game");
			return g;
		}

		string NewToken(User u)
		{
			string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
			tokens[token] = u;
			return token;
		}

		User NewUser(string username)
		{
			var u = new User { Id = users.Count + 1, Username = username };
			users.Add(u);
			return u;
		}

		object SignUp(string username, string passwordHash)
		{
			if (username.Length == 0) throw new Refusal(2, "empty username");
			if (users.Any(x => x.Username == username)) throw new Refusal(3, "username taken");
			User u = NewUser(username);
			u.PasswordHash = passwordHash;
			return new { error = Ok, token = NewToken(u) };
		}

		object SignIn(string username, string passwordHash)
		{
			User u = users.FirstOrDefault(x => x.Username == username);
			if (u == null) throw new Refusal(4, "unknown user");
			if (u.PasswordHash == null || u.PasswordHash != passwordHash) throw new Refusal(5, "wrong password");
			return new { error = Ok, token = NewToken(u) };
		}

		object FacebookConnect(string fbId, string email)
		{
			if (fbId.Length == 0) throw new Refusal(2, "empty fbID");
			User u = users.FirstOrDefault(x => x.FbId == fbId);
			if (u == null)
			{
				int at = email.IndexOf('@');
				string name = at < 0 ? email : email.Substring(0, at);
				if (name.Length == 0) name = "fb" + fbId;
				string unique = name;
				for (int n = 2; users.Any(x => x.Username == unique); n++) unique = name + n;
				u = NewUser(unique);
				u.FbId = fbId;
			}
			return new { error = Ok, token = NewToken(u) };
		}

		UserProfile Profile(User u)
		{
			return new UserProfile
			{
				id = u.Id.ToString(), username = u.Username, topics = u.Topics.ToArray(),
				level = 1 + u.CorrectAnswers / 10, correctAnswers = u.CorrectAnswers, fbID = u.FbId
			};
		}

		string Url(string file)
		{
			return string.IsNullOrEmpty(file) ? "" : baseUrl + "images/" + file;
		}

		Topic PublicTopic(Topic t)
		{
			return new Topic { id = t.id, name = t.name, imageUrl = Url(t.imageUrl), followersNumber = users.Count(u => u.Topics.Contains(t.id)) };
		}

		Question PublicQuestion(Question q)
		{
			return new Question
			{
				id = q.id, topicId = q.topicId, body = q.body, imageUrl = Url(q.imageUrl), correctAnswer = q.correctAnswer,
				answers = q.answers.Select(a => new Answer { id = a.id, body = a.body, imageUrl = Url(a.imageUrl) }).ToList()
			};
		}

		object Follow(User u, string ids, bool follow)
		{
			foreach (string part in ids.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
			{
				if (!int.TryParse(part, out int id) || !general.topics.Any(t => t.id == id)) continue;
				if (follow) u.Topics.Add(id); else u.Topics.Remove(id);
			}
			return new { error = Ok, topics = u.Topics.ToArray() };
		}

		List<Score> Board(int topic)
		{
			if (!boards.TryGetValue(topic, out var board)) boards[topic] = board = new List<Score>();
			return board;
		}

		object QuestionsCount(Topic t)
		{
			return new { error = Ok, questionsNumber = questions.Count(q => q.topicId == t.id), topicID = t.id };
		}

		object Place(User u, Topic t)
		{
			int index = Board(t.id).FindIndex(s => s.User == u);
			return new { error = Ok, place = index < 0 ? "-" : (index + 1).ToString(), topicID = t.id };
		}

		object Leaderboard(Topic t)
		{
			var rows = Board(t.id).Select(s => new LeaderboardRow { player = s.User.Username, topic = t.id, score = s.Points, playerObject = Profile(s.User) });
			return new { error = Ok, leaderboard = rows.ToList(), topic = t.id };
		}

		object WaitForAnother(User u, Game g)
		{
			g.Asked.Add(u);
			return new { error = Ok, readyString = g.Asked.Count == 2 ? "true" : "false" };
		}

		object FindGame(User u, Topic topic)
		{
			long now = clock.ElapsedMilliseconds;
			if (pending.TryGetValue(u, out Game ready))
			{
				pending.Remove(u);
				if (ready.Topic.id == topic.id && now - ready.MadeMs <= WaitingTimeoutMs) return Ready(ready, u);
			}
			foreach (int t in waiting.Where(w => w.Value.User == u && w.Key != topic.id).Select(w => w.Key).ToList())
				waiting.Remove(t);
			if (waiting.TryGetValue(topic.id, out Waiting w) && w.User != u && now - w.LastSeenMs <= WaitingTimeoutMs)
			{
				waiting.Remove(topic.id);
				var pool = questions.Where(q => q.topicId == topic.id).OrderBy(_ => random.Next()).ToList();
				var game = new Game
				{
					Id = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant(),
					Topic = topic,
					Questions = pool.Take(general.settings.numberOfQuestionsInGame).ToList(),
					Players = new[] { w.User, u },
					MadeMs = now,
				};
				game.Answers[w.User] = new List<AnswerInfo>();
				game.Answers[u] = new List<AnswerInfo>();
				game.AnsweredAt[w.User] = new List<long>();
				game.AnsweredAt[u] = new List<long>();
				games[game.Id] = game;
				pending[w.User] = game;
				return Ready(game, u);
			}
			waiting[topic.id] = new Waiting { User = u, LastSeenMs = now };
			return new { error = Ok, status = "searching", game = (GameInfo)null };
		}

		object Ready(Game g, User u)
		{
			User other = g.Players[0] == u ? g.Players[1] : g.Players[0];
			var info = new GameInfo
			{
				id = g.Id, questions = g.Questions.Select(PublicQuestion).ToList(), topic = PublicTopic(g.Topic),
				me = Profile(u), opponent = Profile(other)
			};
			return new { error = Ok, status = "ready", game = info };
		}

		object Answer(User u, Game g, int questionId, int answerId)
		{
			Question q = g.Questions.FirstOrDefault(x => x.id == questionId);
			if (q == null) throw new Refusal(9, "unknown question");
			var answers = g.Answers[u];
			if (answers.Any(a => a.question_id == questionId)) return new { error = Ok, successString = "true" };
			answers.Add(new AnswerInfo { question_id = questionId, answer_id = answerId });
			g.AnsweredAt[u].Add(clock.ElapsedMilliseconds);
			if (answerId == q.correctAnswer)
			{
				u.CorrectAnswers++;
				var board = Board(g.Topic.id);
				Score s = board.FirstOrDefault(x => x.User == u);
				if (s == null) board.Add(s = new Score { User = u });
				s.Points++;
				s.ReachedAt = ++sequence;
				board.Sort((a, b) => a.Points != b.Points ? b.Points.CompareTo(a.Points) : a.ReachedAt.CompareTo(b.ReachedAt));
			}
			return new { error = Ok, successString = "true" };
		}

		object WaitBoth(User u, Game g)
		{
			User other = g.Players[0] == u ? g.Players[1] : g.Players[0];
			var mine = g.Answers[u];
			var theirs = g.Answers[other];
			while (theirs.Count < mine.Count && clock.ElapsedMilliseconds - g.AnsweredAt[u][theirs.Count] >= SkipAfterMs)
				Answer(other, g, mine[theirs.Count].question_id, -1);
			bool ready = theirs.Count >= mine.Count;
			if (ready) theirs = theirs.Take(mine.Count).ToList();
			return new
			{
				error = Ok,
				info = new GameInfoUpdate { readyString = ready ? "true" : "false", me = InGame(u, g, mine), opponent = InGame(other, g, theirs) }
			};
		}

		InGamePlayerInfoWrapper InGame(User u, Game g, List<AnswerInfo> answers)
		{
			var correct = answers.Select(a => new AnswerInfo { question_id = a.question_id, answer_id = g.Questions.First(q => q.id == a.question_id).correctAnswer }).ToList();
			int score = answers.Count(a => a.answer_id == g.Questions.First(q => q.id == a.question_id).correctAnswer);
			return new InGamePlayerInfoWrapper
			{
				playerObject = Profile(u),
				gameInfo = new GameResult { score = score, correctAnswers = correct, answers = answers.Select(a => new AnswerInfo { question_id = a.question_id, answer_id = a.answer_id }).ToList() }
			};
		}
	}

	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 1 || !int.TryParse(args[0], out int port))
			{
				Console.Error.WriteLine("usage: GameServer PORT [--data DIR]");
				return 2;
			}
			string dir = Path.Combine("StreamingAssets", "localData");
			for (int i = 1; i < args.Length - 1; i++)
				if (args[i] == "--data") dir = args[i + 1];
			var server = new GameServer(dir);
			server.Start(port);
			Console.WriteLine("game server stand-in listening on http://127.0.0.1:" + port + "/");
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
