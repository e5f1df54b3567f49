/*
 * Plain record of two string and two int properties, with no behavior.
 */
namespace MelraRel.Android.GameFramework.XNA.GameServiceModels
{
	public class AEAppAcheivements
	{
		public string k { get; set; }
		public string v { get; set; }
		public int l { get; set; }
		public int o { get; set; }   
	}
}
