/*
 * Outcomes of creating or joining a room; NotFound, not Success, is the default value.
 */
namespace DBM.Services.Online
{
    public enum CreateJoinRoomResults
    {
        NotFound,
        RoomIsFull,
        ExpansionsNotMatch,
        FailToCreatePublic,
        FailToCreatePrivate,
        FailToJoinPublic,
        FailToJoinPrivate,
        Success,
        NoInternetConnection
    }
}
