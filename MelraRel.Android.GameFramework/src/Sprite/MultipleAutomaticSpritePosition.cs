using System.Runtime.Serialization;
using Microsoft.Xna.Framework;

namespace MelraRel.Android.GameFramework.Sprite
{
    /// <summary>
    /// Multiple Automatic Sprite's position unit element
    /// </summary>
    [DataContract]
    public class MultipleAutomaticSpritePosition
    {
        /// <summary>
        /// Position unit Id
        /// </summary>
        [DataMember]
        public long Id { get; set; }

        /// <summary>
        /// Position unit value
        /// </summary>
        [DataMember]
        public Vector2 Value { get; set; }
    }
}
