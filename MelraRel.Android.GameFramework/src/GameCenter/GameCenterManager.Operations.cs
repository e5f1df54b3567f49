/*
 * Runs the GameCenter client as a queue of tasks carried out one at a time over a SmartFox
 * connection. StartOperation appends tasks, and each DoOperation call picks the first runnable
 * one, marks it doing, stamps its start and lets Execute send the matching request; most requests
 * are extension commands named after the operation. A task stays queued until a SmartFox event
 * handler answers it: success handlers end it and raise the success event, while Fail ends it,
 * raises the matching failure event and reports through OnError. Handlers also keep Self,
 * CurrentLevel, CurrentGame, otherPlayers and isLogin up to date. A session runs SocialLogin, then
 * Connect, then Login, and every queue access takes taskQueueLocker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Serialization;
using MelraRel.Android.GameFramework.XNA.GameCenter.Models;
using MelraRel.Android.GameFramework.XNA.Log;
using Microsoft.Xna.Framework;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Level = MelraRel.Android.GameFramework.XNA.GameCenter.Models.Level;
using Game = MelraRel.Android.GameFramework.XNA.GameCenter.Models.Game;

namespace MelraRel.Android.GameFramework.GameCenter
{
	public partial class GameCenterManager : GameComponent
	{
		// Wire names the GameCenter server uses besides ReservedVariables
		private const string LOBBY_ROOM = "Lobby";
		private const string LOGIN_TYPE_GUEST = "guest";
		/// <summary>
		/// A short key can appear under several names, as "r" and "s" here, because each is read
		/// only from its own kind of object: user variables, room variables, a result entry or one
		/// command's reply.
		/// </summary>
		private const string PLAYER_IS_READY = "r";
		private const string PLAYER_IS_AWAY = "a";
		private const string PLAYER_GAMES_PLAYED = "gp";
		private const string PLAYER_GAMES_WON = "gw";
		private const string GAME_STATE = "s";
		private const string GAME_OWNER = "o";
		private const string RESULT_GAME_ID = "g";
		private const string RESULT_RANK = "r";
		private const string RESULT_AMOUNT = "a";
		private const string RESULTS = "results";
		private const string SERVER_TIME = "s";
		private const string COUNT_DOWN_SECONDS = "s";
		private const string SUBMIT_LEVEL = "l";
		private const string SUBMIT_TYPE = "t";
		private const string ERROR = "e";
		private const string COMMAND_KICK_COUNT_DOWN = "KickCountDown";
		private const string COMMAND_KICK = "Kick";

		/// <summary>
		/// fw, fz, gb and gd are raised when SettleGameResult, SavePlayerData, SubmitUserLevel and
		/// LoadUserCountForLevels succeed; fx, ga, gc and ge are raised when those operations fail;
		/// fy carries the player whose statistics LoadGameStatisticsInfo filled in.
		/// </summary>
		private EventHandler fw, fz, gb, gd;
		private EventHandler<GameCenterExceptionEventArgs> fx, ga, gc, ge;
		private EventHandler<PlayerEventArgs> fy;

		private void StartOperation(Operation operation, params object[] args)
		{
			lock (taskQueueLocker)
			{
				// Tasks are appended, so queue order is call order. Nothing checks for duplicates,
				// so the same operation can be queued more than once, each copy with its own Guid.
				taskQueue.Add(new GameCenterTask(Guid.NewGuid().ToString(), operation, args));
			}
		}

		private bool HasOperation(Operation operation)
		{
			lock (taskQueueLocker)
			{
				return taskQueue.Any(t => t.Operation == operation);
			}
		}

		private void EndOperation(GameCenterTask task)
		{
			lock (taskQueueLocker)
			{
				taskQueue.Remove(task);
			}
		}

		/// <summary>
		/// The task being carried out; only one runs at a time and it ends when the server answers.
		/// </summary>
		private GameCenterTask DoingTask()
		{
			lock (taskQueueLocker)
			{
				// Only DoOperation sets IsDoing, and it starts no task while one is doing, so at
				// most one task matches here.
				return taskQueue.FirstOrDefault(t => t.IsDoing);
			}
		}

		private void OnError(int code, string message)
		{
			OnError(code, message, null);
		}

		private void OnError(int code, string message, Exception ex)
		{
			// The error is logged before ErrorHandler is told, and it is logged whether or not any
			// handler is attached.
			Logger.Error(LOG_MODULE, code + " " + message);
			if (ErrorHandler != null)
				ErrorHandler(this, new GameCenterExceptionEventArgs(code, message, ex));
		}

		private void LoadConfig()
		{
			// The downloaded config is kept for the next start; without network the kept one is used.
			try
			{
				using (var client = new WebClient())
				{
					var xml = client.DownloadString(((AEGame)Game).GameCenterConfigUrl);
					ServerConfig = (ServerConfig)new XmlSerializer(typeof(ServerConfig)).Deserialize(new StringReader(xml));
				}
				// The config is stored only after deserializing succeeds, so a failed download or
				// bad XML falls back to the stored copy in the catch below.
				stateManager.Set(GAMECENTER_CONFIG_KEY, ServerConfig);
				stateManager.Save();
			}
			catch (Exception ex)
			{
				// With no stored copy either, ServerConfig stays null and error 20003 is reported.
				ServerConfig = stateManager.Get<ServerConfig>(GAMECENTER_CONFIG_KEY);
				if (ServerConfig == null)
					OnError(20003, ExceptionTable.Messages[20003], ex);
			}
		}

		private void Heartbeat()
		{
			// Heartbeats are queued only while logged in.
			if (isLogin)
				StartOperation(Operation.Heartbeat);
		}

		private bool VerifyUser(Level level)
		{
			// Both bounds are inclusive: with bounds 1000 to 5000, a Property of 999 fails with
			// 20009, 1000 and 5000 pass, and 5001 fails with 20010.
			if (Self.Property < level.LowBounds)
			{
				OnError(20009, String.Format(ExceptionTable.Messages[20009], Self.Property, level.LowBounds, level.DisplayName));
				return false;
			}
			if (Self.Property > level.HighBounds)
			{
				OnError(20010, String.Format(ExceptionTable.Messages[20010], Self.Property, level.HighBounds, level.DisplayName));
				return false;
			}
			return true;
		}

		private void DoOperation()
		{
			// Execute ends some tasks at once (SocialLogin, LoadLevels, SendData and the message
			// sends), so the loop moves on to the next task. A task left waiting for the server is
			// found on the next pass and makes the call return.
			while (true)
			{
				var task = DoingTask();
				if (task != null)
				{
					// Elapsed ticks are compared with ServerConfig.Timeout in milliseconds: with a
					// Timeout of 10000, a task started 12 s ago fails with 20001. The call still
					// returns, so the next task starts on a later call.
					if (DateTime.Now.Ticks - task.Ticks > TimeSpan.FromMilliseconds(ServerConfig.Timeout).Ticks)
						Fail(task, 20001, String.Format(ExceptionTable.Messages[20001], task.Operation));
					return;
				}
				// HasOperation takes taskQueueLocker again inside this lock; Monitor locks are
				// re-entrant for the thread that holds them, so this does not block. A waiting
				// Login is skipped, so later tasks may start before it.
				lock (taskQueueLocker)
				{
					// Login waits in the queue until the social login and the connection are done.
					task = taskQueue.FirstOrDefault(t => t.Operation != Operation.Login ||
						!HasOperation(Operation.SocialLogin) && !HasOperation(Operation.Connect));
					if (task == null)
						return;
					task.IsDoing = true;
					task.Ticks = DateTime.Now.Ticks;
				}
				// The operation name is logged only when it differs from the last one logged, so a
				// run of heartbeats is logged once.
				if (lastOutputOperation != task.Operation.ToString())
				{
					lastOutputOperation = task.Operation.ToString();
					Logger.Info(LOG_MODULE, lastOutputOperation);
				}
				try
				{
					Execute(task);
				}
				catch (Exception ex)
				{
					// Any exception thrown while sending, including a bad cast of a task argument,
					// fails the task with 20000.
					Fail(task, 20000, String.Format(ExceptionTable.Messages[20000], task.Operation, ex.Message), ex);
				}
			}
		}

		private void Execute(GameCenterTask task)
		{
			var args = task.Args;
			var data = new SFSObject();
			switch (task.Operation)
			{
				case Operation.SocialLogin:
					// A guest identity: the server knows the player by the device id sent at login.
					Self = new Player { SocialDisplayName = EnvironmentInformation.DeviceName };
					// Ending SocialLogin and then queuing Connect keeps Login blocked:
					// [SocialLogin, Login] becomes [Login, Connect], and Login still waits until
					// Connect is gone.
					EndOperation(task);
					StartOperation(Operation.Connect);
					return;
				case Operation.Connect:
					// Any earlier client is disconnected before it is replaced.
					if (sfxClient != null)
						sfxClient.Disconnect();
					sfxClient = new SmartFox();
					sfxClient.AddEventListener(SFSEvent.CONNECTION, OnConnection);
					sfxClient.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
					sfxClient.AddEventListener(SFSEvent.CONNECTION_RETRY, OnConnectionRetry);
					sfxClient.AddEventListener(SFSEvent.CONNECTION_RESUME, OnConnectionResume);
					sfxClient.AddEventListener(SFSEvent.LOGIN, OnLogin);
					sfxClient.AddEventListener(SFSEvent.LOGIN_ERROR, OnRequestError);
					sfxClient.AddEventListener(SFSEvent.LOGOUT, OnLogout);
					sfxClient.AddEventListener(SFSEvent.ROOM_JOIN, OnRoomJoin);
					sfxClient.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, OnRequestError);
					sfxClient.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
					sfxClient.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
					sfxClient.AddEventListener(SFSEvent.USER_VARIABLES_UPDATE, OnUserVariablesUpdate);
					sfxClient.AddEventListener(SFSEvent.ROOM_VARIABLES_UPDATE, OnRoomVariablesUpdate);
					sfxClient.AddEventListener(SFSEvent.PUBLIC_MESSAGE, OnMessage);
					sfxClient.AddEventListener(SFSEvent.PRIVATE_MESSAGE, OnMessage);
					sfxClient.AddEventListener(SFSEvent.OBJECT_MESSAGE, OnObjectMessage);
					sfxClient.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
					// The Connect task stays doing until OnConnection answers or the timeout fails
					// it.
					sfxClient.Connect(CurrentServer.Host, CurrentServer.Port);
					return;
				case Operation.Login:
					data.Put(ReservedVariables.LOGIN_DEVICE_ID, EnvironmentInformation.DeviceId);
					data.Put(ReservedVariables.LOGIN_TYPE, LOGIN_TYPE_GUEST);
					// The password is empty; the server gets the device id and the guest type in
					// the login data.
					sfxClient.Send(new LoginRequest(Self.SocialDisplayName, "", CurrentServer.Zone, data));
					return;
				case Operation.SmartfoxLogout:
					sfxClient.Send(new LogoutRequest());
					return;
				case Operation.Heartbeat:
					lastHeartbeatTime = DateTime.UtcNow.Ticks;
					// The send time is recorded and the request goes out as an extension command;
					// OnExtensionResponse measures latency from this time.
					break;
				case Operation.JoinTheLobby:
					sfxClient.Send(new JoinRoomRequest(LOBBY_ROOM));
					return;
				case Operation.LoadLevels:
					// Each level is a room of the zone; its settings are the room variables.
					Levels = sfxClient.RoomList.Where(r => !r.IsGame && r.Variables.ContainsKey(ReservedVariables.LEVEL_NAME)).Select(ToLevel).ToArray();
					EndOperation(task);
					if (LevelLoaded != null)
						LevelLoaded(this, EventArgs.Empty);
					return;
				case Operation.JoinLevel:
					sfxClient.Send(new JoinRoomRequest(((Level)args[0]).Name));
					return;
				case Operation.LeaveLevel:
					sfxClient.Send(new LeaveRoomRequest(((Level)args[0]).Name));
					return;
				case Operation.CreateGame:
				case Operation.QuickJoinGame:
					// The level name goes out as an extension command, but the task ends in
					// OnRoomJoin when the game room is joined, not in OnExtensionResponse.
					data.Put(ReservedVariables.LEVEL_NAME, ((Level)args[0]).Name);
					break;
				case Operation.JoinGame:
					// An optional second argument is passed as the room password.
					sfxClient.Send(new JoinRoomRequest((string)args[0], args.Length > 1 ? (string)args[1] : null));
					return;
				case Operation.LeaveGame:
					// InGame has already failed and ended the task when there is no current game,
					// so only a return is needed.
					if (!InGame(task))
						return;
					sfxClient.Send(new LeaveRoomRequest(CurrentGame.Name));
					// args[1] also asks to leave the level room; args[0] is the kicked flag read
					// when the exit arrives.
					if ((bool)args[1] && CurrentLevel != null)
						sfxClient.Send(new LeaveRoomRequest(CurrentLevel.Name));
					return;
				case Operation.Ready:
				case Operation.CancelReady:
				case Operation.Finish:
					if (!InGame(task))
						return;
					break;
				case Operation.SendData:
					if (!InGame(task))
						return;
					foreach (var pair in (Dictionary<string, object>)args[0])
						data.Put(pair.Key, pair.Value);
					// The recipients are the ids of the given players, or null when no player list
					// was passed. No reply is awaited, so the task ends here.
					sfxClient.Send(new ObjectMessageRequest(data, CurrentGame.Name, args.Length > 1 ? ((Player[])args[1]).Select(p => p.Id).ToArray() : null));
					EndOperation(task);
					return;
				case Operation.SendPublicMessage:
					if (!InGame(task))
						return;
					sfxClient.Send(new PublicMessageRequest((string)args[0], CurrentGame.Name));
					EndOperation(task);
					return;
				case Operation.SendPrivateMessage:
					// Private messages do not need a current game: args[0] is the recipient and
					// args[1] the text.
					sfxClient.Send(new PrivateMessageRequest((string)args[1], ((Player)args[0]).Id));
					EndOperation(task);
					return;
				case Operation.SettleGameResult:
					// The unboxing cast requires a boxed long; a boxed int throws here and
					// DoOperation fails the task with 20000.
					data.Put(RESULT_GAME_ID, (long)args[0]);
					break;
				case Operation.SavePlayerData:
					var player = (Player)args[0];
					data.Put(ReservedVariables.PLAYER_GAME_DISPLAY_NAME, player.GameDisplayName);
					data.Put(ReservedVariables.PLAYER_GAME_AVATAR, player.GameAvatar);
					data.Put(ReservedVariables.PLAYER_GAME_TITLE, player.GameTitle);
					break;
				case Operation.LoadGameStatisticsInfo:
					data.Put(ReservedVariables.PLAYER_AEUSER_ID, ((Player)args[0]).AEUserId);
					break;
				case Operation.SubmitUserLevel:
					data.Put(SUBMIT_LEVEL, (int)args[0]);
					data.Put(SUBMIT_TYPE, (int)args[1]);
					break;
				case Operation.LoadUserCountForLevels:
					data.Put(SUBMIT_TYPE, (int)args[0]);
					break;
			}
			// The rest are server commands named after the operation and answered with the same name.
			sfxClient.Send(new ExtensionRequest(task.Operation.ToString(), data));
		}

		private bool InGame(GameCenterTask task)
		{
			if (CurrentGame == null)
				Fail(task, 20011, String.Format(ExceptionTable.Messages[20011], task.Operation));
			return CurrentGame != null;
		}

		/// <summary>
		/// Ends a task that failed, raises its failure event and reports the error.
		/// </summary>
		private void Fail(GameCenterTask task, int code, string message, Exception ex = null)
		{
			// The task leaves the queue before any failure handler runs, so handlers see it gone
			// and can queue new tasks.
			EndOperation(task);
			var args = new GameCenterExceptionEventArgs(code, message, ex);
			switch (task.Operation)
			{
				case Operation.Connect:
					// A Connect failure falls through: it raises ConnectFailed, removes the
					// waiting Login, and then raises LoginFailed as well.
					isConnectFailed = true;
					if (ConnectFailed != null)
						ConnectFailed(this, args);
					goto case Operation.SocialLogin;
				case Operation.SocialLogin:
					// The waiting login cannot go on without a connection.
					lock (taskQueueLocker)
					{
						taskQueue.RemoveAll(t => t.Operation == Operation.Login);
					}
					goto case Operation.Login;
				case Operation.Login: Raise(LoginFailed, args); break;
				case Operation.JoinTheLobby: Raise(TheLobbyJoinFailed, args); break;
				case Operation.LoadLevels: Raise(LevelLoadFailed, args); break;
				case Operation.JoinLevel: Raise(LevelJoinFailed, args); break;
				case Operation.LeaveLevel: Raise(LevelLeaveFailed, args); break;
				case Operation.CreateGame: Raise(GameCreateFailed, args); break;
				case Operation.JoinGame:
				case Operation.QuickJoinGame: Raise(GameJoinFailed, args); break;
				case Operation.LeaveGame: Raise(GameLeaveFailed, args); break;
				case Operation.Ready: Raise(GameReadyFailed, args); break;
				case Operation.CancelReady: Raise(GameReadyCancelFailed, args); break;
				// Operations without a case here, such as Heartbeat or SendData, raise no failure
				// event; OnError below still reports them.
				case Operation.SettleGameResult: Raise(fx, args); break;
				case Operation.SavePlayerData: Raise(ga, args); break;
				case Operation.SubmitUserLevel: Raise(gc, args); break;
				case Operation.LoadUserCountForLevels: Raise(ge, args); break;
			}
			OnError(code, message, ex);
		}

		private void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
		{
			if (handler != null)
				handler(this, args);
		}

		private void Raise(EventHandler handler)
		{
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		/// <summary>
		/// Ends the task being carried out if it is the given operation.
		/// </summary>
		private GameCenterTask EndOperation(params Operation[] operations)
		{
			// A server event thus ends only the task it answers; for any other doing task, nothing
			// is ended and null is returned.
			var task = DoingTask();
			if (task == null || !operations.Contains(task.Operation))
				return null;
			EndOperation(task);
			return task;
		}

		#region SmartFox events

		private void OnConnection(BaseEvent e)
		{
			var task = DoingTask();
			// On success Connect is ended only if it is the doing task; on failure only a doing
			// Connect is failed.
			if ((bool)e.Params["success"])
			{
				EndOperation(Operation.Connect);
				Raise(Connected);
			}
			else if (task != null && task.Operation == Operation.Connect)
			{
				Fail(task, 20000, String.Format(ExceptionTable.Messages[20000], task.Operation, e.Params["errorMessage"]));
			}
		}

		private void OnConnectionLost(BaseEvent e)
		{
			// Every state field and the whole queue are cleared without Fail, so queued tasks
			// raise no failure events of their own; only ConnectionLost and error 20002 follow.
			isLogin = false;
			CurrentLevel = null;
			CurrentGame = null;
			otherPlayers.Clear();
			sfxClient = null;
			lock (taskQueueLocker)
			{
				taskQueue.Clear();
			}
			var args = new GameCenterExceptionEventArgs(20002, ExceptionTable.Messages[20002], null);
			Raise(ConnectionLost, args);
			OnError(20002, ExceptionTable.Messages[20002]);
		}

		private void OnConnectionRetry(BaseEvent e)
		{
			// isRetry stays true from a retry until the connection resumes.
			isRetry = true;
			Raise(ConnectionRetry);
		}

		private void OnConnectionResume(BaseEvent e)
		{
			isRetry = false;
			Raise(ConnectionResume);
		}

		/// <summary>
		/// Login and room join errors fail the task being carried out with the server's message.
		/// </summary>
		private void OnRequestError(BaseEvent e)
		{
			var task = DoingTask();
			// Whatever task is doing is failed, since these errors only answer a login or a room
			// join.
			if (task != null)
				Fail(task, 20000, String.Format(ExceptionTable.Messages[20000], task.Operation, e.Params["errorMessage"]));
		}

		private void OnLogin(BaseEvent e)
		{
			isLogin = true;
			// The device-name-only Self from SocialLogin is replaced by the player read from the
			// server's user variables.
			Self = ToPlayer((User)e.Params["user"]);
			EndOperation(Operation.Login);
			Raise(LoginSucceed, new PlayerEventArgs(Self));
		}

		private void OnLogout(BaseEvent e)
		{
			isLogin = false;
			CurrentLevel = null;
			CurrentGame = null;
			otherPlayers.Clear();
			sfxClient.Disconnect();
			sfxClient = null;
			EndOperation(Operation.SmartfoxLogout);
			// What was queued for the logged-in player can no longer be done; a new login stays queued.
			lock (taskQueueLocker)
			{
				// The SmartfoxLogout task was already ended above, and the session tasks Login,
				// SocialLogin and Connect are kept so a new login can proceed.
				taskQueue.RemoveAll(t => t.Operation != Operation.Login && t.Operation != Operation.SocialLogin && t.Operation != Operation.Connect);
			}
			Raise(LogoutSucceed);
		}

		private void OnRoomJoin(BaseEvent e)
		{
			var room = (Room)e.Params["room"];
			// A room join that answers none of these five operations is ignored.
			var task = EndOperation(Operation.JoinTheLobby, Operation.JoinLevel, Operation.CreateGame, Operation.JoinGame, Operation.QuickJoinGame);
			if (task == null)
				return;
			if (task.Operation == Operation.JoinTheLobby)
			{
				Raise(TheLobbyJoined);
			}
			else if (task.Operation == Operation.JoinLevel)
			{
				CurrentLevel = (Level)task.Args[0];
				Raise(LevelJoined);
			}
			else
			{
				// otherPlayers is filled before ToGame runs, because ToGame looks the owner up
				// among otherPlayers.
				otherPlayers = room.UserList.Where(u => u.Id != sfxClient.MySelf.Id).Select(ToPlayer).ToList();
				CurrentGame = ToGame(room);
				Raise(task.Operation == Operation.CreateGame ? GameCreated : GameJoined);
			}
		}

		private void OnUserEnterRoom(BaseEvent e)
		{
			var room = (Room)e.Params["room"];
			// Only entries into the current game room are tracked.
			if (CurrentGame != null && room.Name == CurrentGame.Name)
			{
				var player = ToPlayer((User)e.Params["user"]);
				otherPlayers.Add(player);
				Raise(PlayerJoined, new PlayerEventArgs(player));
			}
		}

		private void OnUserExitRoom(BaseEvent e)
		{
			var user = (User)e.Params["user"];
			var room = (Room)e.Params["room"];
			if (user.Id != sfxClient.MySelf.Id)
			{
				// Another player's exit is handled only if it is from the current game and the
				// player is known; the method returns afterward either way.
				var player = otherPlayers.Find(p => p.Id == user.Id);
				if (CurrentGame != null && room.Name == CurrentGame.Name && player != null)
				{
					otherPlayers.Remove(player);
					Raise(PlayerExited, new PlayerEventArgs(player));
				}
				return;
			}
			if (CurrentGame != null && room.Name == CurrentGame.Name)
			{
				CurrentGame = null;
				otherPlayers.Clear();
			}
			if (CurrentLevel != null && room.Name == CurrentLevel.Name)
				CurrentLevel = null;
			// Own exits then settle a waiting LeaveLevel or LeaveGame. Example: LeaveGame(false,
			// true) sends two leave requests; the game exit clears CurrentGame but CurrentLevel is
			// still set, so the task waits; the level exit clears it, ends the task, and raises
			// GameLeft and then LevelLeft.
			var task = DoingTask();
			if (task == null)
				return;
			if (task.Operation == Operation.LeaveLevel && room.Name == ((Level)task.Args[0]).Name)
			{
				EndOperation(task);
				Raise(LevelLeft);
			}
			else if (task.Operation == Operation.LeaveGame && CurrentGame == null && (!(bool)task.Args[1] || CurrentLevel == null))
			{
				// The first argument tells a kick (the server's count down ran out) from leaving by choice.
				EndOperation(task);
				Raise((bool)task.Args[0] ? BeKicked : GameLeft);
				if ((bool)task.Args[1])
					Raise(LevelLeft);
			}
		}

		private void OnUserVariablesUpdate(BaseEvent e)
		{
			var user = (User)e.Params["user"];
			var player = ToPlayer(user);
			if (user.Id == sfxClient.MySelf.Id)
			{
				// Own updates replace Self; updates for players outside otherPlayers are dropped
				// without an event.
				Self = player;
			}
			else
			{
				var index = otherPlayers.FindIndex(p => p.Id == user.Id);
				if (index < 0)
					return;
				otherPlayers[index] = player;
			}
			// The owner is swapped for the new player object so CurrentGame.Owner holds the
			// updated values.
			if (CurrentGame != null && CurrentGame.Owner != null && CurrentGame.Owner.Id == player.Id)
				CurrentGame.Owner = player;
			Raise(PlayerDataChanged, new PlayerEventArgs(player));
		}

		private void OnRoomVariablesUpdate(BaseEvent e)
		{
			var room = (Room)e.Params["room"];
			if (CurrentGame == null || room.Name != CurrentGame.Name)
				return;
			var game = ToGame(room);
			// ToGame finds the owner only as Self or among otherPlayers, so an owner it cannot
			// find gives null and raises no change.
			if (game.Owner != null && (CurrentGame.Owner == null || game.Owner.Id != CurrentGame.Owner.Id))
			{
				CurrentGame.Owner = game.Owner;
				Raise(OwnerChanged, new PlayerEventArgs(game.Owner));
			}
			if (game.State != CurrentGame.State)
			{
				CurrentGame.State = game.State;
				Raise(GameStateChanged, new GameStateEventArgs(game.State));
			}
		}

		private void OnMessage(BaseEvent e)
		{
			// The sender is resolved through FindPlayer, so an unknown sender still yields a
			// Player.
			Raise(MessageReceived, new MessageEventArgs(FindPlayer((User)e.Params["sender"]), (string)e.Params["message"], e.Type == SFSEvent.PRIVATE_MESSAGE));
		}

		private void OnObjectMessage(BaseEvent e)
		{
			var message = (SFSObject)e.Params["message"];
			Raise(GameDataReceived, new GameDataEventArgs(FindPlayer((User)e.Params["sender"]), message.GetKeys().ToDictionary(k => k, k => message.Get(k))));
		}

		private void OnExtensionResponse(BaseEvent e)
		{
			var command = (string)e.Params["cmd"];
			var data = (SFSObject)e.Params["params"];
			if (command == COMMAND_KICK_COUNT_DOWN)
			{
				// The remaining seconds are read from the "s" key of the command's data.
				Raise(KickCountDown, new CountDownEventArgs(data.Get<int>(COUNT_DOWN_SECONDS)));
				return;
			}
			if (command == COMMAND_KICK)
			{
				// Kick queues LeaveGame with kicked true and leaveLevel false, so BeKicked is
				// raised once the exit arrives.
				StartOperation(Operation.LeaveGame, true, false);
				return;
			}
			var task = DoingTask();
			// Replies whose command does not match the doing task's operation name are dropped.
			if (task == null || command != task.Operation.ToString())
				return;
			// An "e" key in the reply marks failure and carries the server's message.
			if (data.ContainsKey(ERROR))
			{
				Fail(task, 20000, String.Format(ExceptionTable.Messages[20000], task.Operation, data.Get<string>(ERROR)));
				return;
			}
			EndOperation(task);
			switch (task.Operation)
			{
				case Operation.Heartbeat:
					var now = DateTime.UtcNow;
					var latency = TimeSpan.FromTicks(now.Ticks - lastHeartbeatTime);
					var atomicTime = DateTimeOffset.FromUnixTimeMilliseconds(data.Get<long>(SERVER_TIME)).UtcDateTime;
					// The server time is Unix milliseconds. Offset = server time + half the round
					// trip − local now: a reply 200 ms after sending whose server time is 5.0 s
					// ahead of the send gives 5.0 + 0.1 − 0.2 = 4.9 s.
					TimespanToAtomicTime = atomicTime + TimeSpan.FromTicks(latency.Ticks / 2) - now;
					Raise(PingPong, new PingPongEventArgs(latency));
					break;
				case Operation.LoadUnhandledGameResult:
					foreach (var result in data.Get<SFSObject[]>(RESULTS))
						Raise(UnhandledGameResultHandler, new GameResultEventArgs(result.Get<long>(RESULT_GAME_ID), result.Get<int>(RESULT_RANK), result.Get<long>(RESULT_AMOUNT)));
					break;
				case Operation.SettleGameResult: Raise(fw); break;
				case Operation.SavePlayerData: Raise(fz); break;
				case Operation.LoadGameStatisticsInfo:
					var player = (Player)task.Args[0];
					player.GamesPlayed = data.Get<int>(PLAYER_GAMES_PLAYED);
					player.GamesWon = data.Get<int>(PLAYER_GAMES_WON);
					Raise(fy, new PlayerEventArgs(player));
					break;
				case Operation.SubmitUserLevel: Raise(gb); break;
				case Operation.LoadUserCountForLevels:
					// Each level's count is read under its level name; with no loaded Levels, the
					// loop does nothing and gd is still raised.
					foreach (var level in Levels ?? new Level[0])
						level.UserCount = data.Get<int>(level.Name);
					Raise(gd);
					break;
			}
		}

		#endregion

		private Player FindPlayer(User user)
		{
			// FindPlayer returns Self, a known other player, or a new Player built from the user's
			// variables.
			if (user.Id == sfxClient.MySelf.Id)
				return Self;
			return otherPlayers.Find(p => p.Id == user.Id) ?? ToPlayer(user);
		}

		private Player ToPlayer(User user)
		{
			var v = user.Variables;
			return new Player
			{
				Id = user.Id,
				AEUserId = v.Get<string>(ReservedVariables.PLAYER_AEUSER_ID),
				SocialDisplayName = v.Get<string>(ReservedVariables.PLAYER_SOCIAL_DISPLAY_NAME),
				SocialAvatar = v.Get<string>(ReservedVariables.PLAYER_SOCIAL_AVATAR),
				GameDisplayName = v.Get<string>(ReservedVariables.PLAYER_GAME_DISPLAY_NAME),
				GameAvatar = v.Get<string>(ReservedVariables.PLAYER_GAME_AVATAR),
				GameTitle = v.Get<string>(ReservedVariables.PLAYER_GAME_TITLE),
				Property = v.Get<long>(ReservedVariables.PLAYER_PROPERTY),
				IsReady = v.Get<bool>(PLAYER_IS_READY),
				IsAway = v.Get<bool>(PLAYER_IS_AWAY),
			};
		}

		private Level ToLevel(Room room)
		{
			var v = room.Variables;
			return new Level
			{
				Name = v.Get<string>(ReservedVariables.LEVEL_NAME),
				DisplayName = v.Get<string>(ReservedVariables.LEVEL_DISPLAY_NAME),
				IsFree = v.Get<bool>(ReservedVariables.LEVEL_IS_FREE),
				LowBounds = v.Get<long>(ReservedVariables.LEVEL_LOW_BOUNDS),
				HighBounds = v.Get<long>(ReservedVariables.LEVEL_HIGH_BOUNDS),
				Bet = v.Get<long>(ReservedVariables.LEVEL_BET),
				Tax = v.Get<long>(ReservedVariables.LEVEL_TAX),
			};
		}

		private Game ToGame(Room room)
		{
			var v = room.Variables;
			// The owner is stored as a user id and matched against Self's id and then against
			// otherPlayers.
			var owner = v.Get<int>(GAME_OWNER);
			return new Game
			{
				Name = room.Name,
				LowBounds = v.Get<long>(ReservedVariables.GAME_LOW_BOUNDS),
				HighBounds = v.Get<long>(ReservedVariables.GAME_HIGH_BOUNDS),
				Bet = v.Get<long>(ReservedVariables.GAME_BET),
				Tax = v.Get<long>(ReservedVariables.GAME_TAX),
				State = (GameState)v.Get<int>(GAME_STATE),
				Owner = owner == sfxClient.MySelf.Id ? Self : otherPlayers.Find(p => p.Id == owner),
			};
		}
	}
}
