/*
 * Data-contract reply with two error pairs, error_code with error_msg and errcode with msg, plus a
 * result string and an int expire_in.
 */
using System.Runtime.Serialization;

namespace MelraRel.Android.GameFramework.XNA.GameServiceModels
{
    [DataContract]
    public class ResponseForSocial
    {
        #region Public Properties
        [DataMember]
        public string error_code { get; set; }

        [DataMember]
        public string error_msg { get; set; }

        [DataMember]
        public string errcode { get; set; }

        [DataMember]
        public string msg { get; set; }

        [DataMember]
        public string result { get; set; }

        /// <summary>
        /// Reads as 0 when absent from the data.
        /// </summary>
        [DataMember]
        public int expire_in { get; set; }
        #endregion
    }
}
