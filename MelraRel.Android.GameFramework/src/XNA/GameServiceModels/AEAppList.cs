/*
 * Reply shape pairing an ERROR string with a list of AEApp records.
 */
using System.Collections.Generic;

namespace MelraRel.Android.GameFramework.XNA.GameServiceModels
{
	public class AEAppList
	{
		public string ERROR { get; set; }
		public List<AEApp> apps { get; set; }

	}
}
