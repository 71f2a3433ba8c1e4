/*
 * Announces a boss's actions and choices for online play: discards, deck picks, room builds and
 * their undo, ability plays, resolved targets, the active item, spell-battle readiness, slow-down,
 * and debug draws. The two query methods report a player's synchronization state, and
 * RaiseOnErrorOccurred signals a failure.
 */
using DBMGameModel.Logic.Abilities.Targets;
using System.Collections.Generic;

namespace DBMGameModel.Logic.OnlineModels
{
    public interface IOnlineFlowSender
    {
        bool IsSyncPointUnlocked(Boss localPlayer);

        bool IsAwaitingSyncMessage(Boss player);

        void SendSlowDownModel(Boss byBoss, bool isSlowDownActive);

        void SendDiscardCards(Boss byBoss, IEnumerable<ILogicCard> selected);

        void SendChooseDeckToDraw(Boss byBoss, IEnumerable<Abilities.CardTypes> cardType);

        void SendBuildRoom(Boss byBoss, Room roomToBeBuilt, DungeonSlot dungeonSlot);

        void SendUndoBuildRoom(Boss byBoss, Room roomToUndoBuild);

        void SendPlayCardAbility(Boss byBoss, ILogicCard abilityCard);

        void SendDebugDrawCard(Boss byBoss, ILogicCard desiredCard);

        void SendDebugPutHeroInTown(Boss byBoss, ILogicCard desiredHero);

        void SendSpellBattleReady(Boss byBoss);

        void SendResolvedTarget(Boss byBoss, BaseTargetProvider target, IEnumerable<ILogicCard> selected);

        void RaiseOnErrorOccurred();

        void SendChooseActiveItem(Boss boss, Item result);
    }
}
