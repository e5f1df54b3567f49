/*
 * Plain holder for an achievement's numeric id, name and icon string.
 */
namespace MelraRel.Android.GameFramework.XNA.GameServiceModels
{
	public class Acheivements
	{
		public Acheivements ()
		{
		}
		
		public int id{get;set;}
		public string name{get;set;}
		public string icon{get;set;}
	}
}
