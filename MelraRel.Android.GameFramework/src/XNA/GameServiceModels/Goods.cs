/*
 * Data-contract pair of an int Id and a double Amount, both marked DataMember so both are
 * serialized.
 */
using System.Runtime.Serialization;

namespace MelraRel.Android.GameFramework.XNA.GameServiceModels
{
	[DataContract]
	public class Goods
	{
		#region Public Properties

		[DataMember]
		public int Id { get; set; }

		[DataMember]
		public double Amount { get; set; }
		#endregion
	}
}
