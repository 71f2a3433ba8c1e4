/*
 * Extends DestroyRoom with a hero target and destroys the room only while that hero is inside it.
 * SetTarget and Clear extend the inherited versions. Execute replaces the inherited one and passes
 * false to DestroyRoom.
 */
using DBMGameModel.Info;
using static DBMGameModel.Info.RoomInfo;
using DBMGameModel.Logic.Abilities.Commands.Interfaces;
using System;

namespace DBMGameModel.Logic.Abilities.Commands
{
     /// <summary>
    /// Destroy Room [Target1] with  Hero[Target2] inside
    /// </summary>
    public class DestroyRoomWithHero : DestroyRoom
    {

        [RequiredTarget]
        public Hero Target2;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="ability"></param>
        public DestroyRoomWithHero(AbilityUnit ability)
            : base(ability)
        {

        }

        public override bool SetTarget(ILogicCard target)
        {
            // The base call runs first for every card, so a room fills Target1 and a hero fills
            // Target2. True means either step accepted the card.
            bool needMoreTargets = base.SetTarget(target);
            if (target is Hero && Target2 == null)
            {
                this.Target2 = target as Hero;
                needMoreTargets = true;
            }
            return needMoreTargets;
        }

        public override void Clear()
        {
            base.Clear();
            Target2 = null;
        }
      
        public override void Execute(GameBoard gameboard)
        {
            // If the hero is in another room or in no room, nothing is destroyed.
            if (Target2.CurrentRoom != null && Target2.CurrentRoom == this.Target1)
            {
                gameboard.DestroyRoom(this.Target1, false);
            }
        }

        public override string ToString()
        {
            return String.Format("Destroy Room [{0}] with  Hero [{1}] inside ", Target1, Target2);
        }

    }

}
