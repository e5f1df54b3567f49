/*
 * Three game states; Waiting, as value zero, is the default.
 */
namespace MelraRel.Android.GameFramework.XNA.GameCenter.Models
{
	public enum GameState
	{
		Waiting, Playing, Finished
	}
}
