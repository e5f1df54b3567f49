/*
 * Exposes one shared Chinese and one English instance through static fields.
 */
namespace AndroidBubble.Bubble
{
	class Resource
	{
		public Resource ()
		{
		}
		public static Chinese Resource_zh_CN = new Chinese ();
		public static English Resource_en_US = new English ();
	}
}
