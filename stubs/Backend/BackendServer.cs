// Stands in for the game's server: the HTTP protocol of users and highscores on a loopback port, plus a TCP sink for metric lines (shown on standard error).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend
{
	public class BackendServer
	{
		class User { public long Id; public string Token, DeviceId, Name, FacebookId = ""; public int Gear, Model; }
		class Score { public long Id, UserId, Value; public int Mode, Seed; public DateTime Date; public string Recording; }

		readonly List<User> users = new List<User>();
		readonly List<Score> scores = new List<Score>();
		readonly List<string> metrics = new List<string>();
		HttpListener http;
		TcpListener sink;
		int open;

		public string Url { get; private set; }
		public int SinkPort { get; private set; }
		public string[] Metrics { get { lock (metrics) return metrics.ToArray(); } }
		// A metric connection is waiting or being read.
		public bool Receiving => Volatile.Read(ref open) > 0 || sink.Pending();

		public void Start()
		{
			sink = new TcpListener(IPAddress.Loopback, 0);
			sink.Start();
			SinkPort = ((IPEndPoint)sink.LocalEndpoint).Port;
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			http = new HttpListener();
			http.Prefixes.Add(Url);
			http.Start();
			Task.Run(ServeHttp);
			Task.Run(ServeSink);
		}

		public void Stop()
		{
			http.Stop();
			sink.Stop();
		}

		async Task ServeSink()
		{
			while (true)
			{
				TcpClient client;
				try { client = await sink.AcceptTcpClientAsync(); } catch (Exception) { return; }
				Interlocked.Increment(ref open);
				_ = Task.Run(async () =>
				{
					try
					{
						using (client)
						using (var reader = new StreamReader(client.GetStream()))
							for (string line; (line = await reader.ReadLineAsync()) != null;)
							{
								lock (metrics) metrics.Add(line);
								Console.Error.WriteLine("metric " + line);
							}
					}
					finally { Interlocked.Decrement(ref open); }
				});
			}
		}

		// One request at a time, so the lists need no lock.
		async Task ServeHttp()
		{
			while (true)
			{
				HttpListenerContext ctx;
				try { ctx = await http.GetContextAsync(); } catch (Exception) { return; }
				string answer = null;
				try
				{
					using var reader = new StreamReader(ctx.Request.InputStream);
					object o = Answer(ctx.Request.Url.AbsolutePath.Trim('/'), JObject.Parse(await reader.ReadToEndAsync()));
					if (o != null) answer = JsonConvert.SerializeObject(o);
				}
				catch (Exception) { }
				try
				{
					ctx.Response.StatusCode = answer == null ? 400 : 200;
					ctx.Response.Close(Encoding.UTF8.GetBytes(answer ?? ""), false);
				}
				catch (Exception) { }
			}
		}

		object Answer(string path, JObject q)
		{
			User me = users.Find(u => u.Token != null && u.Token == (string)q["Token"]);
			switch (path)
			{
				case "User/Authenticate":
					User user = users.Find(u => u.DeviceId == (string)q["DeviceId"]);
					if (user == null)
					{
						user = new User { Id = users.Count + 1, Token = Guid.NewGuid().ToString("N"), DeviceId = (string)q["DeviceId"] };
						user.Name = "Player" + user.Id;
						users.Add(user);
					}
					return new { user.Token, UserId = user.Id, user.Name };
				case "User/SetUserName":
					if (me == null) return null;
					me.Name = (string)q["Name"];
					return new { };
				case "User/SaveUserInfo":
					if (me == null) return null;
					if (!string.IsNullOrEmpty((string)q["Name"])) me.Name = (string)q["Name"];
					me.Gear = (int)q["Gear"];
					me.Model = (int)q["Model"];
					me.FacebookId = (string)q["FacebookId"];
					return new { };
				case "User/GetFriendsInfoFacebook":
					var ids = q["FriendsId"].Select(t => (string)t).ToList();
					return new { Friends = users.Where(u => u.FacebookId != "" && ids.Contains(u.FacebookId)).Select(u => new { u.FacebookId, u.Name, UserId = u.Id, u.Model, u.Gear }) };
				case "Highscore/UploadHighscore":
					if (me == null) return null;
					var s = new Score { Id = scores.Count + 1, UserId = me.Id, Mode = (int)q["GameMode"], Seed = (int)q["Seed"], Value = (long)q["Score"], Date = DateTime.Now, Recording = (string)q["Recording"] };
					scores.Add(s);
					return new { HighscoreId = s.Id };
				case "Highscore/GetGlobalHighscores":
					return Best(scores.Where(x => x.Mode == (int)q["GameMode"])).Take(10).Select(x => new
					{
						x.UserId, Username = users.First(u => u.Id == x.UserId).Name, Score = x.Value, Date = Date(x), x.Seed, HighscoreId = x.Id
					});
				case "Highscore/GetUserHighscores":
					return UserHighscores((long)q["UserId"], -1);
				case "Highscore/GetLocalUserHighscore":
					return me == null ? null : UserHighscores(me.Id, (int)q["GameMode"]);
				case "Highscore/GetGhost":
					Score ghost = scores.Find(x => x.Id == (long)q["HighscoreId"]);
					return ghost == null ? null : new { ghost.Recording };
			}
			return null;
		}

		// Each user's best per mode, highest first.
		static IEnumerable<Score> Best(IEnumerable<Score> list)
		{
			return list.GroupBy(x => new { x.UserId, x.Mode }).Select(g => g.OrderByDescending(x => x.Value).First()).OrderByDescending(x => x.Value);
		}

		object UserHighscores(long userId, int mode)
		{
			return new
			{
				Highscore = Best(scores.Where(x => x.UserId == userId && (mode == -1 || x.Mode == mode))).Select(x => new
				{
					x.UserId, Score = x.Value, Date = Date(x), x.Seed, HighscoreId = x.Id, GameMode = x.Mode
				})
			};
		}

		static string Date(Score s)
		{
			return s.Date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}
	}
}
