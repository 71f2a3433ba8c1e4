/*
 * Logged undo of a room build; its BuildRoomModel is created with a null dungeon slot.
 */
namespace DBMGameModel.Logic.LogicLogger.Actions
{
    using DBMGameModel.Logic.OnlineModels;

    public class UndoBuildRoomAction : ActionBase
    {
        public BuildRoomModel RoomModel;

        public UndoBuildRoomAction(int nextStep, string byBoss, BuildRoomModel roomModel)
            : base(nextStep, byBoss)
        {
            this.RoomModel = roomModel;
        }
    }
}
