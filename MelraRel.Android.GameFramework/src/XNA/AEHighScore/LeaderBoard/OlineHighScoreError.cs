/*
 * Two error strings that HighScoreUser inherits, so error text and code are serialized with user
 * data.
 */
using System.Runtime.Serialization;

namespace MelraRel.Android.GameFramework.XNA.AEHighScore.LeaderBoard
{
    [DataContract]
    public class OlineHighScoreError
    {
        [DataMember]
        public string ERROR { get; set; }
        [DataMember]
        public string ERRORCODE { get; set; }
    }
}
