/*
 * Reacts to spell and item cards being dragged out of the hand and then dropped, and decides when
 * the human player's play action is raised. On extraction it looks for the card's first target
 * provider that needs resolving; if that provider is picked through the UI, TargetResolverManager
 * pre-resolves it, and the card is then played or put back in the hand. On a drop outside the
 * hand, the card moves to the spell battle layer and is played directly only when no picking
 * target was found. Dropping back into the hand cancels the resolution started at extraction.
 */
using System.Linq;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Extensions;
using DBM.Scenes.GamePlay.Components;
using DBM.Scenes.GamePlay.Entities;
using DBM.Services.Log;
using DBM.Services.PlayerInteraction;
using DBMGameModel.Logic;
using DBMGameModel.Logic.Abilities;
using DBMGameModel.Logic.Abilities.Targets;
using WaveEngine.Framework;

namespace DBM.Scenes.GamePlay.UITargetResolution
{
	public class PlaySpellsInHandComponent : Component
	{
		[RequiredComponent]
		private TargetResolverManager targetResolverManager;

		[RequiredComponent]
		private TargetResolverBehavior targetResolverBehavior;

		private GamePlayBaseScene gameplayBaseScene;

		private GameBoard gameboard;

		private HandEntity handEntity;

		/// <summary>
		/// Last spell or item extracted from the hand; overwritten on each such extraction and
		/// never cleared, so it can be reattached or removed later.
		/// </summary>
		private CardEntity lastSpellPlayed;

		private SpellBattleEntity spellBattleEntity;

		/// <summary>
		/// Reassigned on every spell or item extraction; null means the card needs no UI picking,
		/// which makes the drop handler play it itself.
		/// </summary>
		private BaseTargetProvider pickingResolutionTarget;

		public PlaySpellsInHandComponent (GameBoard gameboard) 
			: base ("PlaySpellsInHandComponent")
		{
			this.gameboard = gameboard;
		}

		public void RemoveLastPlayedCardEntity()
		{
			// Does nothing until a spell or item has been extracted at least once.
			if (this.lastSpellPlayed != null) {
				this.lastSpellPlayed.RemoveFromOwner ();
			}
		}

		protected override void ResolveDependencies ()
		{
			base.ResolveDependencies ();
			// The cast gives null for any other scene type, and RaisePlayAbilityAction would then
			// fail when it reads PlayerBoss.
			this.gameplayBaseScene = this.Owner.Scene as GamePlayBaseScene;
			this.handEntity = this.Owner.Scene.EntityManager.Find<HandEntity> ("HandEntity");
			this.handEntity.CardExtractBehavior.CardExtracted += HandEntity_CardExtracted;
			this.handEntity.CardExtractBehavior.CardDropped += HandEntity_CardDropped;
			this.spellBattleEntity = this.Owner.Scene.EntityManager.Find<SpellBattleEntity> ("SpellBattleEntity");
           
		}

		private void HandEntity_CardExtracted (object sender, CardEntity cardEntity)
		{
			LogicCardBase cardToPlay = cardEntity.Attributes.LogicCard as LogicCardBase;
			// Other card kinds are ignored and leave lastSpellPlayed and pickingResolutionTarget
			// as they were.
			if (cardToPlay is Spell || cardToPlay is Item)
			{
				lastSpellPlayed = cardEntity;
				LogService.Instance.LogInfo(LogCategory.TargetResolverSB, "Card in hand extracted " + cardToPlay);
				this.pickingResolutionTarget = this.FindFirstUIPickingResolution(cardToPlay);
				if (this.pickingResolutionTarget != null)
				{
					// The outcome arrives through the callback: true plays the card, false
					// reattaches it to the hand.
					this.targetResolverManager.PreresolveSpellDragTarget(this.pickingResolutionTarget, gameboard, (isResolved) =>
					{
						if (isResolved)
						{
							this.RaisePlayAbilityAction(cardToPlay);
						}
						else
						{
							this.handEntity.CardManagerComponent.Attach(this.lastSpellPlayed, -1, false);
						}
					});
				}
			}
		}


		/// <summary>
		/// Walks the target providers of every effect of every ability unit in order and stops at
		/// the first whose resolution type is not None. That provider is returned only if it has a
		/// picking resolution; otherwise the result is null, even when a later provider would have
		/// one. Null is also returned when no provider needs resolving.
		/// </summary>
		private BaseTargetProvider FindFirstUIPickingResolution(LogicCardBase cardToPlay)
		{
			BaseTargetProvider result = null;
			var targetProviders = cardToPlay.Ability.AbilityUnits.SelectMany(au => au.Effects.SelectMany(e => e.TargetsProviders));

			foreach (BaseTargetProvider targetProvider in targetProviders)
			{
				if (targetProvider.GetResolutionType(this.gameboard) != ResolutionTypes.None)
				{
					if (!targetProvider.HasPickingResolution(this.gameboard))
					{
						break;
					}

					result = targetProvider;
					break;
				}
			}

			return result;
		}


		private void RaisePlayAbilityAction(LogicCardBase cardToPlay)
		{
			var interactor = this.gameplayBaseScene.PlayerBoss.PlayerInteraction as HumanPlayerInteraction;

			if (cardToPlay is Spell)
			{
				interactor.PlaySpell(cardToPlay as Spell);
				return;
			}

			if (cardToPlay is Item)
			{
				interactor.PlayItem(cardToPlay as Item);
				return;
			}
		}

		private void HandEntity_CardDropped (object sender, CardDroppedEventArgs e)
		{
			ILogicCard cardToPlay = e.CardEntity.Attributes.LogicCard;

			if (cardToPlay is Spell || cardToPlay is Item)
			{
				LogService.Instance.LogInfo (LogCategory.TargetResolverSB, "Spell in hand dropped " + cardToPlay);

				if (!e.DroppedIntoHand)
				{
					e.Handled = true;

					// Draw order and layer are only changed while the card's entity still exists.
					if (!e.CardEntity.Entity.IsDisposed) {
						e.CardEntity.Transform2D.LocalDrawOrder = 0.006f;
						e.CardEntity.ChangeLayer (CustomLayers.SpellBattleLayer);
					}

					// With a picking target, playing is left to the pre-resolution callback set up
					// in HandEntity_CardExtracted, so only cards without one are played here.
					if (this.pickingResolutionTarget == null) {
						this.RaisePlayAbilityAction(cardToPlay as LogicCardBase);
					
					}


				}
				else
				{
					// Returning the card to the hand cancels the UI picking that began when it was
					// extracted.
					this.targetResolverBehavior.CancelTargetResolution(this.pickingResolutionTarget);
				}
			}
		}
	}
}
