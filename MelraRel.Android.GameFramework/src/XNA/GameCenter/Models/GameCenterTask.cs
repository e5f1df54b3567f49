/*
 * Holds one pending operation with its id and arguments; the constructor leaves IsDoing false and
 * Ticks zero for callers to update.
 */
using System;
using System.Timers;

namespace MelraRel.Android.GameFramework.XNA.GameCenter.Models
{
public class GameCenterTask
	{
		public String Id { get; set; }
		public Operation Operation { get; set; }
		public object[] Args { get; set; }
		public bool IsDoing { get; set; }
		public long Ticks { get; set; }

		public GameCenterTask(string id, Operation operation, object[] args)
		{
			this.Id = id;
			this.Operation = operation;
			this.Args = args;
		}
	}
}
