using System;

namespace MelraRel.Android.GameFramework.XNA.AEHighScore.LeaderBoard
{
    /// <summary>
    /// 用户位置
    /// </summary>
    public class UserLocation
    {
        /// <summary>
        /// IP
        /// </summary>
        public String Ip { get; set; }
        /// <summary>
        /// 位置
        /// </summary>
        public String Address { get; set; }
        /// <summary>
        /// 国家代码
        /// </summary>
        public String CountryCode { get; set; }
    }
}
