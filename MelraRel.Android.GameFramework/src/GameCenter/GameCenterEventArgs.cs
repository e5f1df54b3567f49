/*
 * Event payloads that GameCenterManager raises; each is set once through its constructor and is
 * read-only afterwards.
 */
using System;
using System.Collections.Generic;
using MelraRel.Android.GameFramework.XNA.GameCenter.Models;

namespace MelraRel.Android.GameFramework.GameCenter
{
	public class GameCenterExceptionEventArgs : ExceptionEventArgs
	{
		public int Code { get; private set; }

		/// <summary>
		/// The message and inner exception are wrapped in a new Exception for the base class, and
		/// the numeric code is kept apart, as 20002 for a lost connection.
		/// </summary>
		public GameCenterExceptionEventArgs(int code, string message, Exception innerException)
			: base(new Exception(message, innerException))
		{
			Code = code;
		}
	}

	public class PlayerEventArgs : EventArgs
	{
		public Player Player { get; private set; }
		public PlayerEventArgs(Player player) { Player = player; }
	}

	public class PingPongEventArgs : EventArgs
	{
		/// <summary>
		/// The heartbeat round trip, from sending the command to receiving its reply.
		/// </summary>
		public TimeSpan Latency { get; private set; }
		public PingPongEventArgs(TimeSpan latency) { Latency = latency; }
	}

	public class GameStateEventArgs : EventArgs
	{
		public GameState State { get; private set; }
		public GameStateEventArgs(GameState state) { State = state; }
	}

	public class GameDataEventArgs : EventArgs
	{
		public Player Sender { get; private set; }
		/// <summary>
		/// Every key of the received object message, paired with its value.
		/// </summary>
		public Dictionary<string, object> Data { get; private set; }
		public GameDataEventArgs(Player sender, Dictionary<string, object> data) { Sender = sender; Data = data; }
	}

	public class CountDownEventArgs : EventArgs
	{
		public int Seconds { get; private set; }
		public CountDownEventArgs(int seconds) { Seconds = seconds; }
	}

	public class MessageEventArgs : EventArgs
	{
		public Player Sender { get; private set; }
		public string Message { get; private set; }
		public bool IsPrivate { get; private set; }
		public MessageEventArgs(Player sender, string message, bool isPrivate) { Sender = sender; Message = message; IsPrivate = isPrivate; }
	}

	public class GameResultEventArgs : EventArgs
	{
		public long GameId { get; private set; }
		public int Rank { get; private set; }
		/// <summary>
		/// GameId, Rank and Amount come from one entry of the LoadUnhandledGameResult reply.
		/// </summary>
		public long Amount { get; private set; }
		public GameResultEventArgs(long gameId, int rank, long amount) { GameId = gameId; Rank = rank; Amount = amount; }
	}
}
