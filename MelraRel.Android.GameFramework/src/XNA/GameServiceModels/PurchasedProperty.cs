/*
 * Serializable purchased item owned by a user, recording whether it was used or collected, with an
 * icon that stays out of serialized data.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;

namespace MelraRel.Android.GameFramework.XNA.GameServiceModels
{
    [DataContract]
    public class PurchasedProperty : Property
    {
        /// <summary>
        /// Label strings; as constants they are not instance data, so they are never written to
        /// serialized output.
        /// </summary>
        [IgnoreDataMember]
        public const string LocalPropertyFlag = "LocalProperty";

        [IgnoreDataMember]
        public const string MeltaToPropertyFlag = "CMPProperty";

        [IgnoreDataMember]
        public const string IAPPropertyFlag = "IAPProperty";
       
        #region Public properties

        [DataMember]
        public string UserId { get; set; }

        [DataMember]
        public bool BeenUsed { get; set; }

        /// <summary>
        /// 是否已被领取
        /// </summary>
        [DataMember]
        public bool BeenGetted { get; set; }

        /// <summary>
        /// Excluded from serialization, so a deserialized instance has no icon until one is
        /// assigned.
        /// </summary>
        [IgnoreDataMember]
        public Texture2D Icon { get; set; }

        #endregion
    }



}
