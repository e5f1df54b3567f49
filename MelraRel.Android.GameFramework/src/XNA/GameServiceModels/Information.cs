/*
 * Data-contract record with int id and nextid plus string type, sender, bookmark, message,
 * read-state and time fields, all of them DataMembers.
 */
using System.Runtime.Serialization;

namespace MelraRel.Android.GameFramework.XNA.GameServiceModels
{
    [DataContract]
    public class Information
    {
	[DataMember]
	public int id { get; set; }

	[DataMember]
	public string type { get; set; }

	[DataMember]
	public string from { get; set; }

	[DataMember]
	public string fromid { get; set; }

	[DataMember]
	public string bookmark { get; set; }

	[DataMember]
	public string message { get; set; }

	/// <summary>
	/// Held as a string, not a bool.
	/// </summary>
	[DataMember]
	public string isread { get; set; }

	[DataMember]
	public string time { get; set; }

	[DataMember]
	public int nextid { get; set; }
    }
}
