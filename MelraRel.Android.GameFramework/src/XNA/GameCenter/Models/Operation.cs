/*
 * Names the GameCenter operations, from connecting and login through lobby, level and game steps
 * to messaging, results, player data and statistics.
 */
namespace MelraRel.Android.GameFramework.XNA.GameCenter.Models
{
	public enum Operation
	{
		Connect, Login, SocialLogin, SmartfoxLogout, Heartbeat, JoinTheLobby, LoadLevels, JoinLevel, LeaveLevel,
		CreateGame, JoinGame, QuickJoinGame, LeaveGame, Ready, CancelReady, SendData, SendPublicMessage,
		SendPrivateMessage, Finish, LoadUnhandledGameResult, SettleGameResult, SavePlayerData, LoadGameStatisticsInfo,
		SubmitUserLevel, LoadUserCountForLevels
	}
}
