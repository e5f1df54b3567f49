/*
 * Describes particle effect settings for XML loading. Each EffectData holds a texture path, min
 * and max bounds for initial speed, acceleration, lifetime, scale, particle count and rotation
 * speed, plus one delay value. EffectList is the root type, and its list gathers every repeated
 * Item element under that root. XmlSerializer matches elements by the names in the XmlElement
 * attributes. Any element absent from the file leaves its property at the default, which is 0 or
 * null.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
namespace BubbleData
{
	/// <summary>
	/// 特效的資料類別（XML序列化）
	/// </summary>
	public class EffectData
	{
		//貼圖路徑
		private string _textureFilename;
		//初始速度
		private float _minInitialSpeed;
		private float _maxInitialSpeed;
		//加速度
		private float _minAcceleration;
		private float _maxAcceleration;
		//存活時間
		private float _minLifetime;
		private float _maxLifetime;
		//大小
		private float _minScale;
		private float _maxScale;
		//粒子數量
		private int _minNumParticles;
		/// <summary>
		/// Particle counts are ints, so a value such as 12.5 in the XML fails to parse during
		/// deserialization instead of being rounded.
		/// </summary>
		private int _maxNumParticles;
		//旋轉速度
		private float _minRotationSpeed;
		private float _maxRotationSpeed;
		//延遲時間
		private float _delayTime;

		/// <summary>
		/// The attribute string, not the property name, is the XML element name, so renaming only
		/// the property keeps existing files loading.
		/// </summary>
		[XmlElement("textureFilename")]
		public string textureFilename 
		{ 
			get { return _textureFilename; } 
			set { _textureFilename = value; } 
		}
		[XmlElement("minInitialSpeed")]
		public float minInitialSpeed 
		{ 
			get { return _minInitialSpeed; } 
			set { _minInitialSpeed = value; } 
		}
		[XmlElement("maxInitialSpeed")]
		public float maxInitialSpeed 
		{ 
			get { return _maxInitialSpeed; } 
			set { _maxInitialSpeed = value; } 
		}
		[XmlElement("minAcceleration")]
		public float minAcceleration 
		{ 
			get { return _minAcceleration; } 
			set { _minAcceleration = value; } 
		}
		[XmlElement("maxAcceleration")]
		public float maxAcceleration 
		{ 
			get { return _maxAcceleration; } 
			set { _maxAcceleration = value; } 
		}
		[XmlElement("minLifetime")]
		public float minLifetime 
		{ 
			get { return _minLifetime; } 
			set { _minLifetime = value; } 
		}
		[XmlElement("maxLifetime")]
		public float maxLifetime 
		{ 
			get { return _maxLifetime; } 
			set { _maxLifetime = value; } 
		}
		[XmlElement("minScale")]
		public float minScale 
		{ 
			get { return _minScale; } 
			set { _minScale = value; } 
		}
		[XmlElement("maxScale")]
		public float maxScale 
		{ 
			get { return _maxScale; } 
			set { _maxScale = value; } 
		}
		[XmlElement("minNumParticles")]
		public int minNumParticles 
		{ 
			get { return _minNumParticles; } 
			set { _minNumParticles = value; } 
		}
		[XmlElement("maxNumParticles")]
		public int maxNumParticles 
		{ 
			get { return _maxNumParticles; } 
			set { _maxNumParticles = value; } 
		}
		[XmlElement("minRotationSpeed")]
		public float minRotationSpeed 
		{ 
			get { return _minRotationSpeed; } 
			set { _minRotationSpeed = value; } 
		}
		[XmlElement("maxRotationSpeed")]
		public float maxRotationSpeed 
		{ 
			get { return _maxRotationSpeed; } 
			set { _maxRotationSpeed = value; } 
		}
		/// <summary>
		/// The delay is a single value, not a min and max pair like the other settings.
		/// </summary>
		[XmlElement("delayTime")]
		public float delayTime
		{
			get { return _delayTime; }
			set { _delayTime = value; }
		}
	}

	/// <summary>
	/// Because the list carries XmlElement("Item"), the Item elements sit directly under the
	/// BulletEffectList root with no wrapping list element.
	/// </summary>
	[XmlRoot("BulletEffectList")]
	public class EffectList
	{
		/// <summary>
		/// 預設culture文化
		/// </summary>
		public const string DEFAULT_CULTURE = "default";

		/// <summary>
		/// 特效資料列表
		/// </summary>
		[XmlElement("Item")]
		public List<EffectData> BulletEffectList { get; set; }
	}
}
