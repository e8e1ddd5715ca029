// Stands in for the game's servers: one HTTP program on 127.0.0.1 (port 80, the address the game's
// default InternetManager settings name; GAME_SERVER_PORT moves it). The patch side (PatchSide)
// serves <anything>/Android/version.tsv, its bundles and the game data file, built at start from
// 002_ObleFen/Data (DataFile); the game side (GameSide) answers the *_.php posts from in-memory
// accounts. Tests run it in-process: GameServer.Start(port) ... GameServer.Stop().
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

public static class GameServer
{
	static HttpListener s_Listener;
	static Thread s_Thread;
	static PatchSide s_Patch;
	static GameSide s_Game;
	static string s_WorkDir;

	public static int Port { get; private set; }
	/// <summary>The data file built at start (the one the patch side serves).</summary>
	public static string DataFilePath { get; private set; }

	public static int Main(string[] args)
	{
		int port;
		if (!int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out port)) port = 80;
		Start(port);
		Console.WriteLine("Game and patch server on http://127.0.0.1:{0}/ (data file {1}). Ctrl+C stops it.", port, DataFilePath);
		var stop = new ManualResetEventSlim();
		Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
		stop.Wait();
		Stop();
		return 0;
	}

	/// <summary>Builds the data file from dataDir (default: the Data folder beside the server or in the source tree), fresh state, listens.</summary>
	public static void Start(int port, string dataDir = null)
	{
		Stop();
		s_WorkDir = Path.Combine(Path.GetTempPath(), "GameServer_" + Environment.ProcessId + "_" + port);
		DataFile data = DataFile.Build(dataDir ?? DataFile.FindSource(), Path.Combine(s_WorkDir, "GameData.sqlite"));
		DataFilePath = data.Path;
		s_Patch = new PatchSide(data);
		s_Game = new GameSide(data);
		Port = port;
		var listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		s_Listener = listener;
		s_Thread = new Thread(() => Serve(listener)) { IsBackground = true, Name = "GameServer" };
		s_Thread.Start();
	}

	public static void Stop()
	{
		if (s_Listener == null) return;
		s_Listener.Close();
		s_Thread.Join();
		s_Listener = null;
		Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
		try { Directory.Delete(s_WorkDir, true); } catch (IOException) { }
	}

	/// <summary>One request at a time, so the state needs no locks.</summary>
	static void Serve(HttpListener listener)
	{
		while (true)
		{
			HttpListenerContext context;
			try { context = listener.GetContext(); }
			catch (HttpListenerException) { return; }
			catch (ObjectDisposedException) { return; }
			try { Handle(context); }
			catch (Exception e)
			{
				try { Reply(context, 500, "text/plain", Encoding.UTF8.GetBytes(e.ToString())); }
				catch (Exception) { } // the client or the stopped listener is gone
			}
		}
	}

	static void Handle(HttpListenerContext context)
	{
		HttpListenerRequest request = context.Request;
		string[] segments = request.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries);
		string last = segments.Length == 0 ? "" : segments[segments.Length - 1];
		if (request.HttpMethod == "POST" && last.EndsWith(".php", StringComparison.Ordinal))
		{
			string body;
			using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
			string reply = s_Game.Answer(last.Substring(0, last.Length - 4), request.Headers["Host"], Form(body)).ToJsonString();
			Reply(context, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(reply));
			return;
		}
		byte[] file = request.HttpMethod == "GET" ? s_Patch.Get(segments) : null;
		if (file == null) Reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("Not found: " + request.Url.AbsolutePath));
		else Reply(context, 200, "application/octet-stream", file);
	}

	/// <summary>The fields of an application/x-www-form-urlencoded body (WWWForm).</summary>
	static Dictionary<string, string> Form(string body)
	{
		var fields = new Dictionary<string, string>();
		foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int at = pair.IndexOf('=');
			string key = WebUtility.UrlDecode(at < 0 ? pair : pair.Substring(0, at));
			fields[key] = at < 0 ? "" : WebUtility.UrlDecode(pair.Substring(at + 1));
		}
		return fields;
	}

	static void Reply(HttpListenerContext context, int status, string type, byte[] body)
	{
		context.Response.StatusCode = status;
		context.Response.ContentType = type;
		context.Response.ContentLength64 = body.Length;
		context.Response.OutputStream.Write(body, 0, body.Length);
		context.Response.Close();
	}
}
