using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelraRel.Android.GameFramework
{
    /// <summary>
    /// Root object of the recommend list JSON.
    /// </summary>
    [DataContract]
    public class RecommendAppCollection
    {
        [DataMember]
        public List<RecommendApp> RecommendApps { get; set; }
    }
}
