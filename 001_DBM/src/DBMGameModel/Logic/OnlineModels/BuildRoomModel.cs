/*
 * Message telling the other side that a boss built a room. The convenience constructor turns the
 * boss, room and slot references into plain IDs and a dungeon position, so the message carries
 * only numbers.
 */
using System;

namespace DBMGameModel.Logic.OnlineModels
{
    public class BuildRoomModel : MessageBaseModel
    {
        public int RoomID;
        public int SlotIndex;
        public int NextStep;

        public BuildRoomModel()
        {
        }

        public BuildRoomModel(Boss boss, Room roomToBeBuilt, DungeonSlot dungeonSlot, int nextStep)
        {
            int slotIndex;

            // A null slot is sent as SlotIndex -1.
            if (dungeonSlot != null)
                slotIndex = boss.Dungeon.IndexOf(dungeonSlot);
            else
                slotIndex = -1;

            ByBoss = boss.UniqueID;
            RoomID = roomToBeBuilt.UniqueID;
            SlotIndex = slotIndex;
            NextStep = nextStep;
        }

        public override string ToString()
        {
            return string.Format("RoomID: {0}, SlotIndex: {1}, NextStep: {2}", RoomID, SlotIndex, NextStep);
        }
    }
}
