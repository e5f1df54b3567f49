/*
 * Plain record of id, url, int chips, and name, icon and currency strings, with achievements kept
 * in two forms.
 */
using System.Collections.Generic;

namespace MelraRel.Android.GameFramework.XNA.GameServiceModels
{
    public class Product
    {
        public int id { get; set; }
        public string url { get; set; }
        public int chips { get; set; }
        public string name { get; set; }
        public string icon { get; set; }
        public string icon_gray { get; set; }
        public string currency_icon { get; set; }
        public string currency_id { get; set; }

        public List<Acheivements> acheivements { get; set; }
        /// <summary>
        /// String form beside the acheivements list; nothing here keeps the two in step.
        /// </summary>
        public string achievementIds { get; set; }
    }
}
