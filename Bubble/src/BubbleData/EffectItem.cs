/*
 * Holds the same particle effect settings as EffectData as one XML-serializable record: a texture
 * path, min and max bounds for speed, acceleration, lifetime, scale, particle count and rotation
 * speed, and a delay. It has no list or root type of its own. Element names come from the
 * XmlElement attributes, and absent elements leave properties at 0 or null.
 */
using System.Xml.Serialization;

namespace BubbleData
{
	/// <summary>
	/// 特效項目的資料類別（XML序列化）
	/// </summary>
	public class EffectItem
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
		/// <summary>
		/// The particle count bounds are ints, so their XML values must be whole numbers to parse.
		/// </summary>
		private int _minNumParticles;
		private int _maxNumParticles;
		//旋轉速度
		private float _minRotationSpeed;
		private float _maxRotationSpeed;

		private float _delayTime;


		/// <summary>
		/// The texture path stays null when its element is absent from the XML.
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
		/// <summary>
		/// This element name starts with an underscore, unlike minNumParticles, so the XML must
		/// contain _maxNumParticles. A file that uses maxNumParticles, the name EffectData reads,
		/// leaves this property at 0.
		/// </summary>
		[XmlElement("_maxNumParticles")]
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
		/// A single delay value, with no paired min or max.
		/// </summary>
		[XmlElement("delayTime")]
		public float delayTime
        {
            get { return _delayTime; }
            set { _delayTime = value; }
        }
	}
}
