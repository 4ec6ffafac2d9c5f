// Stand-in for the game server and the asset host: answers every ctr/act the client posts from its own state,
// serves the asset bundles from a folder, and takes test commands on /_control.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

public static class Program
{
	static JsonObject state = new JsonObject();
	static string stateFile;
	static string assetsDir;

	public static void Main(string[] args)
	{
		string prefix = args.Length > 0 ? args[0] : "http://*:80/";
		assetsDir = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "assets");
		stateFile = args.Length > 2 ? args[2] : null;
		var listener = new HttpListener();
		listener.Prefixes.Add(prefix);
		listener.Start();
		Console.WriteLine("GameServer listening on " + prefix);
		while (true)
		{
			var context = listener.GetContext();
			string path = context.Request.Url.AbsolutePath;
			(int status, string text) reply;
			if (context.Request.HttpMethod == "GET" && !path.StartsWith("/_control"))
				reply = Asset(path); // the asset host: no state read or written
			else
				// The state is read, changed and saved under the state file's lock before the reply: two servers (two devices) share one file,
				// and a server ended at any moment leaves the last whole state.
				using (Lock())
				{
					Load();
					try { reply = Handle(context); }
					catch (Exception e) { reply = (500, e.Message); }
					Save();
				}
			try { Reply(context, reply.status, reply.text); }
			catch (HttpListenerException) { } // the client hung up before its reply: the server goes on with the next
		}
	}

	static (int, string) Handle(HttpListenerContext context)
	{
		string path = context.Request.Url.AbsolutePath;
		string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
		if (path.StartsWith("/_control"))
		{
			if (body.Length > 0)
				foreach (var pair in JsonNode.Parse(body).AsObject().ToList())
					Section("control")[pair.Key] = pair.Value?.DeepClone();
			return (200, state.ToJsonString());
		}
		// data=<JSON, not URL-encoded>&crc=..&pid=..&index=..
		int cut = body.LastIndexOf("&crc=", StringComparison.Ordinal);
		string json = body.Substring(5, (cut < 0 ? body.Length : cut) - 5);
		var request = JsonNode.Parse(json).AsObject().ToDictionary(p => p.Key, p => p.Value?.ToString() ?? "");
		var logged = JsonNode.Parse(json).AsObject();
		logged.Remove("data"); // a save or statistics: kept in their own sections, not once more for each request
		Section("log")[Guid.NewGuid().ToString("N")] = logged;
		return (200, Answer(request));
	}

	static (int, string) Asset(string path)
	{
		string file = Path.Combine(assetsDir, path.Substring(path.LastIndexOf('/') + 1));
		return File.Exists(file) ? (200, File.ReadAllText(file)) : (404, "404 Not Found");
	}

	static string Answer(Dictionary<string, string> r)
	{
		string ctr = r.GetValueOrDefault("ctr"), act = r.GetValueOrDefault("act"), uID = r.GetValueOrDefault("uID", "");
		var control = Section("control");
		var data = new JsonObject { ["__time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ((long?)control["timeShift"] ?? 0) }; // the server's clock: the control may shift it off the devices' clocks
		switch (ctr + "/" + act)
		{
			case "user/time":
				data["ban"] = control["ban"]?.ToString() ?? "";
				if (control["version"] != null) data["version"] = control["version"].DeepClone();
				break;
			case "user/unban":
				control.Remove("ban");
				break;
			case "gamedata/getdiff": // the game-data patch the control holds ({"money":{"Android":{..}}}: entries replaced by id), as a JSON string
				data["result"] = control["gamedata"]?.ToJsonString() ?? "{}";
				break;
			case "user/actions":
				data["data"] = control["actions"]?.DeepClone() ?? new JsonObject();
				break;
			case "sync/push":
				Section("lastvisit")[uID] = data["__time"].DeepClone();
				var save = Section("saves", uID);
				foreach (var pair in JsonNode.Parse(r["data"]).AsObject().ToList())
				{
					if (pair.Key == "worlds" && save["worlds"] is JsonObject worlds)
						foreach (var world in pair.Value.AsObject().ToList()) worlds[world.Key] = world.Value?.DeepClone();
					else
						save[pair.Key] = pair.Value?.DeepClone();
				}
				break;
			case "sync/pop":
				var stored = (r.TryGetValue("fk", out var friend) ? SaveOfAccount(friend) : Section("saves")[uID])?.DeepClone().AsObject() ?? new JsonObject();
				if (r.TryGetValue("field", out var field))
					stored = stored["user"]?[field] != null ? new JsonObject { [field] = stored["user"][field].DeepClone() } : new JsonObject();
				else if (friend == null && control["adminGift"] != null && stored["user"] is JsonObject user && Section("gifted")[uID]?.ToJsonString() != control["adminGift"].ToJsonString())
				{ // the control's gift reaches each player once
					user["adminGift"] = control["adminGift"].DeepClone();
					Section("gifted")[uID] = control["adminGift"].DeepClone();
				}
				data["json"] = stored;
				break;
			// The other devices whose saves are linked to this Facebook account.
			case "user/link":
				var users = new JsonObject();
				foreach (var (device, linked) in Devices().Where(p => p.Key != uID && (string)p.Value["user"]?["fk"] == r.GetValueOrDefault("fk")).ToList())
				{
					var entry = (JsonObject)(users[device] = new JsonObject { ["level"] = linked["user"]["level"]?.DeepClone() ?? 1, ["26"] = linked["stock"]?["26"]?.DeepClone() ?? 0,
						["27"] = linked["stock"]?["27"]?.DeepClone() ?? 0, ["lastvisit"] = Section("lastvisit")[device]?.DeepClone() ?? 0 });
					if (linked["user"]["aka"] != null) entry["aka"] = linked["user"]["aka"].DeepClone();
					if (linked["user"]["deviceInfo"]?["appversion"] != null) entry["appVersion"] = linked["user"]["deviceInfo"]["appversion"].DeepClone();
				}
				data["users"] = users;
				break;
			case "user/getfriends":
				var friends = new JsonObject();
				foreach (var id in JsonNode.Parse(r["fIDs"]).AsArray())
				{
					var level = SaveOfAccount(id.ToString())?["user"]?["level"];
					friends[id.ToString()] = level == null ? null : new JsonObject { ["level"] = level.DeepClone() };
				}
				data["result"] = friends;
				break;
			case "user/checkfb":
				data["result"] = new JsonObject { ["bonusList"] = control["bonusList"]?.DeepClone() ?? new JsonObject(), ["userBonus"] = new JsonArray() };
				break;
			case "user/checkfbbonus":
				data["result"] = new JsonObject { ["success"] = control["bonusList"]?[r.GetValueOrDefault("bID", "")] != null };
				break;
			case "statistics/costs":
			case "statistics/sessions":
			case "statistics/crafts":
			case "statistics/advertising":
				Section("statistics")[act + Section("statistics").Count] = JsonNode.Parse(Unzip(r["data"]));
				break;
			case "orders/checkorder":
				var order = JsonNode.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(r["data"])));
				Section("orders", uID)[order["PurchaseData"]?["OrderId"]?.ToString() ?? Guid.NewGuid().ToString("N")] = order;
				data["id"] = r.GetValueOrDefault("index", "0");
				break;
			case "orders/getorders":
				data["result"] = new JsonArray(Section("orders", uID).Select(p => p.Value.DeepClone()).ToArray());
				break;
			case "orders/localserverconsume":
				foreach (var consumed in JsonNode.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(r["data"])))["ConsumeData"].AsArray())
					Section("orders", uID).Remove(consumed["OrderId"].ToString());
				break;
			case "floors/mfkick":
				var record = Section("floors", (DeviceOfAccount(uID) ?? uID) + "/" + r.GetValueOrDefault("wID", "1")); // the owner's Facebook id: filed under the device that asks for it
				record["type"] = "MFloors"; // the unit type the owner's client merges the kicks into (mfkick = MFloors kick)
				record["replaceID"] = int.Parse(r.GetValueOrDefault("replaceID", "0"));
				var kicks = record["friendsKicks"] as JsonObject ?? (JsonObject)(record["friendsKicks"] = new JsonObject());
				var helper = (string)Section("saves")[r["fID"]]?["user"]?["fk"] is { Length: > 0 } fk ? fk : r["fID"]; // the helper's Facebook id, from the save its device pushed
				kicks[helper] = ((int?)kicks[helper] ?? 0) + int.Parse(r.GetValueOrDefault("kickCount", "1"));
				data["result"] = new JsonObject();
				break;
			// The kicks not yet handed to the owner: the owner's client adds them to its own save, so each is handed over once.
			case "floors/getfloorsdata":
				data["result"] = Section("floors")[uID + "/" + r.GetValueOrDefault("wID", "1")]?.DeepClone() ?? new JsonObject();
				Section("floors").Remove(uID + "/" + r.GetValueOrDefault("wID", "1"));
				break;
			case "floors/getallfloorsdata":
				var mine = Section("floors").Where(p => p.Key.StartsWith(uID + "/")).ToList();
				if (mine.Count == 0) return "{}";
				var byWorld = new JsonObject();
				foreach (var p in mine) { byWorld[p.Key.Substring(uID.Length + 1)] = p.Value.DeepClone(); Section("floors").Remove(p.Key); }
				data["result"] = new JsonObject { ["Floors"] = new JsonObject { ["floorsData"] = byWorld } };
				break;
			// Rooms of up to five players per rating; a player's points start at the balance sent with begin and grow with each kick;
			// names and photos are those of the players' latest saves.
			case "rating/findroom":
				var found = Rooms(r["ratingID"]).FirstOrDefault(p => p.Value["players"][r["fk"]] != null).Key;
				if (found != null) data["data"] = Room(r["ratingID"], found);
				else data["roomID"] = "";
				break;
			case "rating/begin":
				var rooms = Rooms(r["ratingID"]);
				string roomID = rooms.FirstOrDefault(p => p.Value["players"][r["fk"]] != null).Key ?? rooms.FirstOrDefault(p => p.Value["players"].AsObject().Count < 5).Key ?? "room" + (rooms.Count + 1);
				Section("rating", r["ratingID"], roomID, "players", r["fk"])["points"] = int.Parse(r.GetValueOrDefault("materialCount", "0"));
				data["result"] = Room(r["ratingID"], roomID);
				break;
			case "rating/roomdata":
				data["players"] = Room(r["ratingID"], r["roomID"])["players"].DeepClone();
				break;
			case "rating/kick":
				var scored = Rooms(r["ratingID"]).Select(p => p.Value["players"][r["fk"]]).FirstOrDefault(p => p != null);
				if (scored != null) scored["points"] = (int)scored["points"] + int.Parse(r["count"]);
				data["result"] = new JsonObject();
				break;
			default:
				if (act == "gettime")
				{
					var time = control["events"]?[r.GetValueOrDefault("eID", "")];
					if (time == null) return "{\"error\":\"1\",\"data\":{}}";
					data["result"] = time.DeepClone();
				}
				break;
		}
		return new JsonObject { ["error"] = "0", ["data"] = data }.ToJsonString();
	}

	// The saves of devices: a backup (pushed as uID + "backup") is none.
	static IEnumerable<KeyValuePair<string, JsonNode>> Devices() => Section("saves").Where(p => !p.Key.EndsWith("backup"));

	// The device that pushed last as this Facebook account, and its save.
	static string DeviceOfAccount(string fk) => Devices().Where(p => (string)p.Value["user"]?["fk"] == fk)
		.OrderBy(p => (long?)Section("lastvisit")[p.Key] ?? 0).Select(p => p.Key).LastOrDefault();

	static JsonObject SaveOfAccount(string fk) => DeviceOfAccount(fk) is string device ? Section("saves")[device].AsObject() : null;

	static List<KeyValuePair<string, JsonNode>> Rooms(string ratingID) => Section("rating", ratingID).ToList();

	static JsonObject Room(string ratingID, string roomID)
	{
		var players = new JsonObject();
		foreach (var (fk, player) in Section("rating", ratingID, roomID, "players"))
		{
			var user = SaveOfAccount(fk)?["user"];
			players[fk] = new JsonObject { ["name"] = user?["aka"]?.DeepClone() ?? fk, ["photo"] = user?["photo"]?.DeepClone() ?? "", ["points"] = player["points"].DeepClone() };
		}
		return new JsonObject { ["players"] = players, ["roomID"] = roomID, ["tier"] = 1 };
	}

	static JsonObject Section(params string[] keys)
	{
		JsonObject node = state;
		foreach (var key in keys)
			node = node[key] as JsonObject ?? (JsonObject)(node[key] = new JsonObject());
		return node;
	}

	// statistics data: base64url of gzip of JSON
	static string Unzip(string data)
	{
		var bytes = Convert.FromBase64String(data.Replace('-', '+').Replace('_', '/').PadRight((data.Length + 3) / 4 * 4, '='));
		using var gzip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress);
		return new StreamReader(gzip).ReadToEnd();
	}

	static FileStream Lock()
	{
		while (stateFile != null)
			try { return new FileStream(stateFile + ".lock", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None); }
			catch (IOException) { System.Threading.Thread.Sleep(10); }
		return null;
	}

	static void Load()
	{
		if (stateFile != null && File.Exists(stateFile)) state = JsonNode.Parse(File.ReadAllText(stateFile)).AsObject();
	}

	// Written whole to a new file, then moved over the old one.
	static void Save()
	{
		if (stateFile == null) return;
		File.WriteAllText(stateFile + ".new", state.ToJsonString());
		File.Move(stateFile + ".new", stateFile, true);
	}

	static void Reply(HttpListenerContext context, int status, string text)
	{
		var bytes = Encoding.UTF8.GetBytes(text);
		context.Response.StatusCode = status;
		context.Response.ContentLength64 = bytes.Length;
		context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		context.Response.Close();
	}
}
