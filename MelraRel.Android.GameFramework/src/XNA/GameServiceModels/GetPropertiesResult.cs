/*
 * Data-contract result holding a list of Property entries, serialized as orderList, and an integer
 * serialized as count.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelraRel.Android.GameFramework.XNA.GameServiceModels
{
    [DataContract]
    public class GetPropertiesResult
    {
        [DataMember(Name = "orderList")]
        public List<Property> Properties { get; set; }

        [DataMember(Name = "count")]
        public int MergableCount { get; set; }
    }
}
