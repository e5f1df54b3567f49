/*
 * Serializable form of a user: DataContract marks the class and DataMember marks every property
 * but the last five. DataContractSerializer therefore writes ids, per-network strings, profile
 * text, flags, old ids and error fields, while selection, search, list position, userType and
 * online state live only in memory.
 */
using System.Runtime.Serialization;

namespace MelraRel.Android.GameFramework.XNA.GameServiceModels
{
    [DataContract]
    public class UserForSave
    {
	[DataMember]
	public string Id
	{
            get;
            set;
	}

	[DataMember]
	public string facebookId
	{
            get;
            set;
	}

	/// <summary>
	/// One string per social network, from facebook through twitter, kept apart from facebookId
	/// above.
	/// </summary>
	[DataMember]
	public string facebook
	{
            get;
            set;
	}

	[DataMember]
	public string sina
	{
            get;
            set;
	}

	[DataMember]
	public string renren
	{
            get;
            set;
	}

	[DataMember]
	public string qq
	{
            get;
            set;
	}

	[DataMember]
	public string twitter
	{
            get;
            set;
	}

	[DataMember]
	public string Name
	{
            get;
            set;
	}

	[DataMember]
	public string DisplayName
	{
            get;
            set;
	}

	[DataMember]
	public string Icon
	{
            get;
            set;
	}

	[DataMember]
	public string msg
	{
            get;
            set;
	}

	[DataMember]
	public string Chips
	{
            get;
            set;
	}

	[DataMember]
	public bool invited
	{
            get;
            set;
	}

	[DataMember]
	public bool IsTemp
	{
            get;
            set;
	}

	[DataMember]
	public string Type
	{
            get;
            set;
	}

	[DataMember]
	public string Country
	{
            get;
            set;
	}

	[DataMember]
	public string Gender
	{
            get;
            set;
	}

	[DataMember]
	public int OldId
	{
            get;
            set;
	}

	/// <summary>
	/// Second int id beside OldId; both read as 0 when absent from the data.
	/// </summary>
	[DataMember]
	public int OldId2
	{
            get;
            set;
	}

	[DataMember]
	public bool isbuddy
	{
            get;
            set;
	}

	[DataMember]
	public bool ismybuddy
	{
            get;
            set;
	}

    [DataMember]
    public string Error {
      get;
      set;
    }
    /// <summary>
    /// User keeps the matching value under the name ERRORCODE.
    /// </summary>
    [DataMember]
    public string Error_Code {
      get;
      set;
    }

	/// <summary>
	/// Not serialized, so after a round trip isSelected, isSearched and isOnLine come back false
	/// and listIndex comes back 0.
	/// </summary>
	public bool isSelected
	{
            get;
            set;
	}

	public bool isSearched
	{
            get;
            set;
	}

	public int listIndex
	{
            get;
            set;
	}

	public UserType userType
	{
            get;
            set;
	}

	public bool isOnLine
	{
            get;
            set;
	}
    }
}
