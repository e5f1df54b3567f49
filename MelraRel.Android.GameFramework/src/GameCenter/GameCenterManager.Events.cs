/*
 * Declares the public events of the GameCenterManager component, grouped by level leaving, game
 * create/join/leave/ready, game state and data, players and messages. Each failure event carries
 * GameCenterExceptionEventArgs, while GameCreated, GameJoined and GameLeft use plain EventHandler
 * with no payload.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using MelraRel.Android.GameFramework.XNA.GameCenter.Models;
using MelraRel.Android.GameFramework.XNA.GameCenter;

namespace MelraRel.Android.GameFramework.GameCenter
{
    public partial class GameCenterManager : GameComponent
    {
        #region General
        /// <summary>
        /// Field-like events stay null until a handler subscribes, so raising any of these needs a
        /// null check first.
        /// </summary>
        public event EventHandler<GameCenterExceptionEventArgs> LevelLeaveFailed;
        #endregion

        #region GameCreate/Join
        public event EventHandler GameCreated;
        public event EventHandler<GameCenterExceptionEventArgs> GameCreateFailed;
        public event EventHandler GameJoined;
        public event EventHandler<GameCenterExceptionEventArgs> GameJoinFailed;
        public event EventHandler GameLeft;
        public event EventHandler<GameCenterExceptionEventArgs> GameLeaveFailed;
        public event EventHandler<GameCenterExceptionEventArgs> GameReadyFailed;
        public event EventHandler<GameCenterExceptionEventArgs> GameReadyCancelFailed;
        #endregion
        
        #region GameState/Data
        public event EventHandler<GameStateEventArgs> GameStateChanged;    
        public event EventHandler<GameDataEventArgs> GameDataReceived;
        #endregion

        #region Player
        public event EventHandler<PlayerEventArgs> OwnerChanged;
        public event EventHandler BeKicked;
        /// <summary>
        /// Unlike BeKicked, which has no payload, this event passes CountDownEventArgs.
        /// </summary>
        public event EventHandler<CountDownEventArgs> KickCountDown;
        public event EventHandler<PlayerEventArgs> PlayerJoined;
        public event EventHandler<PlayerEventArgs> PlayerExited;
        public event EventHandler<PlayerEventArgs> PlayerDataChanged;
        
        public event EventHandler<MessageEventArgs> MessageReceived;
        #endregion

        /// <summary>
        /// Declared as an event despite its name, so subscribers attach with += like the others.
        /// </summary>
        public event EventHandler<GameResultEventArgs> UnhandledGameResultHandler;
    }
}
