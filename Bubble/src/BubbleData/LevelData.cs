/*
 * Holds level layouts for XML loading. Each LevelData pairs a level id string with up to fourteen
 * row strings, Row1 through Row14. LevelList collects them from repeated Item elements under a
 * BulletEffectList root. Every value stays a string here, so turning a row into game content is
 * done by other code. A row element absent from a level's XML leaves that property null, so
 * readers of shorter levels must allow for nulls.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace BubbleData
{
	/// <summary>
	/// 每個關卡的資料
	/// </summary>
	public class LevelData
	{

		/// <summary>
		/// 對應等級的id
		/// </summary>
		private string level;
		/// <summary>
		/// 第一行資料
		/// </summary>
		private string row1;
		/// <summary>
		/// 第二行資料
		/// </summary>
		private string row2;	
		/// <summary>
		/// 第三行資料
		/// </summary>
		private string row3;
		/// <summary>
		/// 第四行
		/// </summary>
		private string row4;
		/// <summary>
		/// 第五行
		/// </summary>
		private string row5;
		/// <summary>
		/// 第六行
		/// </summary>
		private string row6;
		/// <summary>
		/// 第七行
		/// </summary>
		private string row7;
		/// <summary>
		/// 第八行
		/// </summary>
		private string row8;
		/// <summary>
		/// 第九行
		/// </summary>
		private string row9;

		/// <summary>
		/// These are the backing fields for Row10 and Row11. Row12 to Row14 use auto-properties
		/// instead, which serialize the same way.
		/// </summary>
		private string row10;
		private string row11;

        /// <summary>
        /// 對應等級的id
        /// </summary>
        [XmlElement("Level")]
		public string Level
		{
            get { return level; }
            set { level = value; }
		}
		/// <summary>
		/// 第一行資料
		/// </summary>
		[XmlElement("Row1")]
		public string Row1 
		{ 
            get { return row1; } 
            set { row1 = value; } 
		}
		[XmlElement("Row2")]
		public string Row2 
		{ 
            get { return row2; } 
            set { row2 = value; } 
		}
		[XmlElement("Row3")]
		public string Row3 
		{ 
            get { return row3; } 
            set { row3 = value; } 
		}
		[XmlElement("Row4")]
		public string Row4 
		{ 
            get { return row4; } 
            set { row4 = value; } 
		}
		[XmlElement("Row5")]
		public string Row5 
		{ 
            get { return row5; } 
            set { row5 = value; } 
		}
		[XmlElement("Row6")]
		public string Row6 
		{ 
            get { return row6; } 
            set { row6 = value; } 
		}
		[XmlElement("Row7")]
		public string Row7 
		{ 
            get { return row7; } 
            set { row7 = value; } 
		}
		[XmlElement("Row8")]
		public string Row8 
		{ 
            get { return row8; } 
            set { row8 = value; } 
		}
		[XmlElement("Row9")]
		public string Row9 
		{ 
            get { return row9; } 
            set { row9 = value; } 
		}
		[XmlElement("Row10")]
		public string Row10 
		{ 
            get { return row10; } 
            set { row10 = value; } 
		}
		[XmlElement("Row11")]
		public string Row11
		{ 
            get { return row11; } 
            set { row11 = value; } 
		}
		[XmlElement("Row12")]
		public string Row12 { get; set; }
		[XmlElement("Row13")]
		public string Row13 { get; set; }
		[XmlElement("Row14")]
		public string Row14 { get; set; }
	}

	/// <summary>
	/// The root element name is the same as EffectList's, so the root alone does not show which
	/// type a file holds. The type given to the XmlSerializer decides which elements are read.
	/// </summary>
	[XmlRoot("BulletEffectList")]
	public class LevelList
	{
		/// <summary>
		/// 預設culture文化
		/// </summary>
		public const string DEFAULT_CULTURE = "default";

		/// <summary>
		/// 關卡資料列表
		/// </summary>
		[XmlElement("Item")]
		public List<LevelData> BulletEffectList { get; set; }
	}
}
