/*
 * Exposes the public requests of a game component that talks to a SmartFox server. Most requests
 * first check `isLogin`. If logged in, they queue a named `Operation` and its arguments through
 * `StartOperation`; otherwise they report error 20100 through `OnError`, with the operation name
 * formatted into the message. Several requests also skip queuing while the same operation is
 * already pending, checked with `HasOperation`. `Update` drives the queued operations every frame,
 * runs a heartbeat timer and pumps the SmartFox client's events. `Initialize` builds the state
 * manager, player list and task queue and then calls `LoadConfig`, so it has to run before
 * requests or updates are issued.
 */
using System;
using System.IO.Compression;
using System.Collections.Generic;
using MelraRel.Android.GameFramework.XNA.GameCenter.Models;
using Microsoft.Xna.Framework;
using Newtonsoft.Json;
using Sfs2X;
using Sfs2X.Entities.Data;
using Sfs2X.Core;
using Level = MelraRel.Android.GameFramework.XNA.GameCenter.Models.Level;
using Game = MelraRel.Android.GameFramework.XNA.GameCenter.Models.Game;
using SFSRoom=Sfs2X.Entities.Room;

namespace MelraRel.Android.GameFramework.GameCenter
{
	public partial class GameCenterManager : GameComponent
	{
		/// <summary>
		/// 遊戲結果結算完成事件
		/// </summary>
		public event EventHandler GameResultSettled
		{
			// Subscribers are kept in the private delegate field `fw`, so the event is raised
			// wherever that field is invoked. Each event below follows the same pattern with its
			// own field.
			add { fw += value; }
			remove { fw -= value; }
		}

		/// <summary>
		/// 遊戲結果結算失敗
		/// </summary>
		public event EventHandler<GameCenterExceptionEventArgs> GameResultSettleFailed
		{
			add { fx += value; }
			remove { fx -= value; }
		}

		/// <summary>
		/// 遊戲統計資料取得事件
		/// </summary>
		public event EventHandler<PlayerEventArgs> GameStatisticsInfoLoaded
		{
			add { fy += value; }
			remove { fy -= value; }
		}

		/// <summary>
		/// 儲存玩家資料事件
		/// </summary>
		public event EventHandler PlayerDataSaved
		{
			add { fz += value; }
			remove { fz -= value; }
		}

		/// <summary>
		/// 儲存玩家資料失敗事件
		/// </summary>
		public event EventHandler<GameCenterExceptionEventArgs> PlayerDataSaveFailed
		{
			add { ga += value; }
			remove { ga -= value; }
		}

		/// <summary>
		/// 遊戲已提交關卡事件
		/// </summary>
		public event EventHandler UserLevelSubmitted
		{
			add { gb += value; }
			remove { gb -= value; }
		}

		/// <summary>
		/// 發生提交關卡錯誤事件
		/// </summary>
		public event EventHandler<GameCenterExceptionEventArgs> UserLevelSubmitFailed
		{
			add { gc += value; }
			remove { gc -= value; }
		}

		/// <summary>
		/// 各關卡玩家數量事件
		/// </summary>
		public event EventHandler UserCountForLevelLoaded
		{
			add { gd += value; }
			remove { gd -= value; }
		}

		/// <summary>
		/// 各關卡玩家數量錯誤事件
		/// </summary>
		public event EventHandler<GameCenterExceptionEventArgs> UserCountForLevelLoadFailed
		{
			add { ge += value; }
			remove { ge -= value; }
		}

		private object taskQueueLocker = new object();

		/// <summary>
		/// Returns the first `GameCenterManager` ever constructed, because the constructor stores
		/// itself only when `instance` is still null.
		/// </summary>
		public static GameCenterManager Current
		{
			get { return instance; }
		}

		public ServerConfig ServerConfig { get; private set; }
		public Server CurrentServer { get; private set; }


		/// <summary>
		/// 使用GameCenter流程取得玩家資料
		/// </summary>
		public Player Self { get; private set; }
		

		/// <summary>
		/// 取得其他玩家
		/// </summary>
		public Player[] OtherPlayers { get { return otherPlayers.ToArray(); } }
		
		/// <summary>
		/// 取得GameCenter所定義關卡
		/// </summary>
		public Level[] Levels { get; private set; }

		/// <summary>
		/// 取得目前關卡
		/// </summary>
		public Level CurrentLevel { get; private set; }

		/// <summary>
		/// 取得目前遊戲
		/// </summary>
		public Game CurrentGame { get; private set; }
		
		/// <summary>
		/// 是否已登入Smartfox
		/// </summary>
		public bool IsLogin { get { return isLogin; } }

		/// <summary>
		/// 是否為重試
		/// </summary>
		public bool IsRetry { get { return isRetry; } }

		/// <summary>
		/// 取得原子時間與本機時間偏移Timespan
		/// </summary>
		public TimeSpan TimespanToAtomicTime { get; private set; }

		internal GameCenterManager(Microsoft.Xna.Framework.Game context)
			: base(context)
		{
			// A later construction does not replace the existing singleton, so `Current` keeps
			// pointing at the first manager.
			if (instance == null)
			{
				instance = this;
			}
		}

		public override void Initialize()
		{
			// New collections are created on each `Initialize`, so any previously queued tasks or
			// known players are dropped.
			stateManager = new StateManager(GAMECENTER_DIRECTORY);
			otherPlayers = new List<Player>();
			taskQueue = new List<GameCenterTask>();

			LoadConfig();
			
			base.Initialize();
		}

		/// <summary>
		/// Queued operations are advanced first, then the heartbeat timer, then pending client
		/// events, all once per frame.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			DoOperation();

			// The heartbeat clock only advances while no `Heartbeat` operation is pending, so time
			// spent waiting on one does not count toward the next.
			if (!HasOperation(Operation.Heartbeat))
			{
				heartbeatElapsedTime += gameTime.ElapsedGameTime;
				if (heartbeatElapsedTime >= TimeSpan.FromMilliseconds(ServerConfig.HeartbeatInterval))
				{
					// Subtracting the interval instead of resetting to zero carries the overshoot
					// forward. For example, with a 5000 ms interval and an accumulated 5016 ms, 16
					// ms remains. At most one heartbeat starts per frame, even if several
					// intervals have passed.
					this.heartbeatElapsedTime -= TimeSpan.FromMilliseconds(ServerConfig.HeartbeatInterval);
					Heartbeat();
				}
			}

			// `sfxClient` may not exist yet before a connection is made, so event processing is
			// skipped until it does.
			if (sfxClient != null)
			{
				sfxClient.ProcessEvents(gameTime.ElapsedGameTime);
			}

			base.Update(gameTime);
		}

		/// <summary>
		/// Sends an `Activated` extension request with an empty `SFSObject`, but only while logged
		/// in; otherwise the call does nothing.
		/// </summary>
		internal void OnActivated(EventArgs args)
		{
			//遊戲重啟消息
			if (isLogin)
				sfxClient.Send(new Sfs2X.Requests.ExtensionRequest("Activated", new SFSObject()));
		}

		/// <summary>
		/// Sends a `Deactivated` extension request with an empty payload, but only while logged in.
		/// </summary>
		internal void OnDeactivated(EventArgs args)
		{
			//遊戲關閉消息
			if (isLogin)
				sfxClient.Send(new Sfs2X.Requests.ExtensionRequest("Deactivated", new SFSObject()));
		}

		/// <summary>
		/// 使用Config中定義的預設端點連接Smartfox
		/// </summary>
		public void Login()
		{
			// Uses the first configured server, so `ServerConfig.Servers` must hold at least one
			// entry.
			Login(ServerConfig.Servers[0]);
		}

		/// <summary>
		/// 透過指定的端點連接Smartfox
		/// </summary>
		/// <param name="server"></param>
		public void Login(Server server)
		{
			// A second `Login` while one is pending is ignored, so `CurrentServer` is not switched
			// mid-login.
			if (!HasOperation(Operation.Login))
			{
				this.CurrentServer = server;
				// Clears the connect-failure flag so the new attempt starts from a clean state.
				isConnectFailed = false;
				
				StartOperation(Operation.Login);
				// Without a known `Self`, a social login is queued first to obtain the player;
				// with one, the code connects directly. The `Login` operation is queued in both
				// cases.
				if (Self == null)
				{
					StartOperation(Operation.SocialLogin);
				}
				else
				{
					StartOperation(Operation.Connect);
				}
			}
		}

		/// <summary>
		/// 登出Smartfox
		/// </summary>
		public void Logout()
		{
			// Repeated logout requests collapse into a single pending `SmartfoxLogout` operation.
			if (!HasOperation(Operation.SmartfoxLogout))
			{
				StartOperation(Operation.SmartfoxLogout);
			}
		}

		/// <summary>
		/// 請求進入大廳
		/// </summary>
		public void JoinTheLobby()
		{
			// Joining the lobby requires login, and a duplicate request is ignored while one is
			// pending.
			if (isLogin)
			{
				if (!HasOperation(Operation.JoinTheLobby))
				{
					StartOperation(Operation.JoinTheLobby);
				}
			}
			else
			{
				// Error 20100 is formatted with the operation name. The same code and pattern are
				// used by every request below that needs a login.
				OnError(20100, String.Format(ExceptionTable.Messages[20100], Operation.JoinTheLobby));
			}
		}

		/// <summary>
		/// 取得目前關卡列表
		/// </summary>
		public void LoadLevels()
		{
			if (isLogin)
			{
				if (!HasOperation(Operation.LoadLevels))
				{
					StartOperation(Operation.LoadLevels);
				}
			}
			else
			{
				OnError(20100, String.Format(ExceptionTable.Messages[20100], Operation.LoadLevels));
			}
		}

		/// <summary>
		/// 進入指定關卡
		/// </summary>
		/// <param name="level"></param>
		public void JoinLevel(Level level)
		{
			if (isLogin)
			{
				// There is no pending check here, so each call queues another `JoinLevel`
				// operation.
				StartOperation(Operation.JoinLevel, level);
			}
			else
			{
				OnError(20100, String.Format(ExceptionTable.Messages[20100], Operation.JoinLevel));
			}
		}

		/// <summary>
		/// 離開指定關卡
		/// </summary>
		/// <param name="level"></param>
		public void LeaveLevel(Level level)
		{
			if (isLogin)
			{
				StartOperation(Operation.LeaveLevel, level);
			}
			else
			{
				OnError(20100, String.Format(ExceptionTable.Messages[20100], Operation.LeaveLevel));
			}
		}

		/// <summary>
		/// 依照Level限制，建立可供其他玩家加入的遊戲房間
		/// </summary>
		/// <param name="level"></param>
		public void CreateGame(Level level)
		{
			// The null check comes before the login check, so a null level reports 20007 even when
			// logged out.
			if (level != null)
			{
				if (isLogin)
				{
					// If `VerifyUser` rejects the level, nothing is queued here.
					if (VerifyUser(level))
					{
						StartOperation(Operation.CreateGame, level);
					}
				}
				else
				{
					OnError(20100, String.Format(ExceptionTable.Messages[20100], Operation.CreateGame));
				}
			}
			else
			{
				// Error 20007 carries a `NullReferenceException` naming the level as its inner
				// exception.
				OnError(20007, ExceptionTable.Messages[20007], new NullReferenceException("Level"));
			}
		}

		/// <summary>
		/// 透過遊戲名稱加入遊戲房間
		/// </summary>
		/// <param name="name"></param>
		public void JoinGame(string name)
		{
			if (isLogin)
			{
				StartOperation(Operation.JoinGame, name);
			}
			else
			{
				OnError(20100, String.Format(ExceptionTable.Messages[20100], Operation.JoinGame));
			}
		}

		/// <summary>
		/// 透過遊戲名稱加入遊戲房間
		/// </summary>
		/// <param name="name"></param>
		/// <param name="password"></param>
		public void JoinGame(string name, string password)
		{
			if (isLogin)
			{
				StartOperation(Operation.JoinGame, name, password);
			}
			else
			{
				OnError(20100, String.Format(ExceptionTable.Messages[20100], Operation.JoinGame));
			}
		}

		/// <summary>
		/// 加入指定遊戲房間
		/// </summary>
		/// <param name="game"></param>
		public void JoinGame(Game game)
		{
			// Delegates by name only, so `game` must not be null.
			JoinGame(game.Name);
		}
		
		/// <summary>
		/// 加入指定遊戲房間
		/// </summary>
		/// <param name="game"></param>
		/// <param name="password"></param>
		public void JoinGame(Game game, string password)
		{
			JoinGame(game.Name, password);
		}

		/// <summary>
		/// 請求快速進入指定關卡遊戲
		/// </summary>
		/// <param name="level"></param>
		public void QuickJoinGame(Level level)
		{
			if (level != null)
			{
				if (isLogin)
				{
					// Free levels skip verification; a non-free level is queued only if
					// `VerifyUser` accepts it.
					if (level.IsFree || (!level.IsFree && VerifyUser(level)))
					{
						StartOperation(Operation.QuickJoinGame, level);
					}
				}
				else
				{
					OnError(20100, String.Format(ExceptionTable.Messages[20100], Operation.QuickJoinGame));
				}
			}
			else
			{
				// A null level reports code 20008 here, distinct from `CreateGame`'s 20007.
				OnError(20008, ExceptionTable.Messages[20008], new NullReferenceException("Level"));
			}
		}

		/// <summary>
		/// 離開遊戲(不包含離開關卡)
		/// </summary>
		public void LeaveGame()
		{
			// Equivalent to `LeaveGame(false)`, so the player stays in the current level.
			LeaveGame(false);
		}

		/// <summary>
		/// 離開遊戲或關卡(含房內與大廳)
		/// </summary>
		/// <param name="leaveLevel">true:離開遊戲與離開關卡  false:離開遊戲</param>
		public void LeaveGame(bool leaveLevel)
		{
			if (isLogin)
			{
				// The operation receives a fixed `false` followed by the caller's `leaveLevel`
				// flag.
				StartOperation(Operation.LeaveGame, false, leaveLevel);
			}
			else
			{
				OnError(20100, String.Format(ExceptionTable.Messages[20100], Operation.LeaveGame));
			}
		}

		/// <summary>
		/// 設定自己為遊戲準備狀態
		/// </summary>
		public void Ready()
		{
			if (isLogin)
			{
				if (!HasOperation(Operation.Ready))
				{
					StartOperation(Operation.Ready);
				}
			}
			else
			{
				OnError(20100, String.Format(ExceptionTable.Messages[20100], Operation.Ready));
			}
		}

		/// <summary>
		/// 取消自己的遊戲準備狀態
		/// </summary>
		public void CancelReady()
		{
			if (isLogin)
			{
				if (!HasOperation(Operation.CancelReady))
				{
					StartOperation(Operation.CancelReady);
				}
			}
			else
			{
				OnError(20100, String.Format(ExceptionTable.Messages[20100], Operation.CancelReady));
			}
		}

		/// <summary>
		/// 傳送資料給遊戲房間內的其他玩家
		/// </summary>
		/// <param name="data"></param>
		public void SendData(Dictionary<string, object> data)
		{
			if (isLogin)
			{
				StartOperation(Operation.SendData, data);
			}
			else
			{
				OnError(20100, String.Format(ExceptionTable.Messages[20100], Operation.SendData));
			}
		}

		/// <summary>
		/// 傳送資料給指定的遊戲房間內其他玩家
		/// </summary>
		/// <param name="data"></param>
		/// <param name="players">傳送對象</param>
		public void SendData(Dictionary<string, object> data, params Player[] players)
		{
			if (isLogin)
			{
				// With `params`, a call naming no players passes an empty array, so this overload
				// is still chosen when `players` is given explicitly, even if empty.
				StartOperation(Operation.SendData, data, players);
			}
			else
			{
				OnError(20100, String.Format(ExceptionTable.Messages[20100], Operation.SendData));
			}
		}

		/// <summary>
		/// 傳送公開訊息給遊戲房間內的其他玩法
		/// </summary>
		/// <param name="message"></param>
		public void SendPublicMessage(string message)
		{
			if (isLogin)
			{
				StartOperation(Operation.SendPublicMessage, message);
			}
			else
			{
				OnError(20100, String.Format(ExceptionTable.Messages[20100], Operation.SendPublicMessage));
			}
		}

		/// <summary>
		/// 傳送私人訊息給遊戲房間內的指定玩家
		/// </summary>
		/// <param name="target">傳送對象</param>
		/// <param name="message"></param>
		public void SendPrivateMessage(Player target, string message)
		{
			if (isLogin)
			{
				// The target player and the message are queued together as the operation's two
				// arguments.
				StartOperation(Operation.SendPrivateMessage, target, message);
			}
			else
			{
				OnError(20100, String.Format(ExceptionTable.Messages[20100], Operation.SendPrivateMessage));
			}
		}

		/// <summary>
		/// 傳送遊戲結束
		/// </summary>
		public void Finished()
		{
			if (isLogin)
			{
				// Duplicate finish requests are dropped while one is pending.
				if (!HasOperation(Operation.Finish))
				{
					StartOperation(Operation.Finish);
				}
			}
			else
			{
				OnError(20100, String.Format(ExceptionTable.Messages[20100], Operation.Finish));
			}
		}

		/// <summary>
		/// Queues a load of unhandled game results, once at a time while logged in.
		/// </summary>
		public void UnhandledGameResult()
		{
			if (isLogin)
			{
				if (!HasOperation(Operation.LoadUnhandledGameResult))
				{
					StartOperation(Operation.LoadUnhandledGameResult);
				}
			}
			else
			{
				OnError(20100, String.Format(ExceptionTable.Messages[20100], Operation.LoadUnhandledGameResult));
			}
		}

		public void SettleGameResult(long gameId)
		{
			if (isLogin)
			{
				// There is no pending check, so different game ids can each be queued for
				// settlement.
				StartOperation(Operation.SettleGameResult, gameId);
			}
			else
			{
				OnError(20100, String.Format(ExceptionTable.Messages[20100], Operation.SettleGameResult));
			}
		}

		public void SavePlayerData(Player player)
		{
			if (isLogin)
			{
				// Queues the given player for saving. There is no duplicate check, so each call
				// queues another save.
				StartOperation(Operation.SavePlayerData, player);
			}
			else
			{
				OnError(20100, String.Format(ExceptionTable.Messages[20100], Operation.SavePlayerData));
			}
			
		}

		public void LoadGameStatisticsInfo(Player player)
		{
			if (isLogin)
			{
				// Queues a statistics request for the given player on every call while logged in.
				StartOperation(Operation.LoadGameStatisticsInfo, player);
			}
			else
			{
				OnError(20100, String.Format(ExceptionTable.Messages[20100], Operation.LoadGameStatisticsInfo));
			}
		}

		/// <summary>
		/// 提交遊戲最高關卡到GameCenter排行榜
		/// </summary>
		/// <param name="level"></param>
		public void SubmitUserLevel(int level)
		{
			if (isLogin)
			{
				// When no type is given, -1 is passed as the game type.
				StartOperation(Operation.SubmitUserLevel, level, -1);
			}
			else
			{
				OnError(20100, String.Format(ExceptionTable.Messages[20100], Operation.SubmitUserLevel));
			}
		}
		
		/// <summary>
		/// 提交遊戲最高關卡到GameCenter排行榜
		/// </summary>
		/// <param name="level"></param>
		/// <param name="type">遊戲類型</param>
		public void SubmitUserLevel(int level, int type)
		{
			if (isLogin)
			{
				StartOperation(Operation.SubmitUserLevel, level, type);
			}
			else
			{
				OnError(20100, String.Format(ExceptionTable.Messages[20100], Operation.SubmitUserLevel));
			}
		}

		/// <summary>
		/// 計算玩家在各關卡的人數
		/// </summary>
		public void LoadUserCountForLevels()
		{
			if (isLogin)
			{
				// When no type is given, -1 is passed as the game type, matching the
				// `SubmitUserLevel` default.
				StartOperation(Operation.LoadUserCountForLevels, -1);
			}
			else
			{
				OnError(20100, String.Format(ExceptionTable.Messages[20100], Operation.LoadUserCountForLevels));
			}
		}

		public void LoadUserCountForLevels(int type)
		{
			if (isLogin)
			{
				// Passes the caller's type unchanged. Requests are not de-duplicated, so each call
				// queues one operation.
				StartOperation(Operation.LoadUserCountForLevels, type);
			}
			else
			{
				OnError(20100, String.Format(ExceptionTable.Messages[20100], Operation.LoadUserCountForLevels));
			}
		}
	}
}
