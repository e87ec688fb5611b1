// Stand-in for the game's DB kit server, which is not rebuilt: it answers the services that
// SC_DataBaseKit posts, from state kept in memory. Listens on loopback only, on DBKIT_PORT (5080).
// Every answer is a JSON object of strings; a nested list is JSON text inside a string.
// DepositMoney is billing, so it always answers unpaid.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Web;

public static class Program
{
	static readonly Dictionary<string, Dictionary<string, string>> users = new Dictionary<string, Dictionary<string, string>>();
	static readonly Dictionary<string, Dictionary<string, string>> realCurrencyUsers = new Dictionary<string, Dictionary<string, string>>();
	static readonly List<Dictionary<string, string>> creditCards = new List<Dictionary<string, string>>();
	static readonly List<Dictionary<string, string>> mails = new List<Dictionary<string, string>>();
	static readonly Dictionary<string, List<KeyValuePair<int, string>>> highScores = new Dictionary<string, List<KeyValuePair<int, string>>>();
	static int mailCounter;
	static readonly JsonSerializerOptions plainText = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	public static void Main()
	{
		string port = Environment.GetEnvironmentVariable("DBKIT_PORT") ?? "5080";
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Console.WriteLine("DB kit server stand-in on http://127.0.0.1:" + port + "/");
		while (true)
		{
			HttpListenerContext context = listener.GetContext();
			Dictionary<string, string> reply;
			try
			{
				string body = new StreamReader(context.Request.InputStream).ReadToEnd();
				reply = Answer(JsonSerializer.Deserialize<Dictionary<string, string>>(HttpUtility.ParseQueryString(body)["JSON"]));
			}
			catch (Exception e)
			{
				reply = new Dictionary<string, string> { { "Error", e.Message } };
			}
			byte[] bytes = Encoding.UTF8.GetBytes(Json(reply));
			context.Response.ContentType = "application/json";
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}

	static string Json(object _Value)
	{
		return JsonSerializer.Serialize(_Value, plainText);
	}

	static Dictionary<string, string> Reply(params string[] _KeysAndValues)
	{
		Dictionary<string, string> reply = new Dictionary<string, string>();
		for (int i = 0; i < _KeysAndValues.Length; i += 2)
		{
			reply[_KeysAndValues[i]] = _KeysAndValues[i + 1];
		}
		return reply;
	}

	static Dictionary<string, string> Answer(Dictionary<string, string> _Request)
	{
		string service = _Request["Service"];
		_Request.TryGetValue("DeviceUniqueIdentifier", out string id);
		users.TryGetValue(id ?? string.Empty, out Dictionary<string, string> user);
		switch (service)
		{
		case "CheckIfUserRegistered":
			return Reply(service, (user != null).ToString());
		case "SignUpGuest":
		case "SignUpFacebook":
			if (user != null)
			{
				return Reply(service, "False", "Error", "The user is already registered");
			}
			users[id] = _Request;
			return Reply(service, "True");
		case "DeleteUser":
			return Reply(service, users.Remove(id).ToString());
		case "UpdateUserCurrency":
		case "UpdateUserRealCurrency":
			string field = service == "UpdateUserCurrency" ? "VirtualCurrency" : "RealCurrency";
			int amount = int.Parse(_Request[field]);
			user[field] = (int.Parse(user[field]) + (_Request["Action"] == "-" ? -amount : amount)).ToString();
			return Reply("Current" + field, user[field]);
		case "CheckIfHaveCurrrency":
			return Reply(service, (int.Parse(user["VirtualCurrency"]) >= int.Parse(_Request["VirtualCurrency"])).ToString());
		case "ReturnCurrencyAmount":
			return Reply("CurrentVirtualCurrency", user["VirtualCurrency"], "CurrentRealCurrency", user["RealCurrency"]);
		case "LoginEmail":
			Dictionary<string, string> account = users.Values.Concat(realCurrencyUsers.Values).FirstOrDefault(
				u => u.GetValueOrDefault("Email") == _Request["Email"] && u.GetValueOrDefault("Password") == _Request["Password"]);
			if (account == null)
			{
				return Reply("IsSuccess", "False", "RealCurrency", "0", "Error", "Wrong email or password");
			}
			return Reply("IsSuccess", "True", "RealCurrency", account["RealCurrency"], "Error", string.Empty);
		case "DepositMoney":
			return Reply(service, "False");
		case "PushMail":
			Dictionary<string, string> mail = new Dictionary<string, string>(_Request);
			mail.Remove("Service");
			mail["Id"] = (++mailCounter).ToString();
			mail["InviteDate"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
			mail["HavePulled"] = "False";
			mails.Add(mail);
			return Reply(service, "True", "Id", mail["Id"]);
		case "PullMail":
			List<Dictionary<string, string>> pulled = mails.FindAll(m => m["InvitedId"] == id && m["GameId"] == _Request["GameId"]);
			Dictionary<string, string> rows = Reply("AmountOfRows", pulled.Count.ToString());
			for (int i = 0; i < pulled.Count; i++)
			{
				string[] columns = { "Id", "InviterId", "BetAmount", "InviteDate", "HavePulled" };
				rows[i.ToString()] = Json(columns.ToDictionary(c => c, c => pulled[i][c]));
				pulled[i]["HavePulled"] = "True";
			}
			return rows;
		case "DeleteMail":
			int removed = mails.RemoveAll(m => m["Id"] == _Request["Id"] && m["GameId"] == _Request["GameId"]);
			return Reply(service, (removed > 0).ToString());
		case "RegisterRealCurrencyUser":
			if (realCurrencyUsers.ContainsKey(_Request["Email"]))
			{
				return Reply(service, "False", "Error", "The email is already registered");
			}
			realCurrencyUsers[_Request["Email"]] = Reply("Email", _Request["Email"], "Password", _Request["Password"], "RealCurrency", _Request["CurrencyAmount"]);
			return Reply(service, "True", "Error", string.Empty);
		case "InsertCreditCard":
			Dictionary<string, string> card = new Dictionary<string, string>(_Request);
			card.Remove("Service");
			creditCards.Add(card);
			return Reply(service, "True");
		case "GetCreditCards":
			List<Dictionary<string, string>> cards = creditCards.FindAll(c => c["Email"] == _Request["Email"]);
			if (cards.Count == 0)
			{
				return Reply(service, "False");
			}
			return Reply(service, "True", "CreditCardsDictionary", Json(cards.Select((c, i) => (i, c)).ToDictionary(p => p.i.ToString(), p => p.c)));
		case "GetHighScore":
			return Reply(service, "True", "ScoreList", ScoreList(_Request["GameId"]));
		case "SetHighScore":
			List<KeyValuePair<int, string>> scores = Scores(_Request["GameId"]);
			int score = int.Parse(_Request["Score"]);
			int place = scores.FindIndex(s => s.Key < score);
			scores.Insert(place < 0 ? scores.Count : place, new KeyValuePair<int, string>(score, _Request["Name"]));
			if (scores.Count > 10)
			{
				scores.RemoveAt(10);
			}
			return Reply(service, "True", "ScoreList", ScoreList(_Request["GameId"]));
		default:
			return Reply("Error", "Unknown service " + service);
		}
	}

	static List<KeyValuePair<int, string>> Scores(string _GameId)
	{
		if (!highScores.ContainsKey(_GameId))
		{
			highScores[_GameId] = new List<KeyValuePair<int, string>>();
		}
		return highScores[_GameId];
	}

	/// <summary>
	/// Keys "1" to "10", best first, each the JSON text of one {"score": "name"} pair; a free slot
	/// is {"-1": ""}.
	/// </summary>
	static string ScoreList(string _GameId)
	{
		List<KeyValuePair<int, string>> scores = Scores(_GameId);
		Dictionary<string, string> slots = new Dictionary<string, string>();
		for (int i = 0; i < 10; i++)
		{
			string score = i < scores.Count ? scores[i].Key.ToString() : "-1";
			string name = i < scores.Count ? scores[i].Value : string.Empty;
			slots[(i + 1).ToString()] = Json(Reply(score, name));
		}
		return Json(slots);
	}
}
