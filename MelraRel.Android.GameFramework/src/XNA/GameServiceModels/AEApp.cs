/*
 * Plain record for one app: an int id, name, icon and currency strings, a url, and its entries
 * listed under als.
 */
using System.Collections.Generic;

namespace MelraRel.Android.GameFramework.XNA.GameServiceModels
{
	public class AEApp
	{
		public int id { get; set; }
		public string name { get; set; }
		public string icon { get; set; }
		public string icon_gray { get; set; }
		public string url { get; set; }
		public string currency_id { get; set; }
		public string currency_icon { get; set; }
		public List<AEAppAcheivements> als { get; set; }
	}
}
