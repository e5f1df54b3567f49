/*
 * Plain user record without DataContract attributes, mixing profile strings, a token, error fields
 * and an untyped Data value with nested lists: Friends and buddys of UserForSave, message of
 * Information and apps of Product.
 */
using System.Collections.Generic;

namespace MelraRel.Android.GameFramework.XNA.GameServiceModels
{
    public class User
    {
	public string Id
	{
            get;
            set;
	}

	public string facebookId
	{
            get;
            set;
	}

	public string Name
	{
            get;
            set;
	}

	public string DisplayName
	{
            get;
            set;
	}

	public string Icon
	{
            get;
            set;
	}

	public string url
	{
            get;
            set;
	}

	public string msg
	{
            get;
            set;
	}

	/// <summary>
	/// Chips is held as text here, unlike the long Amount in Chip.
	/// </summary>
	public string Chips
	{
            get;
            set;
	}

	public bool invited
	{
            get;
            set;
	}

	public bool IsTemp
	{
            get;
            set;
	}

	public string Type
	{
            get;
            set;
	}

	public string Country
	{
            get;
            set;
	}

	public string Gender
	{
            get;
            set;
	}

	public string Token
	{
            get;
            set;
	}

    public int count
    {
        get;
        set;
    }
	public int OldId
	{
            get;
            set;
	}
        public string Error
	{
            get;
            set;
	}

	public string ERRORCODE
	{
            get;
            set;
	}
	/// <summary>
	/// Typed as object, so readers must cast or inspect it before use.
	/// </summary>
	public object Data
	{
            get;
            set;
	}

	public List<UserForSave> Friends
	{
            get;
            set;
	}

	/// <summary>
	/// A second UserForSave list kept beside Friends, with no link between the two.
	/// </summary>
	public List<UserForSave> buddys
	{
        get;
            set;
	}

	public List<Information> message
	{
            get;
            set;
	}

	public List<Product> apps
	{
            get;
            set;
	}
    }
}
