// Stand-in for the maker's online leaderboard, served by GameServerStandIn; players and scores live in memory.
//   Social/userLogin            name (device id), t, appId       -> the player {id,name,displayName,icon,fulladdr,country}, made on first login
//   Social/userInfo             userId (or deviceId), n, i, c    -> the player after setting the given name, avatar, country
//   whatismyip                  -> "IP\r\nplace\r\ncountry code" (here always the loopback address)
//   LeaderBoard/score_save      userId, scorename, score         -> {} or {"ERROR":...}
//   LeaderBoard/highscore_day|_week|_all  scorename, from, to (1-based, inclusive) -> {"rows":[{seq,userid,user_display_name,icon,score}]}
//   LeaderBoard/myscore_day|_all          scorename, userId, number  -> {"rows":[...]}: number rows around the player's place
//   LeaderBoard/myscore_myday|_myweek|_myall  scorename, userId  -> {"number":{"score":...}}, number null without a score
// A list holds each player's best score in the period (last 24 hours, last 7 days, all time), highest first.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace Stubs.Server
{
    public sealed class LeaderboardStandIn
    {
        sealed class Player { public long id; public string name, displayName, icon, fulladdr, country; }
        sealed class Score { public long UserId; public string Mode, Text; public double Value; public DateTime At; }

        readonly List<Player> players = new List<Player>();
        readonly List<Score> scores = new List<Score>();

        public LeaderboardStandIn(GameServerStandIn server)
        {
            server.MapText("Social/userLogin", p => Locked(() => Json(Login(p["name"]))));
            server.MapText("Social/userInfo", p => Locked(() => UserInfo(p)));
            server.MapText("whatismyip", p => "127.0.0.1\r\nLocalhost\r\nZZ");
            server.MapText("LeaderBoard/score_save", p => Locked(() => Save(p)));
            foreach (var scope in new Dictionary<string, TimeSpan> { { "day", TimeSpan.FromDays(1) }, { "week", TimeSpan.FromDays(7) }, { "all", TimeSpan.MaxValue } })
            {
                TimeSpan period = scope.Value;
                server.MapText("LeaderBoard/highscore_" + scope.Key, p => Locked(() => Json(new { rows = Rows(p["scorename"], period).Skip(Int(p["from"]) - 1).Take(Int(p["to"]) - Int(p["from"]) + 1) })));
                server.MapText("LeaderBoard/myscore_" + scope.Key, p => Locked(() => Around(Rows(p["scorename"], period), Long(p["userId"]), Int(p["number"]))));
                server.MapText("LeaderBoard/myscore_my" + scope.Key, p => Locked(() => Json(new { number = Rows(p["scorename"], period).Where(r => r.userid == Long(p["userId"])).Select(r => new { r.score }).FirstOrDefault() })));
            }
        }

        string Locked(Func<string> reply)
        {
            lock (players) return reply();
        }

        Player Login(string deviceId)
        {
            Player player = players.FirstOrDefault(u => u.name == deviceId);
            if (player == null)
            {
                player = new Player { id = players.Count + 1, name = deviceId };
                player.displayName = "Guest" + player.id;
                players.Add(player);
            }
            return player;
        }

        string UserInfo(NameValueCollection p)
        {
            Player player = players.FirstOrDefault(u => u.id == Long(p["userId"])) ?? players.FirstOrDefault(u => u.name == p["deviceId"]);
            if (player == null) return Error("unknown user");
            if (!string.IsNullOrEmpty(p["n"])) player.displayName = p["n"];
            if (!string.IsNullOrEmpty(p["i"])) player.icon = p["i"];
            if (!string.IsNullOrEmpty(p["c"])) player.country = p["c"];
            return Json(player);
        }

        string Save(NameValueCollection p)
        {
            if (players.All(u => u.id != Long(p["userId"]))) return Error("unknown user");
            if (string.IsNullOrEmpty(p["scorename"]) || !double.TryParse(p["score"], NumberStyles.Float, CultureInfo.InvariantCulture, out double value)) return Error("bad score");
            scores.Add(new Score { UserId = Long(p["userId"]), Mode = p["scorename"], Text = p["score"], Value = value, At = DateTime.UtcNow });
            return "{}";
        }

        /// <summary>Each player's best score for the mode within the period, best first, numbered from 1.</summary>
        List<Row> Rows(string mode, TimeSpan period)
        {
            DateTime since = period == TimeSpan.MaxValue ? DateTime.MinValue : DateTime.UtcNow - period;
            return scores.Where(s => s.Mode == mode && s.At >= since)
                .GroupBy(s => s.UserId, (id, all) => all.OrderByDescending(s => s.Value).First())
                .OrderByDescending(s => s.Value).ThenBy(s => s.At)
                .Select((s, i) =>
                {
                    Player player = players.First(u => u.id == s.UserId);
                    return new Row { seq = i + 1, userid = s.UserId, user_display_name = player.displayName, icon = player.icon, score = s.Text };
                }).ToList();
        }

        string Around(List<Row> rows, long userId, int number)
        {
            int place = rows.FindIndex(r => r.userid == userId);
            int first = Math.Max(0, Math.Min(Math.Max(place, 0) - number / 2, rows.Count - number));
            return Json(new { rows = rows.Skip(first).Take(number) });
        }

        sealed class Row { public int seq { get; set; } public long userid { get; set; } public string user_display_name { get; set; } public string icon { get; set; } public string score { get; set; } }

        static int Int(string s) => int.TryParse(s, out int v) ? v : 0;
        static long Long(string s) => long.TryParse(s, out long v) ? v : 0;
        static string Error(string message) => Json(new { ERROR = message });
        static string Json(object value) => JsonSerializer.Serialize(value, new JsonSerializerOptions { IncludeFields = true });
    }
}
