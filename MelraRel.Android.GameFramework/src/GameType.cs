/*
 * Defines a serializable record of one game result (mode, nickname, score, timestamp) and a struct
 * that describes a game mode. The GameData constructor stamps the current time and sets the
 * default mode. Through its KnownType attribute, data-contract serializers call GetKnownType,
 * which gathers every GameData subclass in the main assembly so derived results can round-trip.
 * GameMode's constructors chain down to the three-argument one, and longer overloads then
 * overwrite order and score format.
 */
using System;
using Newtonsoft.Json;
using System.Xml.Serialization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace MelraRel.Android.GameFramework
{
	[DataContract]
	[KnownType ("GetKnownType")]
	public class GameData
	{
		public GameData ()
		{
			// Whole seconds since 1 Jan 2000 on the local clock, truncated by the cast; for
			// example, 1.5 days after that date gives 129600.
			Timestamp = (long)DateTime.Now.Subtract (new DateTime (2000, 1, 1)).TotalSeconds;
			Mode = GameMode.Default;
		}

		[DataMember]
		public GameMode Mode { get; set; }

		[DataMember]
		public string Nickname { get; set; }

		/// <summary>
		/// Excluded from serialization and settable only inside this assembly, so a deserialized
		/// result has rank 0.
		/// </summary>
		[IgnoreDataMember]
		public int Rank { get; internal set; }

		[DataMember]
		public double Score { get; set; }

		[DataMember]
		public long Timestamp { get; set; }

		public static Type[] GetKnownType ()
		{
			// Without a main assembly no extra types are offered, and only GameData itself is
			// known to the serializer.
			if (EnvironmentInformation.MainAssembly != null) {
				return EnvironmentInformation.MainAssembly.GetTypes ()
					.Where (t => t.IsSubclassOf (typeof(GameData)))
					.ToArray ();
			} else {
				return new Type[]{ };
			}
		}

	}

	[DataContract]
	public struct GameMode
	{
		public static GameMode Default {
			get {
				// A fresh value on each call: mode 0, with "Classic" as both name and display
				// name, DESC order and INT format.
				return new GameMode (0, "Classic");
			}
		}

		private int modeNo;

		[DataMember]
		public int ModeNo {
			get { return modeNo; }
			set { modeNo = value; }
		}

		private string modeName;

		[DataMember]
		public string ModeName {
			get { return modeName; }
			set { modeName = value; }
		}

		private string displayName;

		[DataMember]
		public string DisplayName {
			get { return displayName; }
			set { displayName = value; }
		}

		private Order order;

		[DataMember]
		public Order Order {
			get { return order; }
			set { order = value; }
		}

		private ScoreFormat scoreFormat;

		[DataMember]
		public ScoreFormat ScoreFormat {
			get { return scoreFormat; }
			set { scoreFormat = value; }
		}

		/// <summary>
		/// The display name defaults to modeName.
		/// </summary>
		public GameMode (int modeNo, string modeName)
			: this (modeNo, modeName, modeName)
		{
		}

		/// <summary>
		/// Every other constructor ends here, so each mode starts with DESC order and INT format
		/// before any overload replaces them.
		/// </summary>
		public GameMode (int modeNo, string modeName, string displayName)
		{
			this.modeNo = modeNo;
			this.modeName = modeName;
			this.displayName = displayName;
			this.order = Order.DESC;
			this.scoreFormat = ScoreFormat.INT;
		}

		public GameMode (int modeNo, string modeName, Order order)
			: this (modeNo, modeName)
		{
			this.Order = order;
		}

		public GameMode (int modeNo, string modeName, string displayName, Order order)
			: this (modeNo, modeName, displayName)
		{
			this.Order = order;
		}

		public GameMode (int modeNo, string modeName, Order order, ScoreFormat scoreFormat)
			: this (modeNo, modeName, order)
		{
			this.ScoreFormat = scoreFormat;
		}

		public GameMode (int modeNo, string modeName, string displayName, Order order, ScoreFormat scoreFormat)
			: this (modeNo, modeName, displayName, order)
		{
			this.ScoreFormat = scoreFormat;
		}
	}


}
