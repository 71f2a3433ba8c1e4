/*
 * Logged room build holding the BuildRoomModel made from the boss, room, slot and current step.
 */
namespace DBMGameModel.Logic.LogicLogger.Actions
{
    using DBMGameModel.Logic.OnlineModels;

    public class BuildRoomAction : ActionBase
    {
        public BuildRoomModel RoomModel;

        public BuildRoomAction(int nextStep, string byBoss, BuildRoomModel roomModel)
            : base(nextStep, byBoss)
        {
            this.RoomModel = roomModel;
        }
    }
}
