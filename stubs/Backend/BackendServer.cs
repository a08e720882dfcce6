// Stand-in for the game's web server: answers WebBackend's POST {url}/V{version}/{Controller}/{Method} from memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

namespace Backend
{
    // Answers are the envelope WebContent<T> reads: {"type":int,"data":T,"message":string}.
    // type 1 = success; type 0 = error (WebRequestType.Error), with the reason in message.
    public sealed class BackendServer : IDisposable
    {
        public const int TypeSuccess = 1;
        public const int TypeError = 0;
        public const string InvalidToken = "Invalid access token";
        public const string VersionNotSupported = "Version not supported";

        private sealed class User
        {
            public long Id;
            public string Name = string.Empty, Image = string.Empty, Token = string.Empty;
            public readonly HashSet<long> Friends = new HashSet<long>();
            public readonly SortedDictionary<(int World, int Level), Level> Levels = new SortedDictionary<(int, int), Level>();
            public readonly SortedDictionary<int, uint> Achievements = new SortedDictionary<int, uint>();
        }

        private sealed class Level
        {
            public int Points, Stars;
            public bool QuestCollected;
        }

        private sealed class Gift
        {
            public long Id, FromId, ToId;
            public byte ItemId, Value;
            public bool Collected;
        }

        private sealed class DataFile
        {
            public ushort Id;
            public string Filename, Content, Md5;
            public int Version;
        }

        // The user calls and the form field that names the calling user.
        private static readonly Dictionary<string, string> CallerKeys = new Dictionary<string, string>
        {
            { "User/GetUserInformation", "Id" }, { "User/SetToken", "Id" }, { "Level/GetProgress", "UserId" },
            { "Level/SetPoints", "Id" }, { "Level/GetFriendsProgress", "UserId" }, { "Level/GetPoints", "UserId" },
            { "Achievement/GetAll", "Id" }, { "Achievement/Set", "Id" }, { "Gift/Set", "UserId" },
            { "Gift/GetAll", "UserId" }, { "Gift/Collect", "UserId" }
        };

        private readonly object sync = new object();
        private readonly Dictionary<long, User> users = new Dictionary<long, User>();
        private readonly List<Gift> gifts = new List<Gift>();
        private readonly List<DataFile> files = new List<DataFile>();
        private readonly int port;
        private string supportedVersion = "1000";
        private long nextGiftId = 1;
        private HttpListener listener;

        public BackendServer(int port = 0)
        {
            this.port = port;
        }

        // "http://127.0.0.1:<port>", without a trailing slash (WebBackend appends "/V{version}/{method}").
        public string Url { get; private set; }

        #region Life cycle

        public void Start()
        {
            for (int attempt = 0; listener == null; attempt++)
            {
                int p = port != 0 ? port : FreePort();
                var l = new HttpListener();
                l.Prefixes.Add("http://127.0.0.1:" + p + "/");
                try
                {
                    l.Start();
                }
                catch (HttpListenerException) when (port == 0 && attempt < 20)
                {
                    l.Close();
                    continue;
                }
                listener = l;
                Url = "http://127.0.0.1:" + p;
            }
            var running = listener;
            Task.Run(async () =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try { context = await running.GetContextAsync(); }
                    catch (Exception) { return; }
                    _ = Task.Run(() => Serve(context));
                }
            });
        }

        public void Stop()
        {
            if (listener == null)
                return;
            listener.Stop();
            listener.Close();
            listener = null;
        }

        public void Dispose()
        {
            Stop();
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int p = ((IPEndPoint) probe.LocalEndpoint).Port;
            probe.Stop();
            return p;
        }

        #endregion

        #region Store (seeding and reading, for the Player and tests)

        // A profile picture URL on this server (the Facebook picture CDN's part): GET answers a 1x1 PNG.
        public string ImageUrl(long userId)
        {
            return Url + "/Images/" + userId + ".png";
        }

        // A known Facebook user; a token makes the user signed in already (else User/Create sets it).
        public void AddUser(long facebookId, string name, string imageUrl, string token = null)
        {
            lock (sync)
            {
                var user = GetOrCreate(facebookId);
                user.Name = name ?? string.Empty;
                user.Image = imageUrl ?? string.Empty;
                if (token != null)
                    user.Token = token;
            }
        }

        public void AddFriend(long a, long b)
        {
            lock (sync)
            {
                GetOrCreate(a).Friends.Add(b);
                GetOrCreate(b).Friends.Add(a);
            }
        }

        // Adds a data file (or replaces the one with that name, keeping its id); returns its id.
        public ushort AddFile(string filename, int version, string content)
        {
            lock (sync)
            {
                var file = files.FirstOrDefault(f => f.Filename == filename);
                if (file == null)
                {
                    file = new DataFile { Id = (ushort) (files.Count + 1), Filename = filename };
                    files.Add(file);
                }
                file.Version = version;
                file.Content = content;
                file.Md5 = Md5(content);
                return file.Id;
            }
        }

        public void SetPoints(long userId, int worldId, int levelId, int points, int stars, bool questCollected)
        {
            lock (sync) StorePoints(GetOrCreate(userId), worldId, levelId, points, stars, questCollected);
        }

        public void SetAchievement(long userId, int achievementId, uint value)
        {
            lock (sync) StoreAchievement(GetOrCreate(userId), achievementId, value);
        }

        public long AddGift(long fromId, long toId, byte itemId, byte value)
        {
            lock (sync) return StoreGift(fromId, GetOrCreate(toId).Id, itemId, value).Id;
        }

        public int GetPoints(long userId, int worldId, int levelId)
        {
            lock (sync)
                return users.TryGetValue(userId, out var u) && u.Levels.TryGetValue((worldId, levelId), out var l) ? l.Points : 0;
        }

        public uint GetAchievement(long userId, int achievementId)
        {
            lock (sync)
                return users.TryGetValue(userId, out var u) && u.Achievements.TryGetValue(achievementId, out var v) ? v : 0u;
        }

        // The hash the game's CryptographyHelper.CalculateMd5Hash gives: MD5 of the UTF-8 bytes, lowercase hex.
        public static string Md5(string text)
        {
            var hash = MD5.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        private User GetOrCreate(long id)
        {
            if (!users.TryGetValue(id, out var user))
                users[id] = user = new User { Id = id };
            return user;
        }

        private static void StorePoints(User user, int worldId, int levelId, int points, int stars, bool quest)
        {
            if (!user.Levels.TryGetValue((worldId, levelId), out var level))
                user.Levels[(worldId, levelId)] = level = new Level();
            level.Points = Math.Max(level.Points, points);
            level.Stars = Math.Max(level.Stars, stars);
            level.QuestCollected |= quest;
        }

        private static uint StoreAchievement(User user, int achievementId, uint value)
        {
            user.Achievements.TryGetValue(achievementId, out var old);
            return user.Achievements[achievementId] = Math.Max(old, value);
        }

        private Gift StoreGift(long fromId, long toId, byte itemId, byte value)
        {
            var gift = new Gift { Id = nextGiftId++, FromId = fromId, ToId = toId, ItemId = itemId, Value = value };
            gifts.Add(gift);
            return gift;
        }

        #endregion

        #region HTTP

        private void Serve(HttpListenerContext context)
        {
            try
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.ASCII))
                    body = reader.ReadToEnd();
                var form = HttpUtility.ParseQueryString(body);
                if (context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath.StartsWith("/Images/"))
                {
                    var png = Convert.FromBase64String(AvatarPng);
                    context.Response.ContentType = "image/png";
                    context.Response.OutputStream.Write(png, 0, png.Length);
                    context.Response.Close();
                    return;
                }
                var segments = context.Request.Url.AbsolutePath.Trim('/').Split('/');

                string json;
                lock (sync) json = Answer(segments, form);

                var response = context.Response;
                if (json == null)
                {
                    response.StatusCode = 404;
                }
                else
                {
                    var bytes = Encoding.UTF8.GetBytes(json);
                    response.ContentType = "application/json; charset=utf-8";
                    response.ContentLength64 = bytes.Length;
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                response.Close();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Backend: " + e.Message);
                try { context.Response.Abort(); } catch (Exception) { }
            }
        }

        private const string AvatarPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGM4kWIEAANWAV/oF4RSAAAAAElFTkSuQmCC";

        private static string Envelope(int type, object data, string message)
        {
            return JsonSerializer.Serialize(new { type, data, message });
        }

        private static string Ok(object data)
        {
            return Envelope(TypeSuccess, data, "Success");
        }

        private static string Fail(string message)
        {
            return Envelope(TypeError, new { }, message);
        }

        private static long Long(NameValueCollection form, string key)
        {
            long.TryParse(form[key], out var value);
            return value;
        }

        private static int Int(NameValueCollection form, string key)
        {
            return (int) Long(form, key);
        }

        // The calling user, or null for an unknown user or one that never signed in.
        private User Caller(NameValueCollection form, string key)
        {
            if (!users.TryGetValue(Long(form, key), out var user) || string.IsNullOrEmpty(user.Token))
                return null;
            return user;
        }

        // Returns the JSON answer, or null for an unknown route (404).
        private string Answer(string[] segments, NameValueCollection form)
        {
            if (segments.Length < 2 || segments.Length > 3)
                return null;
            string route = segments[segments.Length - 2] + "/" + segments[segments.Length - 1];
            string version = segments.Length == 3 && segments[0].StartsWith("V") ? segments[0].Substring(1) : string.Empty;
            if (version != supportedVersion)
                return Fail(VersionNotSupported);

            switch (route)
            {
                case "User/Create":
                {
                    long id = Long(form, "FacebookId");
                    string token = form["Token"];
                    if (id == 0 || string.IsNullOrEmpty(token))
                        return Fail(InvalidToken);
                    var user = GetOrCreate(id);
                    user.Token = token;
                    return Ok(new { });
                }
                case "File/GetList":
                    return Ok(new { Entries = files.Select(f => new { f.Id, f.Filename, FileVersion = f.Version, f.Md5 }).ToArray() });
                case "File/Get":
                {
                    var file = files.FirstOrDefault(f => f.Id == Long(form, "Id"));
                    if (file == null)
                        return Fail("File with id " + form["Id"] + " does not exist");
                    return Ok(new { file.Id, file.Filename, FileVersion = file.Version, FileContent = file.Content, file.Md5 });
                }
                case "Ads/GetSettings":
                    return Ok(new { });
            }

            string idKey;
            if (!CallerKeys.TryGetValue(route, out idKey))
                return null;
            var caller = Caller(form, idKey);
            if (caller == null)
                return Fail(InvalidToken);

            switch (route)
            {
                case "User/GetUserInformation":
                    return Ok(new { caller.Name, caller.Image });
                case "User/SetToken":
                    if (string.IsNullOrEmpty(form["Token"]))
                        return Fail(InvalidToken);
                    caller.Token = form["Token"];
                    return Ok(new { });
                case "Level/GetProgress":
                    return Ok(new
                    {
                        Entries = caller.Levels.GroupBy(p => p.Key.World).Select(w => new
                        {
                            WId = w.Key,
                            Levels = w.Select(p => new { LId = p.Key.Level, p.Value.Points, p.Value.Stars, p.Value.QuestCollected }).ToArray()
                        }).ToArray()
                    });
                case "Level/SetPoints":
                    bool.TryParse(form["QuestCollected"], out var quest);
                    StorePoints(caller, Int(form, "WorldId"), Int(form, "LevelId"), Int(form, "Points"), Int(form, "Stars"), quest);
                    return Ok(new { });
                case "Level/GetFriendsProgress":
                    // Each friend who has played, at the furthest level reached, with that level's points.
                    return Ok(new
                    {
                        Entries = caller.Friends.Select(id => users[id]).Where(f => f.Levels.Count > 0).Select(f =>
                        {
                            var last = f.Levels.Last();
                            return new { f.Id, f.Name, f.Image, WorldId = last.Key.World, LevelId = last.Key.Level, last.Value.Points };
                        }).ToArray()
                    });
                case "Level/GetPoints":
                {
                    var key = (Int(form, "WorldId"), Int(form, "LevelId"));
                    var entries = caller.Friends.Select(id => users[id]).Append(caller)
                        .Where(u => u.Levels.ContainsKey(key))
                        .OrderByDescending(u => u.Levels[key].Points).ThenBy(u => u.Name, StringComparer.Ordinal)
                        .Take(Math.Max(0, Int(form, "Count")))
                        .Select(u => new { u.Id, u.Name, u.Image, u.Levels[key].Points });
                    return Ok(new { Entries = entries.ToArray() });
                }
                case "Achievement/GetAll":
                    return Ok(new { Entries = caller.Achievements.Select(a => new { AchievementId = a.Key, Value = a.Value }).ToArray() });
                case "Achievement/Set":
                    return Ok(new { Value = StoreAchievement(caller, Int(form, "AchievementId"), (uint) Long(form, "Value")) });
                case "Gift/Set":
                {
                    long toId = Long(form, "ToId");
                    if (!users.ContainsKey(toId))
                        return Fail("User with id " + toId + " does not exist");
                    StoreGift(caller.Id, toId, (byte) Int(form, "ItemId"), (byte) Int(form, "Value"));
                    return Ok(new { });
                }
                case "Gift/GetAll":
                    return Ok(new
                    {
                        Entries = gifts.Where(g => g.ToId == caller.Id && !g.Collected)
                            .Select(g => new { g.Id, g.FromId, g.ItemId, g.Value }).ToArray()
                    });
                default: // Gift/Collect
                {
                    long giftId = Long(form, "Id");
                    var gift = gifts.FirstOrDefault(g => g.Id == giftId && g.ToId == caller.Id && !g.Collected);
                    if (gift == null)
                        return Fail("Gift with id " + giftId + " does not exist");
                    gift.Collected = true;
                    return Ok(new { gift.Id });
                }
            }
        }

        #endregion
    }
}
