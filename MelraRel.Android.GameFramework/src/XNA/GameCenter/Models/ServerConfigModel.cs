/*
 * Describes server settings that can be loaded either as XML through XmlSerializer or through a
 * data-contract serializer. Each property carries attributes for both. In XML the root element is
 * ServerConfig, and the XML element names are the same as the property names.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace MelraRel.Android.GameFramework.XNA.GameCenter.Models
{
	[DataContract]
	[XmlRoot("ServerConfig")]
	public class ServerConfig
	{
		[DataMember]
		[XmlElement("HeartbeatInterval")]
		public int HeartbeatInterval { get; set; }

		[XmlElement("Timeout")]
		[DataMember]
		public int Timeout{ get; set; }

		/// <summary>
		/// In XML the list appears as a Servers element that wraps one Server element per entry.
		/// </summary>
		[XmlArray("Servers")]
		[DataMember]
		[XmlArrayItem("Server", typeof(Server))]
		public List<Server> Servers { get; set; }
	}

	/// <summary>
	/// Has no XmlRoot attribute, because it is only written as an item inside ServerConfig's
	/// Servers list.
	/// </summary>
	[DataContract]
	public class Server
	{
		[XmlElement("Name")]
		[DataMember]
		public string Name { get; set; }

		[XmlElement("Host")]
		[DataMember]
		public string Host { get; set; }

		[XmlElement("Port")]
		[DataMember]
		public int Port { get; set; }

		[XmlElement("Zone")]
		[DataMember]
		public string Zone { get; set; }

		[XmlElement("UseBlueBox")]
		[DataMember]
		public bool UseBlueBox { get; set; }

		[DataMember]
		[XmlElement("BlueBoxPort")]
		public int BlueBoxPort { get; set; }

		[DataMember]
		[XmlElement("BlueBoxPollingRate")]
		public int BlueBoxPollingRate { get; set; }
	}
}
