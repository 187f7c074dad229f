/*
 * Callback signature that receives a turn-based match and a flag saying whether to auto-launch it.
 */
namespace GooglePlayGames.BasicApi.Multiplayer
{
    using GooglePlayGames.Native;

    public delegate void MatchDelegate(TurnBasedMatch match, bool shouldAutoLaunch);
}
