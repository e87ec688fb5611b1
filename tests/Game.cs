using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;

/// <summary>
/// Runs the example the way a person does: a fresh game in its own process, with typed commands.
/// </summary>
public static class Game
{
	public static readonly string[] Round = { "tap Input_Menu_Defend", "tap Input_Story_Ready" };

	/// <summary>
	/// Plays all eight rockets: four shot down, four on the floor, so 400 points and the round won.
	/// </summary>
	public static readonly string[] WonRound = Round.Concat(new[] { "wait 8.2" })
		.Concat(Enumerable.Range(0, 4).SelectMany(i => new[] { "click 400 100", "hit Bullet" + i + " Missile(Clone)", "wait 0.6" }))
		.Concat(Enumerable.Repeat("hit Missile(Clone) Gui_Game_Floor", 4)).Concat(new[] { "wait 1.5" }).ToArray();

	public static string[] After(string[] _First, params string[] _Lines)
	{
		return _First.Concat(_Lines).ToArray();
	}

	public static string NewPrefs()
	{
		return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".json");
	}

	public static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	public static Process Start(string _Program, IDictionary<string, string> _Settings)
	{
		ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, _Program))
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
		};
		foreach (KeyValuePair<string, string> setting in _Settings)
		{
			info.Environment[setting.Key] = setting.Value;
		}
		return Process.Start(info);
	}

	/// <summary>
	/// Types the lines into a new game and returns all it printed. Without a server, the DB kit
	/// address is a loopback port where nothing listens.
	/// </summary>
	public static string Run(Dictionary<string, string> _Settings, params string[] _Lines)
	{
		Dictionary<string, string> settings = new Dictionary<string, string>
		{
			{ "DBKIT_ADDRESS", "http://127.0.0.1:" + FreePort() + "/" },
			{ "PLAYERPREFS", NewPrefs() },
		};
		foreach (KeyValuePair<string, string> setting in _Settings ?? new Dictionary<string, string>())
		{
			settings[setting.Key] = setting.Value;
		}
		using (Process game = Start("Example.dll", settings))
		{
			game.StandardInput.Write(string.Join("\n", _Lines) + "\n");
			game.StandardInput.Close();
			string output = game.StandardOutput.ReadToEnd();
			game.WaitForExit();
			return output;
		}
	}

	public static string Run(params string[] _Lines)
	{
		return Run(null, _Lines);
	}

	/// <summary>
	/// How many printed lines are exactly _Line.
	/// </summary>
	public static int Count(string _Output, string _Line)
	{
		return Regex.Matches(_Output, "^" + Regex.Escape(_Line) + "$", RegexOptions.Multiline).Count;
	}
}

/// <summary>
/// A DB kit server stand-in of its own on a free loopback port, ready when made.
/// </summary>
public sealed class Server : IDisposable
{
	readonly Process process;
	public readonly Dictionary<string, string> Settings = new Dictionary<string, string>();

	public Server()
	{
		int port = Game.FreePort();
		string address = "http://127.0.0.1:" + port + "/";
		process = Game.Start("DataBaseKitServer.dll", new Dictionary<string, string> { { "DBKIT_PORT", port.ToString() } });
		Settings["DBKIT_ADDRESS"] = address;
		using (HttpClient client = new HttpClient())
		{
			for (int i = 0; i < 100; i++)
			{
				try
				{
					client.PostAsync(address, new StringContent("JSON={\"Service\":\"None\"}")).Result.EnsureSuccessStatusCode();
					return;
				}
				catch (Exception)
				{
					Thread.Sleep(100);
				}
			}
		}
	}

	public string Run(params string[] _Lines)
	{
		return Game.Run(Settings, _Lines);
	}

	public void Dispose()
	{
		process.Kill();
		process.Dispose();
	}
}
