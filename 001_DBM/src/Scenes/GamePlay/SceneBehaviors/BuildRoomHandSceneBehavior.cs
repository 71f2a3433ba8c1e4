/*
 * Lets the player drag room cards from the hand onto highlighted dungeon slots, where they wait
 * face down as pending builds. Hand events drive the flow. Extracting a room undoes any pending
 * build of that card, evicts the oldest pending room when the limit is reached, and highlights
 * buildable slots. Update glows the slot under the dragged card, and dropping over a slot moves
 * the card there, records it in toRevealRooms and forwards the build to the player's interaction.
 * ResolveDependencies must run before any hand event arrives, because that is where the hand and
 * done button are wired.
 */
using DBM.Common.Components;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Extensions;
using DBM.Scenes.GamePlay.Components;
using DBM.Scenes.GamePlay.Entities;
using DBM.Services.Log;
using DBMGameModel.Logic;
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace DBM.Scenes.GamePlay.SceneBehaviors
{
	public class BuildRoomHandSceneBehavior : SceneBehavior
	{
		private GamePlayBaseScene gameplayBaseScene;

		private HandEntity handEntity;

		private DoneButtonBehavior doneButtonBehavior;

		private GameBoard gameboard;

		private CardEntity currentDragRoom;

		private Entity currentSelectedSlot;

		/// <summary>
		/// Holds pending rooms in the order they were placed; UndoBuild relies on that order, and
		/// the count drives IsBuildTurnDone and the draw order of newly placed cards.
		/// </summary>
		private List<CardEntity> toRevealRooms;

		/// <summary>
		/// Holds the slots highlighted for the current drag. It is null before the first drag and
		/// emptied after a successful drop, so no slot matches until the next extract.
		/// </summary>
		private IEnumerable<Entity> currentBuildableSlotsEntities;

		public bool IsTutorialModeActive;

		public bool IsBuildTurnDone
		{
			get
			{
				// For example, with MaxBuildRoomLimit 2 the turn counts as done once two rooms are
				// pending.
				return this.toRevealRooms.Count >= this.gameplayBaseScene.PlayerBoss.MaxBuildRoomLimit;
			}
		}

		public event EventHandler<CardEntity> CardToRevealAdded;

		public BuildRoomHandSceneBehavior(GameBoard gameboard)
		{
			this.gameboard = gameboard;
			this.toRevealRooms = new List<CardEntity>();
		}

		public void CleanAllPendingCardsEntitiesIfExists(ILogicCard roomCard)
		{
			// Disposed entities are filtered out; the query is lazy, so it is evaluated again in
			// Any and in the loop.
			IEnumerable<CardEntity> cardEntities = 
				from c in this.toRevealRooms
				where !c.Entity.IsDisposed
				select c;
			// All live pending entities are removed from the scene only when roomCard is among the
			// pending cards, and the list is then cleared fully, disposed entries included.
			if (cardEntities.Any((CardEntity c) => c.Attributes.LogicCard == roomCard))
			{
				foreach (CardEntity cardEntity in cardEntities)
				{
					this.handEntity.CardExtractBehavior.CleanCardDependencies(cardEntity);
					base.Scene.EntityManager.Remove(cardEntity);
				}
				this.toRevealRooms.Clear();
			}
		}

		public void CleanPendingCardsToBuildByBossHand(Boss player, CardEntity cardEntity)
		{
			// Returns the card to the hand on the top cards layer and drops it from the pending
			// list; the logic-side build is not touched here.
			cardEntity.ChangeLayer(CustomLayers.TopCardsLayer, null, true);
			this.handEntity.CardManagerComponent.Attach(cardEntity, -1, false);
			this.toRevealRooms.Remove(cardEntity);
		}

		public CardEntity RoomPendingToBuild(ILogicCard card)
		{
			return (
				from c in this.toRevealRooms
				where c.Attributes.LogicCard == card
				select c).FirstOrDefault();
		}

		public void LockTouchPendingCardEntities()
		{
			foreach (CardEntity cardEntity in this.toRevealRooms)
			{
				cardEntity.TouchGestures.IsActive = false;
			}
		}

		protected override void ResolveDependencies()
		{
			this.gameplayBaseScene = (base.Scene as GamePlayBaseScene);
			// Expects entities named "DoneButtonEntity" and "HandEntity" in the scene; the hand
			// events are subscribed here.
			this.doneButtonBehavior = base.Scene.EntityManager.Find("DoneButtonEntity").FindComponent<DoneButtonBehavior>(true);
			this.handEntity = base.Scene.EntityManager.Find<HandEntity>("HandEntity");
			this.handEntity.CardExtractBehavior.CardExtracted += new EventHandler<CardEntity>(this.MyHand_CardExtracted);
			this.handEntity.CardExtractBehavior.CardDropped += new EventHandler<CardDroppedEventArgs>(this.MyHand_CardDropped);
		}

		protected override void Update(TimeSpan gameTime)
		{
			Boss playerBoss = this.gameplayBaseScene.PlayerBoss;
			// Pass-turn mode is on only while fewer rooms are pending than the limit, it is the
			// player's build turn, and at least one room in hand can be built.
			this.doneButtonBehavior.IsPassTurnModeActive = (this.IsBuildTurnDone ? false : this.gameboard.IsPlayerBuildTurn(playerBoss)) && playerBoss.RoomsInHand.Any((Room r) => playerBoss.CanBuildRoom(this.gameboard, r, false));
			if (this.currentDragRoom != null)
			{
				Entity entity = this.FindHoverBuildableSlot(this.currentDragRoom);
				// Keeps the slot glow in step with the drag. Leaving every slot resets the old
				// slot to Yellow; moving onto a new slot resets the old one and sets YellowGlow on
				// the new one; staying on the same slot changes nothing.
				if (entity == null || this.currentSelectedSlot == entity)
				{
					if (entity == null && this.currentSelectedSlot != null)
					{
						this.currentSelectedSlot.FindComponent<CardStackSlotComponent>(true).GlowBorderStyle = BorderStyles.Yellow;
						this.currentSelectedSlot = null;
					}
				}
				else
				{
					if (this.currentSelectedSlot != null)
					{
						this.currentSelectedSlot.FindComponent<CardStackSlotComponent>(true).GlowBorderStyle = BorderStyles.Yellow;
					}
					this.currentSelectedSlot = entity;
					this.currentSelectedSlot.FindComponent<CardStackSlotComponent>(true).GlowBorderStyle = BorderStyles.YellowGlow;
				}
			}
		}

		private void MyHand_CardExtracted(object sender, CardEntity cardEntity)
		{
			ILogicCard logicCard = cardEntity.Attributes.LogicCard;
			if (logicCard is Room)
			{
				LogService.Instance.LogInfo(LogCategory.UI, string.Concat("Room in hand extracted ", logicCard));
				// The undo runs before the limit check, and re-picking a pending card removes it
				// from toRevealRooms, so it does not also cause an eviction. With a limit of 1 and
				// one pending room, dragging that same room just frees its slot; dragging a
				// different room sends the pending one back to the hand.
				this.UndoBuild(cardEntity);
				this.CheckMaxBuildRooms();
				this.currentDragRoom = cardEntity;
				cardEntity.FlipBehavior.CreateFaceUpTask().Run();
				this.currentBuildableSlotsEntities = this.gameplayBaseScene.BottomDungeon.HighLightBuildableSlots(logicCard as Room);
			}
		}

		private void MyHand_CardDropped(object sender, CardDroppedEventArgs e)
		{
			ILogicCard logicCard = e.CardEntity.Attributes.LogicCard;
			if (logicCard is Room)
			{
				LogService.Instance.LogInfo(LogCategory.UI, string.Concat("Room in hand dropped ", logicCard));
				Room room = logicCard as Room;
				// The highlight is cleared on every room drop, whether or not the card lands on a
				// slot.
				this.gameplayBaseScene.BottomDungeon.HighLightBuildableSlots(null);
				this.currentDragRoom = null;
				if (!e.DroppedIntoHand)
				{
					Entity entity = this.FindHoverBuildableSlot(e.CardEntity);
					if (entity != null)
					{
						DungeonSlot logicSlot = entity.FindComponent<CardStackSlotComponent>(true).LogicSlot;
						Transform2D transform2D = entity.FindComponent<Transform2D>(true);
						// In tutorial mode only empty slots, with no TopRoom, accept the drop;
						// otherwise nothing happens here and the drop is left unhandled.
						if (!this.IsTutorialModeActive || logicSlot.TopRoom == null)
						{
							e.Handled = true;
							e.ContinueDraggingBehavior = true;
							// Each pending card gets a slightly lower draw order than the one
							// before it: the first gets -0.01, and the third, with two already
							// pending, gets -0.0102.
							float drawOrderOffset = (float)this.toRevealRooms.Count * -0.0001f;
							e.CardEntity.Transform2D.DrawOrder = -0.01f + drawOrderOffset;
							e.CardEntity.ChangeLayer(CustomLayers.DungeonBottomScissorLayer, null, true);
							e.CardEntity.Transform2D.Position = transform2D.Position;
							e.CardEntity.FlipBehavior.CreateFaceDownTask().Run();
							this.toRevealRooms.Add(e.CardEntity);
							// The card is added to the list before BuildRoom runs and before
							// CardToRevealAdded is raised, so handlers already see it as pending.
							this.gameplayBaseScene.PlayerBoss.PlayerInteraction.BuildRoom(room, logicSlot);
							if (this.CardToRevealAdded != null)
							{
								this.CardToRevealAdded(this, e.CardEntity);
							}
							this.currentBuildableSlotsEntities = Enumerable.Empty<Entity>();
							this.currentSelectedSlot = null;
						}
					}
				}
			}
		}

		private void CheckMaxBuildRooms()
		{
			int maxBuildRoomLimit = this.gameplayBaseScene.PlayerBoss.MaxBuildRoomLimit;
			// Once the pending count reaches the limit, the oldest pending room is undone and
			// returned to the hand to make room.
			if (this.toRevealRooms.Count > 0 && this.toRevealRooms.Count >= maxBuildRoomLimit)
			{
				CardEntity cardEntity = this.toRevealRooms.First();
				this.UndoBuild(cardEntity);
				this.handEntity.CardManagerComponent.Attach(cardEntity, -1, false);
			}
		}

		private void UndoBuild(CardEntity cardToUndoBuild)
		{
			Boss playerBoss = this.gameplayBaseScene.PlayerBoss;
			Room logicCard = cardToUndoBuild.Attributes.LogicCard as Room;
			CardEntity cardEntity = cardToUndoBuild;
			// Finds the slot currently topped by this room; when it is null the room is not on the
			// board, and only the layer change below happens.
			DungeonSlot dungeonSlot = playerBoss.Dungeon.FirstOrDefault((DungeonSlot slot) => slot.TopRoom == logicCard);
			cardToUndoBuild.ChangeLayer(CustomLayers.TopCardsLayer, null, true);
			if (dungeonSlot != null)
			{
				this.gameplayBaseScene.PlayerBoss.PlayerInteraction.UndoBuildRoom(logicCard);
				// Each later pending room shifts back into the slot freed before it. With A, B and
				// C in slots 1, 2 and 3, undoing A rebuilds B in slot 1 and moves its card to A's
				// position, then moves C into slot 2 at B's position, leaving slot 3 free.
				int undoneIndex = this.toRevealRooms.IndexOf(cardToUndoBuild);
				foreach (CardEntity toRevealRoom in this.toRevealRooms.Skip(undoneIndex + 1))
				{
					Room room = toRevealRoom.Attributes.LogicCard as Room;
					DungeonSlot movedRoomSlot = playerBoss.Dungeon.FirstOrDefault((DungeonSlot slot) => slot.TopRoom == room);
					if (movedRoomSlot != null)
					{
						playerBoss.PlayerInteraction.UndoBuildRoom(room);
						playerBoss.PlayerInteraction.BuildRoom(room, dungeonSlot);
						toRevealRoom.Entity.FindComponent<CardMoveBehavior>(true).ToPosition = cardEntity.Transform2D.Position;
						dungeonSlot = movedRoomSlot;
						cardEntity = toRevealRoom;
					}
				}
				this.toRevealRooms.Remove(cardToUndoBuild);
			}
		}

		private Entity FindHoverBuildableSlot(CardEntity droppedCardEntity)
		{
			Entity entity = null;
			if (this.currentBuildableSlotsEntities != null)
			{
				WaveEngine.Common.Math.Vector2 position = droppedCardEntity.Transform2D.Position;
				foreach (Entity currentBuildableSlotsEntity in this.currentBuildableSlotsEntities)
				{
					// The first highlighted slot whose area, checked with a factor of 1.2,
					// contains the card's position wins; the result is null if no slot matches or
					// none is highlighted.
					if (!currentBuildableSlotsEntity.IsContainedByEntity(ref position, 1.2f))
					{
						continue;
					}
					entity = currentBuildableSlotsEntity;
					break;
				}
			}
			return entity;
		}
	}
}
