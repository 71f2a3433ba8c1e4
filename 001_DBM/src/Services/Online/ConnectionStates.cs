/*
 * Online connection states; Offline is zero and Unknown is the last value.
 */
namespace DBM.Services.Online
{
    public enum ConnectionStates
    {
        Offline,
        Connecting,
        InLobby,
        InRoom,
        InGame,
        Unknown,
    }
}
