// Stand-in for the SmartFoxServer 2X client (Sfs2X.SmartFox) and the game's SmartFox server, which is not rebuilt:
// Send hands each request to an in-process lobby (a lobby room, a room per configured level, games as rooms with
// ready/finish rounds, results, player data, messages) and ProcessEvents raises its answers on the caller's thread.
using System;
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

namespace Sfs2X
{
    public class SmartFox
    {
        /// <summary>
        /// Events are only queued here and reach listeners when this client calls ProcessEvents. An
        /// answer meant for another client waits in that client's queue until it calls
        /// ProcessEvents itself.
        /// </summary>
        readonly Queue<BaseEvent> events = new Queue<BaseEvent>();
        readonly Dictionary<string, EventListenerDelegate> listeners = new Dictionary<string, EventListenerDelegate>();

        public bool IsConnected { get; private set; }
        public User MySelf { get; internal set; }
        public List<Room> RoomList => LobbyServer.Rooms;

        /// <summary>
        /// Only one listener is kept per event type, so a second AddEventListener for the same type
        /// replaces the first. Sfs2X keeps every listener added for a type.
        /// </summary>
        public void AddEventListener(string type, EventListenerDelegate listener) => listeners[type] = listener;

        /// <summary>
        /// No socket is opened. The connection counts as made whenever the host is non-empty and
        /// the port is positive, and the CONNECTION event is queued at once, unlike Sfs2X, which
        /// reports the outcome of a real connection attempt.
        /// </summary>
        public void Connect(string host, int port)
        {
            IsConnected = !string.IsNullOrEmpty(host) && port > 0;
            Raise(SFSEvent.CONNECTION, "success", IsConnected, "errorMessage", IsConnected ? null : "No server at " + host + ":" + port);
        }

        /// <summary>
        /// No CONNECTION_LOST event is raised here, whereas Sfs2X dispatches one after a manual
        /// disconnect.
        /// </summary>
        public void Disconnect()
        {
            if (MySelf != null) LobbyServer.Logout(this);
            IsConnected = false;
        }

        /// <summary>
        /// The request is handled synchronously by the in-process lobby, and any answers are queued
        /// for the next ProcessEvents call.
        /// </summary>
        public void Send(IRequest request)
        {
            if (!IsConnected) throw new InvalidOperationException("Not connected");
            LobbyServer.Handle(this, request);
        }

        /// <summary>
        /// Unlike the argument-less ProcessEvents of Sfs2X, this one takes the time elapsed since
        /// the previous call. It first advances this client's kick countdown, so a countdown only
        /// moves while its own client keeps calling ProcessEvents.
        /// </summary>
        public void ProcessEvents(TimeSpan elapsed)
        {
            LobbyServer.Tick(this, elapsed);
            while (events.Count > 0)
            {
                var e = events.Dequeue();
                if (listeners.TryGetValue(e.Type, out var listener)) listener(e);
            }
        }

        internal void Raise(string type, params object[] pairs)
        {
            var p = new Dictionary<string, object>();
            for (int i = 0; i < pairs.Length; i += 2) p[(string)pairs[i]] = pairs[i + 1];
            events.Enqueue(new BaseEvent(type, p));
        }
    }

    class Account
    {
        public string Id, Name = "", Avatar = "", Title = "";
        public long Property = 1000;
        public int Played, Won;
        public readonly Dictionary<int, int> Levels = new Dictionary<int, int>();
        public readonly List<SFSObject> Results = new List<SFSObject>();
    }

    // The server: accounts by device id, logged-in users and rooms. Keys: player u,n,i,_gd,_ga,_gt,cp (+ r ready,
    // a away); level room n,d,f,l,h,b,t; game room l,h,b,t (+ s state 0 waiting/1 playing/2 finished, o owner id).
    static class LobbyServer
    {
        const string LEVELS = "levels";
        const int MAX_PLAYERS = 4, KICK_SECONDS = 10;
        static readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        static readonly List<User> users = new List<User>();
        static int lastId, lastGameId;
        internal static readonly List<Room> Rooms = new List<Room>
        {
            new Room(++lastId, "Lobby", "default", false),
            Level("free", "Free", true, 0, long.MaxValue, 0, 0),
            Level("bronze", "Bronze", false, 100, 100000, 50, 5),
            Level("gold", "Gold", false, 5000, long.MaxValue, 500, 50),
        };

        static Room Level(string name, string displayName, bool free, long low, long high, long bet, long tax)
        {
            var room = new Room(++lastId, name, LEVELS, false);
            foreach (var (k, v) in new (string, object)[] { ("n", name), ("d", displayName), ("f", free), ("l", low), ("h", high), ("b", bet), ("t", tax) })
                room.Variables.Put(k, v);
            return room;
        }

        internal static void Handle(SmartFox client, IRequest request)
        {
            var me = client.MySelf;
            switch (request)
            {
                case LoginRequest r:
                    var device = r.Parameters?.Get<string>("d");
                    if (string.IsNullOrEmpty(r.ZoneName) || string.IsNullOrEmpty(device))
                    {
                        client.Raise(SFSEvent.LOGIN_ERROR, "errorMessage", "Zone and device id are required");
                        return;
                    }
                    if (!accounts.TryGetValue(device, out var a)) accounts[device] = a = new Account { Id = "AE" + (accounts.Count + 1) };
                    me = new User(++lastId, string.IsNullOrEmpty(r.UserName) ? "Guest" + lastId : r.UserName) { Client = client, Account = a };
                    foreach (var (k, v) in new (string, object)[] { ("u", a.Id), ("n", me.Name), ("i", ""), ("_gd", a.Name), ("_ga", a.Avatar), ("_gt", a.Title), ("cp", a.Property), ("r", false), ("a", false) })
                        me.Variables.Put(k, v);
                    users.Add(me);
                    client.MySelf = me;
                    client.Raise(SFSEvent.LOGIN, "user", me, "zone", r.ZoneName);
                    break;
                case LogoutRequest:
                    Logout(client);
                    client.Raise(SFSEvent.LOGOUT);
                    break;
                case JoinRoomRequest r:
                    Join(me, Rooms.Find(x => x.Name == r.RoomName));
                    break;
                case LeaveRoomRequest r:
                    var left = Rooms.Find(x => x.Name == r.RoomName && x.UserList.Contains(me));
                    if (left != null) Leave(me, left, true);
                    break;
                case PublicMessageRequest r:
                    foreach (var u in Rooms.First(x => x.Name == r.RoomName).UserList)
                        u.Client.Raise(SFSEvent.PUBLIC_MESSAGE, "sender", me, "message", r.Message);
                    break;
                case PrivateMessageRequest r:
                    foreach (var u in users.Where(x => x.Id == r.RecipientId || x == me))
                        u.Client.Raise(SFSEvent.PRIVATE_MESSAGE, "sender", me, "message", r.Message);
                    break;
                case ObjectMessageRequest r:
                    foreach (var u in Rooms.First(x => x.Name == r.RoomName).UserList.Where(x => x != me && (r.Recipients == null || r.Recipients.Contains(x.Id))))
                        u.Client.Raise(SFSEvent.OBJECT_MESSAGE, "sender", me, "message", r.Message);
                    break;
                case ExtensionRequest r:
                    Extension(me, r.Command, r.Parameters ?? new SFSObject());
                    break;
            }
        }

        static void Extension(User me, string command, SFSObject p)
        {
            var res = new SFSObject();
            var game = Rooms.Find(x => x.IsGame && x.UserList.Contains(me));
            var account = me.Account;
            switch (command)
            {
                case "Heartbeat":
                    res.Put("s", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
                    break;
                case "CreateGame":
                case "QuickJoinGame":
                    var level = Rooms.Find(x => x.GroupId == LEVELS && x.Name == p.Get<string>("n"));
                    if (level == null) { res.Put("e", "No such level"); break; }
                    var target = command == "QuickJoinGame" ? Rooms.Find(x => x.GroupId == level.Name && GameError(me, x) == null) : null;
                    if (target == null)
                    {
                        target = new Room(++lastId, "Game" + lastId, level.Name, true);
                        foreach (var k in new[] { "l", "h", "b", "t" }) target.Variables.Put(k, level.Variables.Get(k));
                        target.Variables.Put("s", 0);
                        target.Variables.Put("o", me.Id);
                        var error = GameError(me, target);
                        if (error != null) { res.Put("e", error); break; }
                        Rooms.Add(target);
                    }
                    Join(me, target);
                    return;
                case "Ready":
                case "CancelReady":
                    if (game == null) { res.Put("e", "Not in a game"); break; }
                    SetUserVariables(me, ("r", command == "Ready"));
                    if (game.Variables.Get<int>("s") != 1 && game.UserList.Count > 1 && game.UserList.All(u => u.Variables.Get<bool>("r")))
                    {
                        game.Finished.Clear();
                        SetRoomVariable(game, "s", 1);
                    }
                    UpdateKick(game);
                    break;
                case "Finish":
                    if (game == null || game.Variables.Get<int>("s") != 1) { res.Put("e", "No game is being played"); break; }
                    if (!game.Finished.Contains(me)) game.Finished.Add(me);
                    me.Client.Raise(SFSEvent.EXTENSION_RESPONSE, "cmd", command, "params", res);
                    CheckFinished(game);
                    return;
                case "LoadUnhandledGameResult":
                    res.Put("results", account.Results.ToArray());
                    break;
                case "SettleGameResult":
                    var result = account.Results.Find(x => x.Get<long>("g") == p.Get<long>("g"));
                    if (result == null) { res.Put("e", "No unsettled result for this game"); break; }
                    account.Results.Remove(result);
                    account.Played++;
                    if (result.Get<int>("r") == 1) account.Won++;
                    account.Property += result.Get<long>("a");
                    SetUserVariables(me, ("cp", account.Property));
                    break;
                case "SavePlayerData":
                    account.Name = p.Get<string>("_gd");
                    account.Avatar = p.Get<string>("_ga");
                    account.Title = p.Get<string>("_gt");
                    SetUserVariables(me, ("_gd", account.Name), ("_ga", account.Avatar), ("_gt", account.Title));
                    break;
                case "LoadGameStatisticsInfo":
                    var other = accounts.Values.FirstOrDefault(x => x.Id == p.Get<string>("u"));
                    if (other == null) { res.Put("e", "No such player"); break; }
                    res.Put("gp", other.Played);
                    res.Put("gw", other.Won);
                    break;
                case "SubmitUserLevel":
                    account.Levels.TryGetValue(p.Get<int>("t"), out var best);
                    account.Levels[p.Get<int>("t")] = Math.Max(best, p.Get<int>("l"));
                    break;
                case "LoadUserCountForLevels":
                    foreach (var lv in Rooms.Where(x => x.GroupId == LEVELS))
                        res.Put(lv.Name, Rooms.Where(x => x == lv || x.GroupId == lv.Name).SelectMany(x => x.UserList).Distinct().Count());
                    break;
                case "Activated":
                case "Deactivated":
                    SetUserVariables(me, ("a", command == "Deactivated"));
                    return;
                default:
                    res.Put("e", "Unknown command " + command);
                    break;
            }
            me.Client.Raise(SFSEvent.EXTENSION_RESPONSE, "cmd", command, "params", res);
        }

        static string GameError(User me, Room game)
        {
            var property = me.Variables.Get<long>("cp");
            if (property < game.Variables.Get<long>("l") || property > game.Variables.Get<long>("h")) return "Property out of the game's bounds";
            if (game.UserList.Count >= MAX_PLAYERS) return "The game is full";
            return game.Variables.Get<int>("s") == 1 ? "The game has started" : null;
        }

        static void Join(User me, Room room)
        {
            var error = room == null ? "No such room" : room.UserList.Contains(me) ? "Already in the room" : room.IsGame ? GameError(me, room) : null;
            if (error != null)
            {
                me.Client.Raise(SFSEvent.ROOM_JOIN_ERROR, "errorMessage", error);
                return;
            }
            if (room.IsGame)
                foreach (var old in Rooms.Where(x => x.IsGame && x.UserList.Contains(me)).ToList()) Leave(me, old, true);
            room.UserList.Add(me);
            me.Client.Raise(SFSEvent.ROOM_JOIN, "room", room);
            foreach (var u in room.UserList.Where(x => x != me)) u.Client.Raise(SFSEvent.USER_ENTER_ROOM, "user", me, "room", room);
            if (room.IsGame) UpdateKick(room);
        }

        static void Leave(User me, Room room, bool tellSelf)
        {
            room.UserList.Remove(me);
            foreach (var u in room.UserList.Append(tellSelf ? me : null).Where(x => x != null))
                u.Client.Raise(SFSEvent.USER_EXIT_ROOM, "user", me, "room", room);
            if (!room.IsGame) return;
            me.KickLeft = -1;
            me.Variables.Put("r", false);
            if (room.UserList.Count == 0)
            {
                Rooms.Remove(room);
                return;
            }
            if (room.Variables.Get<int>("o") == me.Id) SetRoomVariable(room, "o", room.UserList[0].Id);
            CheckFinished(room);
            UpdateKick(room);
        }

        internal static void Logout(SmartFox client)
        {
            var me = client.MySelf;
            foreach (var room in Rooms.Where(x => x.UserList.Contains(me)).ToList()) Leave(me, room, false);
            users.Remove(me);
            client.MySelf = null;
        }

        // A round ends when every player in the game has finished: the first to finish wins the others' bets less
        // the tax, the rest lose their bet; each result waits unsettled on the player's account.
        static void CheckFinished(Room game)
        {
            if (game.Variables.Get<int>("s") != 1 || game.UserList.Any(u => !game.Finished.Contains(u))) return;
            long id = ++lastGameId, bet = game.Variables.Get<long>("b"), tax = game.Variables.Get<long>("t");
            for (int i = 0; i < game.Finished.Count; i++)
            {
                var result = new SFSObject();
                result.Put("g", id);
                result.Put("r", i + 1);
                result.Put("a", i == 0 ? bet * (game.Finished.Count - 1) - tax : -bet);
                game.Finished[i].Account.Results.Add(result);
            }
            foreach (var u in game.UserList) SetUserVariables(u, ("r", false));
            SetRoomVariable(game, "s", 2);
        }

        // A player who is not ready while another one is gets a kick count down; it runs on that player's own
        // ProcessEvents time and ends with a "Kick" notice, after which the client leaves the game.
        static void UpdateKick(Room game)
        {
            var someoneReady = game.UserList.Any(u => u.Variables.Get<bool>("r"));
            foreach (var u in game.UserList)
            {
                if (game.Variables.Get<int>("s") != 1 && someoneReady && !u.Variables.Get<bool>("r"))
                {
                    if (u.KickLeft < 0)
                    {
                        u.KickLeft = KICK_SECONDS;
                        CountDown(u, KICK_SECONDS);
                    }
                }
                else u.KickLeft = -1;
            }
        }

        internal static void Tick(SmartFox client, TimeSpan elapsed)
        {
            var me = client.MySelf;
            if (me == null || me.KickLeft < 0) return;
            var before = (int)Math.Ceiling(me.KickLeft);
            me.KickLeft -= elapsed.TotalSeconds;
            if (me.KickLeft <= 0)
            {
                me.KickLeft = -1;
                client.Raise(SFSEvent.EXTENSION_RESPONSE, "cmd", "Kick", "params", new SFSObject());
            }
            else if ((int)Math.Ceiling(me.KickLeft) != before) CountDown(me, (int)Math.Ceiling(me.KickLeft));
        }

        static void CountDown(User u, int seconds)
        {
            var p = new SFSObject();
            p.Put("s", seconds);
            u.Client.Raise(SFSEvent.EXTENSION_RESPONSE, "cmd", "KickCountDown", "params", p);
        }

        static void SetUserVariables(User user, params (string key, object value)[] variables)
        {
            foreach (var (k, v) in variables) user.Variables.Put(k, v);
            foreach (var u in Rooms.Where(x => x.UserList.Contains(user)).SelectMany(x => x.UserList).Append(user).Distinct())
                u.Client.Raise(SFSEvent.USER_VARIABLES_UPDATE, "user", user);
        }

        static void SetRoomVariable(Room room, string key, object value)
        {
            room.Variables.Put(key, value);
            foreach (var u in room.UserList) u.Client.Raise(SFSEvent.ROOM_VARIABLES_UPDATE, "room", room);
        }
    }
}
