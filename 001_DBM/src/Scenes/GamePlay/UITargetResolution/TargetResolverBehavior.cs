/*
 * Lets the player choose targets for a TargetResolverUnit on screen. ResolveTargetProvider raises
 * OnResolvingStateChanged with true and asks the provider for its resolution type. Carousel
 * providers open the card selector. Other types highlight cards on the board or in the spell
 * battle. In Picking or Both mode, Update watches touch input: a release over a highlighted card,
 * or a timeout, picks a target. Picking then finishes, while Both opens the composed carousel for
 * the chosen boss. Resolutions end in FinishTargetProviderResolution, which clears state, raises
 * the event with false and hands the selection, or null, to the unit's callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Framework;
using DBMGameModel.Logic;
using DBMGameModel.Logic.Abilities.Targets;
using DBM.Common.Components;
using DBM.Scenes.GamePlay.Entities;
using WaveEngine.Extensions;
using WaveEngine.Extensions.ITasks;
using DBM.Scenes.GamePlay.Components;
using static DBM.Resources.Audio;
using DBM.Factories;
using DBM.Services;
using WaveEngine.Common.Math;
using WaveEngine.Framework.Services;
using DBM.Extensions;
using WaveEngine.Common.Input;
using DBM.Scenes.GamePlay.SceneBehaviors;

namespace DBM.Scenes.GamePlay.UITargetResolution
{
	public class TargetResolverBehavior : Behavior
	{
		readonly BorderStyles TargetsBorderStyle = BorderStyles.Yellow;
		readonly BorderStyles SourceBorderStyle = BorderStyles.GreenGlow;
		/// <summary>
		/// Maps each highlighted target card to its entity for hit testing, and
		/// IsPickingResolvingActive is true while it is not empty.
		/// </summary>
		IDictionary<LogicCardBase, Entity> currentSelectableTargetsEntities;
		TargetResolverUnit currentTargetResolverUnit;
		ResolutionTypes currentResolutionType;
		/// <summary>
		/// Position of the most recent frame with a touch, and a frame with no touch after such a
		/// frame counts as a release.
		/// </summary>
		Vector2? lastTouchPosition;
		GameBoard gameboard;
		GamePlayBaseScene gameplayBaseScene;
		MiddleCarrouselEntity middleCarrouselEntity;
		SpellBattleEntity spellBattleEntity;
		/// <summary>
		/// Receives true when a resolution starts and false when it finishes.
		/// </summary>
		public event EventHandler<bool> OnResolvingStateChanged;

		public bool IsResolvingActive { get { return currentTargetResolverUnit != null; } }

		public bool IsPickingResolvingActive { get { return currentSelectableTargetsEntities.Any (); } }

		public TargetResolverBehavior (GameBoard gameboard)
		{		
			this.gameboard = gameboard;
			this.currentSelectableTargetsEntities = new Dictionary<LogicCardBase, Entity> ();
			UpdateOrder = 0.4f; //Next step after calculating the GameBoardStatus
		}

		protected override void ResolveDependencies ()
		{
			gameplayBaseScene = Owner.Scene as GamePlayBaseScene;
			middleCarrouselEntity = Owner.Scene.EntityManager.Find<MiddleCarrouselEntity> ("MiddleCarrouselEntity");
			spellBattleEntity = Owner.Scene.EntityManager.Find<SpellBattleEntity> ("SpellBattleEntity");
		}

		public void ResolveTargetProvider (TargetResolverUnit targetResolverUnit)
		{
			currentTargetResolverUnit = targetResolverUnit;
			RaiseOnResolvingStateChanged (true);
			var targetProvider = targetResolverUnit.TargetProvider;
			// The type picks the path: Carousel opens a selector, and any other type goes through
			// highlighting.
			currentResolutionType = targetProvider.GetResolutionType (gameboard);

			if (currentResolutionType == ResolutionTypes.Carousel) {
				SingleTargetProvider singleTargetProvider = targetProvider as SingleTargetProvider;
				ComposedTargetProvider composedTargetProvider = targetProvider as ComposedTargetProvider;
				if (singleTargetProvider != null) {
					ShowSingleCarousel (singleTargetProvider, targetResolverUnit.CanBeCanceled);
				} else if (composedTargetProvider != null) {
					// Single throws unless the provider reports exactly one boss key, and the
					// carousel then shows that boss's targets.
					IDictionary<Boss, IEnumerable<ILogicCard>> fakeProvider = composedTargetProvider.GetAvailableTargets (gameboard);
					ShowComposedCarousel (composedTargetProvider, fakeProvider.Keys.Single (), currentTargetResolverUnit.CanBeCanceled);
				}
			} else {
				HighlightTargetProviderCards (targetProvider);
			}
		}

		public void CancelTargetResolution (BaseTargetProvider targetProvider)
		{
			// A cancel for a provider other than the current one is ignored.
			if (currentTargetResolverUnit != null && currentTargetResolverUnit.TargetProvider == targetProvider) {
				CleanSelectableTargetsHighLightCards ();
				FinishTargetProviderResolution (null);
			}
		}

		#region HighlightCards

		void HighlightTargetProviderCards (BaseTargetProvider targetProvider)
		{
			// For a resolution type other than Picking or Both, the options stay empty, so nothing
			// is highlighted and the resolution finishes at once with null.
			IEnumerable<ILogicCard> availableOptions = Enumerable.Empty<ILogicCard> ();
			SingleTargetProvider singleTargetProvider = targetProvider as SingleTargetProvider;
			ComposedTargetProvider composedTargetProvider = targetProvider as ComposedTargetProvider;

			//First, highlight the source card that started the resolution
			StartSourceCardResolution (targetProvider);

			if (currentResolutionType == ResolutionTypes.Picking) {
				if (singleTargetProvider != null) {
					availableOptions = singleTargetProvider.GetAvailableTargets (gameboard);
				} else {
					// A composed provider in Picking mode offers every boss's targets together as
					// one flat set.
					availableOptions = composedTargetProvider.GetAvailableTargets (gameboard).Values.SelectMany (v => v);
				}
			}
			if (currentResolutionType == ResolutionTypes.Both) {
				// In Both mode the bosses themselves are highlighted, and picking one opens the
				// carousel of that boss's targets in Update.
				availableOptions = composedTargetProvider.GetAvailableTargets (gameboard).Keys;
			}
			//Then highlight the cards available for picking...
			currentSelectableTargetsEntities = gameplayBaseScene.HighLightCards (availableOptions.Cast<LogicCardBase> (), TargetsBorderStyle);

			//If there are cards available as target, show the custom controls and the hint for the user
			//  otherwise finish the resolutions
			if (IsPickingResolvingActive) {
				string bossHint = TutorialStringFactory.PickingHint (availableOptions);
				gameplayBaseScene.BottomDungeon.BossHint = bossHint;
				spellBattleEntity.SpellBattleShowComponent.HideSpellBattle (false);
			} else {
				//...and highlight the compatible SpellBattle cards
				var spellBattleHighlighted = spellBattleEntity.SpellBattleHighLightsComponent.HighLightCards (availableOptions.Cast<LogicCardBase> (), TargetsBorderStyle);
				// The spell battle is only searched when no board card was highlighted.
				if (spellBattleHighlighted.Any ()) {
					//If we highlight others cards, keep the set of values on a single dictionary.
					currentSelectableTargetsEntities = currentSelectableTargetsEntities.Concat (spellBattleHighlighted).ToDictionary (x => x.Key, x => x.Value);
				}
			}
			// Checked again after the spell battle merge: with no target anywhere, the resolution
			// ends with a null selection.
			if (!IsPickingResolvingActive) {
				FinishTargetProviderResolution (null);
			}
		}

		void RaiseOnResolvingStateChanged (bool value)
		{
			if (OnResolvingStateChanged != null) {
				OnResolvingStateChanged (this, value);
			}
		}

		void CleanSelectableTargetsHighLightCards ()
		{
			currentSelectableTargetsEntities.Clear ();
			// Only the target border style is cleared here, and the source card highlight stays
			// until FinishSourceCardResolution.
			gameplayBaseScene.CleanHighLightCards (TargetsBorderStyle);
			spellBattleEntity.SpellBattleHighLightsComponent.CleanHighLightCards (TargetsBorderStyle);
			gameplayBaseScene.BottomDungeon.BossHint = "";
		}

		void StartSourceCardResolution (BaseTargetProvider targetProvider)
		{
			var ability = targetProvider.Ability;
			var card = ability.AbilityOwner;

			//In the moment we shouldn't highlight Agents, Copies or it's sentences
			if (card is Room) {
				// Only a Room owner gets the source highlight.
				gameplayBaseScene.HighLightCards (new List<LogicCardBase> (){ card as LogicCardBase }, SourceBorderStyle);
			}
		}

		#endregion

		#region Carousel Picking Resolution

		void ShowSingleCarousel (SingleTargetProvider singleProvider, bool canBeCanceled)
		{
			var availableOptions = singleProvider.GetAvailableTargets (gameboard);
			var ability = singleProvider.Ability;
			var text = ability.AbilityOwner.GetDescription (gameboard);

			// If the timeout has already been reached, no selector is shown and the default
			// selection is applied.
			if (currentTargetResolverUnit.IsTimeoutReached) {
				FinishCarouselResolutionWithDefaultSelection (singleProvider, availableOptions);
				return;
			}

			CardSelectorType cardSelectorType = CardSelectorType.Default;

			if (ability.IsCollectionTargets ()) {
				// Abilities that target a collection use the rearrange selector.
				cardSelectorType = CardSelectorType.Rearrange;
			}

			SafeShowCarouselSelector (availableOptions, singleProvider.TargetsAmount, canBeCanceled, text, cardSelectorType);
		}

		void ShowComposedCarousel (ComposedTargetProvider composedProvider, Boss selectedBoss, bool canBeCanceled)
		{
			CardSelectorType cardSelectorType = CardSelectorType.Default;

			if (composedProvider.Ability.IsCollectionTargets ()) {
				cardSelectorType = CardSelectorType.Rearrange;
			}

			//If there is just one option, auto resolve the provider and finish the resolution
			IEnumerable<ILogicCard> autoSelection = null;
			// On success the selector is never shown, and the auto selection is passed straight to
			// the callback.
			if (composedProvider.TryToAutoresolve (gameboard, selectedBoss, out autoSelection)) {
				FinishTargetProviderResolution (autoSelection.Cast<LogicCardBase> ().ToList ());
				return;
			}

			// The indexer throws if the selected boss is not one of the provider's keys.
			var availableOptions = composedProvider.GetAvailableTargets (gameboard) [selectedBoss];

			if (currentTargetResolverUnit.IsTimeoutReached) {
				FinishCarouselResolutionWithDefaultSelection (composedProvider, availableOptions);
				return;
			}
			var text = composedProvider.Ability.AbilityOwner.GetDescription (gameboard);
			SafeShowCarouselSelector (availableOptions, composedProvider.TargetsAmount, canBeCanceled, text, cardSelectorType);
		}

		void SafeShowCarouselSelector (IEnumerable<ILogicCard> optionsProvider, int ammount, bool canBeCanceled, string text, CardSelectorType cardSelectorType)
		{					
			var showComponent = middleCarrouselEntity.ShowHideComponent;
			//Wait until the carousel is hidden before showing it again
			TaskFactory.ContinueWith (TaskFactory.CreateWaitConditionTask (Owner.Scene, () => !showComponent.IsCarouselSelectorVisible), () =>
			{
				showComponent.ShowCardSelector (optionsProvider, ammount, canBeCanceled, text, FinishTargetProviderResolution, cardSelectorType);
			}).Run ();
		}

		#endregion

		#region Picking resolution Methods

		LogicCardBase GetSelectedTargetByPosition (ref Vector2 position)
		{
			LogicCardBase selectedCard = null;
			// The first entity in dictionary order whose bounds contain the point wins.
			foreach (var cardEntity in currentSelectableTargetsEntities) {
				if (cardEntity.Value.IsContainedByEntity (ref position)) {
					selectedCard = cardEntity.Key;
					break;
				}
			}
			return selectedCard;
		}

		LogicCardBase GetTimeoutDefaultPickSelection ()
		{
			LogicCardBase timeoutSelection = null;
			//If cannot be canceled, we force to pick the first available target
			if (!currentTargetResolverUnit.CanBeCanceled) {
				// Update calls this only while targets are highlighted, so First has an element; a
				// cancellable unit gets null, which Update treats as a cancel.
				timeoutSelection = currentSelectableTargetsEntities.Keys.First ();
			}
			return timeoutSelection;
		}

		#endregion

		#region Finish Resolution

		void FinishCarouselResolutionWithDefaultSelection (BaseTargetProvider targetProvider, IEnumerable<ILogicCard> availableOptions)
		{
			List<LogicCardBase> defaultSelection = null;
			//If cannot be canceled, we force to pick the first available target
			if (!currentTargetResolverUnit.CanBeCanceled) {
				// For example, with MinTargetsAmount 2 and options A, B, C the selection is A and
				// B, and fewer options give a shorter list.
				defaultSelection = availableOptions.Take (targetProvider.MinTargetsAmount).Cast<LogicCardBase> ().ToList ();
			}
			//else, the selection is null
			FinishTargetProviderResolution (defaultSelection);
		}

		void FinishSourceCardResolution ()
		{
			gameplayBaseScene.CleanHighLightCards (SourceBorderStyle);
			// Shows the spell battle again if it is still active, undoing the hide done while
			// picking on the board.
			if (gameboard.IsSpellBattleActive) {
				spellBattleEntity.SpellBattleShowComponent.ShowSpellBattle ();
			}
		}

		void FinishTargetProviderResolution (List<LogicCardBase> selection)
		{
			// State is cleared before the callback runs, so a callback that starts the next
			// resolution through ResolveTargetProvider keeps its new unit.
			var unit = currentTargetResolverUnit;
			//No resolution are running
			currentTargetResolverUnit = null;
			currentResolutionType = ResolutionTypes.None;
			lastTouchPosition = null;
			RaiseOnResolvingStateChanged (false);
			FinishSourceCardResolution ();
			unit.Callback (selection);
		}

		#endregion

		protected override void Update (TimeSpan gameTime)
		{
			// Input is polled only while a resolution is running, its provider reports picking
			// resolution and at least one target is highlighted.
			if (currentTargetResolverUnit != null && currentTargetResolverUnit.TargetProvider.HasPickingResolution (gameboard) && IsPickingResolvingActive) {          
				var state = WaveServices.Input.TouchPanelState;
				var pressFinished = false;
				// A touch in frame N stores its position, and the first later frame with no touch
				// marks the press as finished, so selection happens on release.
				if (state.Count > 0) {
					lastTouchPosition = state [0].Position;
				} else if (lastTouchPosition.HasValue) {
					pressFinished = true;
				}

				if (pressFinished || currentTargetResolverUnit.IsTimeoutReached) {
					LogicCardBase selectedTarget;
					if (pressFinished) {
						var position = lastTouchPosition.Value;
						// The raw touch position is adjusted through the viewport manager before
						// it is tested against the card entities.
						WaveServices.ViewportManager.RecoverPosition (ref position);
						selectedTarget = GetSelectedTargetByPosition (ref position);
					} else {
						//Timeout policy
						selectedTarget = GetTimeoutDefaultPickSelection ();
					}
					// Cleared so that the next press starts fresh.
					lastTouchPosition = null;

					if (selectedTarget != null) {
						WaveServices.GetService<AudioService> ().Play (Sfx.ui_button_select);
						CleanSelectableTargetsHighLightCards ();

						if (currentResolutionType == ResolutionTypes.Picking) {
							FinishTargetProviderResolution (new List<LogicCardBase> (){ selectedTarget });
						} else {
							//If is a fake provider, we show the carousel of available targets for this boss selected
							ShowComposedCarousel (currentTargetResolverUnit.TargetProvider as ComposedTargetProvider, selectedTarget as Boss, false);
						}
					} else if (currentTargetResolverUnit.CanBeCanceled) {
						//Only can cancel if there arent any changes to the gamestate
						CleanSelectableTargetsHighLightCards ();
						// A release that hits no target cancels only a cancellable unit; otherwise
						// the behavior keeps waiting for a valid pick.
						FinishTargetProviderResolution (null);
					}
				}
			}
		}
	}
}
