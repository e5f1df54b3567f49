/*
 * Data-contract record with string Order, Name, Des and Image plus a Goods list; every property is
 * a DataMember, so all five are serialized.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelraRel.Android.GameFramework.XNA.GameServiceModels
{
	[DataContract]
	public class Property
	{
		#region Public Properties

		[DataMember]
		public string Order { get; set; }

		[DataMember]
		public List<Goods> GoodsList { get; set; }

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public string Des { get; set; }

		[DataMember]
		public string Image { get; set; }
		#endregion
	}
}
