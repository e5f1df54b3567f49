// Stand-in for the SmartFoxServer 2X C# client (Sfs2X): events, entities, data object and requests that
// GameCenterManager uses. The client and the in-process lobby server that answers it are in SmartFox.cs.
using System.Collections.Generic;

namespace Sfs2X.Core
{
    public delegate void EventListenerDelegate(BaseEvent e);

    public class BaseEvent
    {
        public string Type { get; }
        public Dictionary<string, object> Params { get; }
        public BaseEvent(string type, Dictionary<string, object> parameters) { Type = type; Params = parameters; }
    }

    public static class SFSEvent
    {
        public const string CONNECTION = "connection", CONNECTION_LOST = "connectionLost", CONNECTION_RETRY = "connectionRetry",
            CONNECTION_RESUME = "connectionResume", LOGIN = "login", LOGIN_ERROR = "loginError", LOGOUT = "logout",
            ROOM_JOIN = "roomJoin", ROOM_JOIN_ERROR = "roomJoinError", USER_ENTER_ROOM = "userEnterRoom",
            USER_EXIT_ROOM = "userExitRoom", USER_VARIABLES_UPDATE = "userVariablesUpdate",
            ROOM_VARIABLES_UPDATE = "roomVariablesUpdate", PUBLIC_MESSAGE = "publicMessage",
            PRIVATE_MESSAGE = "privateMessage", OBJECT_MESSAGE = "objectMessage", EXTENSION_RESPONSE = "extensionResponse";
    }
}

namespace Sfs2X.Entities.Data
{
    public class SFSObject
    {
        readonly Dictionary<string, object> data = new Dictionary<string, object>();
        public void Put(string key, object value) => data[key] = value;
        public object Get(string key) => data.TryGetValue(key, out var v) ? v : null;
        /// <summary>
        /// Get&lt;T&gt; gives default when the key is missing or when the stored value is not
        /// exactly a T, so a value put as an int reads as 0 through Get&lt;long&gt;. The Sfs2X
        /// SFSObject instead has typed getters such as GetInt, GetLong and GetUtfString.
        /// </summary>
        public T Get<T>(string key) => data.TryGetValue(key, out var v) && v is T t ? t : default;
        public bool ContainsKey(string key) => data.ContainsKey(key);
        public ICollection<string> GetKeys() => data.Keys;
    }
}

namespace Sfs2X.Entities
{
    using Sfs2X.Entities.Data;

    public class User
    {
        public int Id { get; }
        public string Name { get; }
        public SFSObject Variables { get; } = new SFSObject();
        internal SmartFox Client;
        internal Account Account;
        internal double KickLeft = -1;
        internal User(int id, string name) { Id = id; Name = name; }
    }

    public class Room
    {
        public int Id { get; }
        public string Name { get; }
        public string GroupId { get; }
        public bool IsGame { get; }
        public List<User> UserList { get; } = new List<User>();
        public SFSObject Variables { get; } = new SFSObject();
        internal readonly List<User> Finished = new List<User>();
        internal Room(int id, string name, string groupId, bool isGame) { Id = id; Name = name; GroupId = groupId; IsGame = isGame; }
    }
}

namespace Sfs2X.Requests
{
    using Sfs2X.Entities.Data;

    public interface IRequest { }

    public class LoginRequest : IRequest
    {
        public string UserName, Password, ZoneName;
        public SFSObject Parameters;
        public LoginRequest(string userName, string password, string zoneName, SFSObject parameters)
        { UserName = userName; Password = password; ZoneName = zoneName; Parameters = parameters; }
    }

    public class LogoutRequest : IRequest { }

    public class JoinRoomRequest : IRequest
    {
        public string RoomName, Password;
        public JoinRoomRequest(string roomName, string password = null) { RoomName = roomName; Password = password; }
    }

    /// <summary>
    /// Here the room is named by a string, while the Sfs2X LeaveRoomRequest takes a Room object.
    /// The message requests below also take room names or user ids where Sfs2X takes Room and User
    /// objects.
    /// </summary>
    public class LeaveRoomRequest : IRequest
    {
        public string RoomName;
        public LeaveRoomRequest(string roomName) { RoomName = roomName; }
    }

    public class ExtensionRequest : IRequest
    {
        public string Command;
        public SFSObject Parameters;
        public ExtensionRequest(string command, SFSObject parameters) { Command = command; Parameters = parameters; }
    }

    public class PublicMessageRequest : IRequest
    {
        public string Message, RoomName;
        public PublicMessageRequest(string message, string roomName) { Message = message; RoomName = roomName; }
    }

    public class PrivateMessageRequest : IRequest
    {
        public string Message;
        public int RecipientId;
        public PrivateMessageRequest(string message, int recipientId) { Message = message; RecipientId = recipientId; }
    }

    public class ObjectMessageRequest : IRequest
    {
        public SFSObject Message;
        public string RoomName;
        public int[] Recipients;
        public ObjectMessageRequest(SFSObject message, string roomName, int[] recipients = null)
        { Message = message; RoomName = roomName; Recipients = recipients; }
    }
}
