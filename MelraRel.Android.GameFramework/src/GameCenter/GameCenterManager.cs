/*
 * Declares the events and shared state of a GameComponent that holds a SmartFox client.
 * Connection, login, lobby and level outcomes are exposed as events: success events are plain
 * EventHandler, while failure and connection-loss events carry GameCenterExceptionEventArgs. The
 * fields hold a static instance slot, a state manager, heartbeat timing, the list of other
 * players, connection flags and a task queue.
 */
using System;
using System.Collections.Generic;

using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using MelraRel.Android.GameFramework.XNA.GameCenter.Models;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace MelraRel.Android.GameFramework.GameCenter
{
    public partial class GameCenterManager : GameComponent
    {
        // Const
        private const string GAMECENTER_DIRECTORY = "__AEGameCenter";
        private const string GAMECENTER_CONFIG_KEY = "ServerConfig";
        private const string LOG_MODULE = "GameCenter";

        // Events
        public event EventHandler<GameCenterExceptionEventArgs> ErrorHandler;
        public event EventHandler Connected;
        public event EventHandler<GameCenterExceptionEventArgs> ConnectFailed;
        public event EventHandler<GameCenterExceptionEventArgs> ConnectionLost;
        public event EventHandler ConnectionRetry;
        public event EventHandler ConnectionResume;
        public event EventHandler<PingPongEventArgs> PingPong;
        /// <summary>
        /// Login success passes the player through PlayerEventArgs, unlike the other success
        /// events, which carry no data.
        /// </summary>
        public event EventHandler<PlayerEventArgs> LoginSucceed;
        public event EventHandler<GameCenterExceptionEventArgs> LoginFailed;
        public event EventHandler LogoutSucceed;
        public event EventHandler TheLobbyJoined;
        public event EventHandler<GameCenterExceptionEventArgs> TheLobbyJoinFailed;
        public event EventHandler LevelLoaded;
        public event EventHandler<GameCenterExceptionEventArgs> LevelLoadFailed;
        public event EventHandler LevelJoined;
        public event EventHandler<GameCenterExceptionEventArgs> LevelJoinFailed;
        public event EventHandler LevelLeft;

        // Singleton
        private static GameCenterManager instance;

        // State manager
        StateManager stateManager;

        // SmartFox client
        SmartFox sfxClient;

        /// <summary>
        /// The heartbeat is tracked in two forms: elapsed time as a TimeSpan, and the last beat
        /// time as a 64-bit integer.
        /// </summary>
        TimeSpan heartbeatElapsedTime;
        Int64 lastHeartbeatTime;

        // List of other player
        List<Player> otherPlayers;

        /// <summary>
        /// Volatile, so a write to these flags on one thread is seen by reads on another without a
        /// lock.
        /// </summary>
        volatile bool isLogin;
        volatile bool isRetry;

        volatile bool isConnectFailed;

        // Task queue.
        List<GameCenterTask> taskQueue;
        String lastOutputOperation;
    }
}
