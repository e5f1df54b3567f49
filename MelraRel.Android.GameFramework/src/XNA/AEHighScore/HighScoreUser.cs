/*
 * Serializable high-score player record whose own six members sit beside the inherited error
 * strings, so a response can carry user data, error text, or both.
 */
using MelraRel.Android.GameFramework.XNA.AEHighScore.LeaderBoard;
using System.Runtime.Serialization;

namespace MelraRel.Android.GameFramework.XNA.AEHighScore
{
    /// <summary>
    /// Only members tagged DataMember are serialized, and the base class is also a data contract.
    /// </summary>
    [DataContract]
    public class HighScoreUser : OlineHighScoreError
    {
        [DataMember]
        public long id {get; set;}

        [DataMember]
        public string name {get; set;}

        [DataMember]
        public string displayName {get; set;}

        [DataMember]
        public string icon {get; set;}

        [DataMember]
        public string fulladdr {get; set;}

        [DataMember]
        public string country {get; set;}
    }
}
