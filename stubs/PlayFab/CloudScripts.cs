// Stand-in for the PlayFab title's cloud scripts: one handler per action name, working on the backend's battles and invites.
using System;
using System.Collections.Generic;
using System.Linq;
using Formatting = Newtonsoft.Json.Formatting;
using Newtonsoft.Json.Linq;
using PlayFab.Serialization.JsonFx;

namespace PlayFab
{
    public static partial class PlayFabServer
    {
        public class Battle
        {
            public string id, turn = "";
            public int gm, ot;
            public long start, expire;
            public bool finished;
            public JArray questions = new JArray();
            public List<string> players = new List<string>(), winner = new List<string>();
            public Dictionary<string, int> scores = new Dictionary<string, int>(), moves = new Dictionary<string, int>(), times = new Dictionary<string, int>();
        }

        public class Invite
        {
            public string recipient, sender, gameId;
            public long startTime;
        }

        public static Dictionary<string, Battle> battles = new Dictionary<string, Battle>();
        public static List<Invite> invites = new List<Invite>();
        // Moves still accepted this long after a battle's expiry time.
        const long Grace = 30000;

        // Runs a cloud script as a player; args is an object or its JSON. Returns ResultsEncoded.
        public static string RunCloudScript(string playerId, string action, object args)
        {
            string json = args as string ?? JsonWriter.Serialize(args);
            JObject a = (string.IsNullOrEmpty(json) ? null : JToken.Parse(json)) as JObject ?? new JObject();
            Account me = Get(playerId);
            try
            {
                return Script(me, action, a);
            }
            catch (PlayFabException e) when (e.Error.Error == PlayFabErrorCode.CloudScriptNotFound)
            {
                throw;
            }
            catch (Exception e)
            {
                throw Fail(PlayFabErrorCode.JavascriptException, action + ": " + e.Message);
            }
        }

        static string Script(Account me, string action, JObject a)
        {
            Battle b;
            switch (action)
            {
                case "fetchGameSettings":
                    return JsonWriter.Serialize(titleData);
                case "fetchPlayerData":
                    return Player(Get(Str(a, "playerId", "PlayFabId") ?? me.id)).ToString(Formatting.None);
                case "fetchPlayerDataFromPlayerIds":
                    var ids = (a["array"] as JArray ?? new JArray()).Select(x => (string)x).Where(accounts.ContainsKey);
                    return new JObject { ["players"] = new JArray(ids.Select(x => Player(accounts[x]))) }.ToString(Formatting.None);
                case "fetchRandomOpponent":
                    return RandomOpponent(me, Int(a, "no", 10)).ToString(Formatting.None);
                case "prepareGames":
                    foreach (Battle x in battles.Values.Where(x => x.players.Contains(me.id)))
                        Settle(x);
                    return "{}";
                case "fetchSavedGames":
                    var mine = battles.Values.Where(x => x.players.Contains(me.id)).OrderByDescending(x => x.start);
                    return new JObject { ["battles"] = new JArray(mine.Select(BattleJson)) }.ToString(Formatting.None);
                case "createGame":
                    return CreateGame(me, Str(a, "_gameId"), Int(a, "_gm", 0), Int(a, "_ot", 0), Str(a, "_questions"));
                case "fetchBattleData":
                    string gi = Str(a, "gi", "_gameId");
                    return gi != null && battles.ContainsKey(gi) ? BattleJson(battles[gi]).ToString(Formatting.None) : "null";
                case "challengeOpponent":
                    b = Find(Str(a, "gi"));
                    Join(b, Get(Str(a, "dev_uid")).id);
                    return BattleJson(b).ToString(Formatting.None);
                case "addPlayer":
                    b = Find(Str(a, "_gameId", "battleId"));
                    Join(b, Str(a, "_playerId", "playerId") ?? me.id);
                    return BattleJson(b).ToString(Formatting.None);
                case "addBot":
                    b = Find(Str(a, "_gameId"));
                    string botId = Str(a, "_playerId");
                    if (!accounts.ContainsKey(botId))
                        accounts[botId] = new Account { id = botId, bot = true, displayName = "Bot" };
                    accounts[botId].displayName = Str(a, "_displayName") ?? accounts[botId].displayName;
                    Join(b, botId);
                    return BattleJson(b).ToString(Formatting.None);
                case "validateGame":
                case "processGame":
                    b = Find(Str(a, "_gameId"));
                    string who = Str(a, "_playerId") ?? me.id;
                    if (!b.players.Contains(who))
                        throw new InvalidOperationException("player " + who + " is not in game " + b.id);
                    Settle(b);
                    return BattleJson(b).ToString(Formatting.None);
                case "processMove":
                    b = Find(Str(a, "_battleId"));
                    Move(b, Str(a, "_playerId") ?? me.id, Parse(Str(a, "_playerMove")));
                    Move(b, Bot(b), Parse(Str(a, "_aiMove")));
                    return Sync(b);
                case "processAllMoves":
                    b = Find(Str(a, "_battleId"));
                    foreach (JToken m in Parse(Str(a, "_playerMoves")) ?? new JArray())
                        Move(b, Str(a, "_playerId") ?? me.id, m as JObject);
                    foreach (JToken m in Parse(Str(a, "_aiMoves")) ?? new JArray())
                        Move(b, Bot(b), m as JObject);
                    return Sync(b);
                case "rewardMysteryBox":
                    int coins = 0, tickets = 0;
                    if (random.Next(2) == 0)
                        coins = 10 * random.Next(1, 6);
                    else
                        tickets = random.Next(1, 3);
                    me.coins += coins;
                    me.tickets += tickets;
                    return new JObject { ["coins"] = coins, ["tickets"] = tickets }.ToString(Formatting.None);
                case "sendPushNotification":
                    Push(Get(Str(a, "recipient")).id, Str(a, "message"));
                    return "{}";
                case "sendChallengeInvite":
                    Push(Get(Str(a, "recipient")).id, Str(a, "senderName") + titleData["push_msg_invite"]);
                    invites.Add(new Invite { recipient = Str(a, "recipient"), sender = me.id, gameId = Str(a, "gameId"), startTime = Now });
                    return "{}";
                case "sendChallengeReject":
                    invites.RemoveAll(x => x.recipient == me.id && x.gameId == Str(a, "gameId"));
                    Push(Get(Str(a, "recipient")).id, Str(a, "senderName") + titleData["push_msg_reject"]);
                    return "{}";
                case "fetchInvites":
                    long oldest = Now - Setting("invitechallenge_timeout") * 1000L;
                    var live = invites.Where(x => x.recipient == me.id && x.startTime >= oldest && battles.ContainsKey(x.gameId) && !battles[x.gameId].finished);
                    return new JObject { ["invites"] = new JArray(live.Select(x => new JObject { ["sender"] = x.sender, ["gameId"] = x.gameId, ["startTime"] = x.startTime })) }.ToString(Formatting.None);
            }
            throw Fail(PlayFabErrorCode.CloudScriptNotFound, "No cloud script handler named " + action);
        }

        static string Str(JObject a, params string[] keys)
        {
            foreach (string k in keys)
                if (a[k] != null && a[k].Type != JTokenType.Null && (string)a[k] != "")
                    return (string)a[k];
            return null;
        }

        static int Int(JObject a, string key, int fallback)
        {
            return a[key] == null || a[key].Type == JTokenType.Null ? fallback : (int)a[key];
        }

        static JToken Parse(string json)
        {
            JToken t = json == null ? null : JToken.Parse(json);
            return t == null || t.Type == JTokenType.Null ? null : t;
        }

        static int Setting(string key)
        {
            return int.Parse(titleData[key]);
        }

        static int Level(Account p)
        {
            int level;
            return p.stats.TryGetValue("player_level", out level) ? level : 0;
        }

        static JObject Player(Account p)
        {
            return new JObject
            {
                ["playerId"] = p.id,
                ["userName"] = p.username ?? "",
                ["fullName"] = p.fullName,
                ["titleDisplayName"] = p.displayName,
                ["facebookId"] = p.facebook ?? "",
                ["playerLevel"] = Level(p),
                ["coins"] = p.coins,
                ["tickets"] = p.tickets,
                ["leaderboardPosition"] = Leaderboard(null, "player_level", 0, int.MaxValue).FindIndex(x => x.PlayFabId == p.id)
            };
        }

        // One of the closest players by level, or a bot when nobody else plays.
        static JObject RandomOpponent(Account me, int count)
        {
            var near = accounts.Values.Where(x => !x.bot && x != me).OrderBy(x => Math.Abs(Level(x) - Level(me))).Take(count).ToList();
            if (near.Count > 0)
                return Player(near[random.Next(near.Count)]);
            string id = "bot-" + me.id;
            if (!accounts.ContainsKey(id))
                accounts[id] = new Account { id = id, bot = true, displayName = "Quiz Bot" };
            return Player(accounts[id]);
        }

        static Battle Find(string gameId)
        {
            if (gameId == null || !battles.ContainsKey(gameId))
                throw new InvalidOperationException("game " + gameId + " not found");
            return battles[gameId];
        }

        static string CreateGame(Account me, string gameId, int gm, int ot, string questions)
        {
            Battle b;
            if (gameId == null || !battles.TryGetValue(gameId, out b))
            {
                b = new Battle { id = gameId ?? "game" + random.Next(0x10000000, int.MaxValue).ToString("X8"), gm = gm, ot = ot, start = Now };
                b.expire = Setting(gm == 2 ? "expiretime_challenge" : "expiretime_normal") * 60000L;
                if (questions != null)
                    b.questions = JArray.Parse(questions);
                battles[b.id] = b;
                if (me.tickets > 0)
                    me.tickets--;
            }
            Join(b, me.id);
            var result = new Dictionary<string, string>
            {
                ["gameId"] = b.id,
                ["updatedServerTime"] = b.start.ToString(),
                ["battleData"] = BattleJson(b).ToString(Formatting.None)
            };
            return JsonWriter.Serialize(result);
        }

        static void Join(Battle b, string playerId)
        {
            Get(playerId);
            if (b.players.Contains(playerId))
                return;
            if (b.players.Count >= 2)
                throw new InvalidOperationException("game " + b.id + " is full");
            b.players.Add(playerId);
            b.scores[playerId] = b.moves[playerId] = b.times[playerId] = 0;
            if (b.gm != 2 && b.turn == "")
                b.turn = playerId;
            invites.RemoveAll(x => x.recipient == playerId && x.gameId == b.id);
        }

        static string Bot(Battle b)
        {
            return b.players.FirstOrDefault(x => accounts[x].bot);
        }

        // Applies a PlayerMove { category, time, correct, powerupUsed, ... } to a player.
        static void Move(Battle b, string playerId, JToken move)
        {
            Settle(b);
            if (move == null || playerId == null || b.finished)
                return;
            if (!b.players.Contains(playerId))
                throw new InvalidOperationException("player " + playerId + " is not in game " + b.id);
            Account p = accounts[playerId];
            bool correct = (bool?)move["correct"] ?? false;
            b.moves[playerId]++;
            b.times[playerId] += (int)((long?)move["time"] ?? 0);
            if (correct)
                b.scores[playerId]++;
            if (((int?)move["powerupUsed"] ?? 0) != 0)
                p.coins = Math.Max(0, p.coins - 10);
            if (b.gm != 2 && b.players.Count == 2)
                b.turn = b.players.First(x => x != playerId);
            Settle(b);
        }

        // Ends a battle once both players made every move (the questions, or numrounds_classic turns) or its time ran out.
        static void Settle(Battle b)
        {
            if (b.finished)
                return;
            int target = b.gm == 2 ? b.questions.Count : Setting("numrounds_classic");
            bool done = b.players.Count == 2 && b.players.All(x => b.moves[x] >= target);
            if (!done && Now < b.start + b.expire + Grace)
                return;
            b.finished = true;
            b.turn = "";
            if (b.moves.Values.Sum() == 0)
                return;
            int best = b.players.Max(x => b.scores[x]);
            b.winner = b.players.Where(x => b.scores[x] == best).ToList();
            string mode = b.gm == 2 ? "challenge" : "normal";
            foreach (string x in b.players)
            {
                string result = b.winner.Count > 1 ? "draw" : b.winner.Contains(x) ? "win" : "lost";
                accounts[x].coins += Setting("coinreward_" + mode + "_" + result);
                accounts[x].gamesFinished++;
            }
        }

        static int Round(Battle b)
        {
            return b.players.Count == 0 ? 0 : b.players.Min(x => b.moves[x]);
        }

        // A BattleData: lists follow playerInfos' order, times in milliseconds.
        static JObject BattleJson(Battle b)
        {
            Settle(b);
            return new JObject
            {
                ["gameId"] = b.id,
                ["gameMode"] = b.gm,
                ["playerInfos"] = new JArray(b.players.Select(x => Player(accounts[x]))),
                ["currentPlayerTurn"] = b.turn,
                ["roundNumber"] = Round(b),
                ["scores"] = new JArray(b.players.Select(x => b.scores[x])),
                ["movesCount"] = new JArray(b.players.Select(x => b.moves[x])),
                ["movesTime"] = new JArray(b.players.Select(x => b.times[x])),
                ["playerScores"] = JObject.FromObject(b.scores),
                ["playerMovesCount"] = JObject.FromObject(b.moves),
                ["playerMovesTime"] = JObject.FromObject(b.times),
                ["startTime"] = b.start,
                ["questions"] = b.questions,
                ["winner"] = new JArray(b.winner),
                ["timeRemaining"] = Math.Max(0, b.start + b.expire - Now)
            };
        }

        // A MoveSyncData.
        static string Sync(Battle b)
        {
            return new JObject
            {
                ["currentPlayerTurn"] = b.turn,
                ["roundNumber"] = Round(b),
                ["playerScores"] = JObject.FromObject(b.scores),
                ["playerMovesCount"] = JObject.FromObject(b.moves),
                ["playerMovesTime"] = JObject.FromObject(b.times),
                ["winner"] = new JArray(b.winner)
            }.ToString(Formatting.None);
        }
    }
}
