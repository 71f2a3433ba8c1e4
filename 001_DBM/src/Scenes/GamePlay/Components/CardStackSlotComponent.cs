/*
 * Keeps a dungeon slot's on-screen stack of room cards in step with its logic slot, showing at
 * most the top two rooms of the logic stack. Refresh stores the new slot and then runs
 * UpdateValues, which reuses entities matched by logic room, creates missing ones through the card
 * factory and fades out the ones no longer shown. In the Setup_c and BuildPhase_b phases, Refresh
 * first slides the pending top room to the origin and flips it face up. The isTopScaled flag is
 * shared by UpdateValues and the scale and flip tasks, which also keep the frozen effect's draw
 * order just below the top room. The highlight methods add a border, particles and a looping sound
 * to the top room, and take them away again.
 */
using DBM.Common;
using DBM.Common.Components;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Extensions;
using DBM.Factories;
using static DBM.Resources.Audio;
using DBM.Scenes.GamePlay.SceneBehaviors;
using DBM.Services;
using DBMGameModel.Logic;
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Gestures;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;
using WaveEngine.Common;
using WaveEngine.Extensions;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.ITasks;

namespace DBM.Scenes.GamePlay.Components {
	public class CardStackSlotComponent : Component, IHighLight {
		#region Properties

		/// <summary>
		/// Builds new CardEntity wrappers from every room in the logic stack on each read, so
		/// callers get fresh objects rather than the visible entities.
		/// </summary>
		public List<CardEntity> RoomEntitiesClone {
			get {
				return LogicSlot.RoomStack.Select(i => new CardEntity(i, 1, 0)).ToList();
			}
		}

		/// <summary>
		/// The first entry of visibleRooms is the top room, or null when nothing is shown.
		/// </summary>
		public SlotRoomCardEntity TopRoom {
			get {
				return visibleRooms.FirstOrDefault();
			}
		}

		public bool IsEmpty {
			get {
				return visibleRooms.Count == 0;
			}
		}

		/// <summary>
		/// Forwards to the border behavior of the "SlotGlow" child, so it works only after
		/// ResolveDependencies has run.
		/// </summary>
		public BorderStyles GlowBorderStyle {
			get {
				return cardBorderBehavior.BorderStyle;
			}
			set {
				cardBorderBehavior.BorderStyle = value;
			}
		}

		#endregion

		[RequiredComponent]
		public Transform2D Transform2D;

		public DungeonSlot LogicSlot;

		/// <summary>
		/// Ordered like the logic stack: index 0 is the top room and index 1 the room beneath it,
		/// so after UpdateValues it holds at most two entries.
		/// </summary>
		private List<SlotRoomCardEntity> visibleRooms;
		private Transform2D frozzenTransform;
		private FadeBehavior frozzenFadeBehavior;
		private ScaleEffectBehavior frozzenScaleBehavior;
		private BaseBorderBehavior cardBorderBehavior;

		private BuildRoomHandSceneBehavior buildRoomHandSceneBehavior;
		private AudioService audioService;
		/// <summary>
		/// True while the top room uses the enlarged scale and the offset draw order; the scale and
		/// flip tasks read and reset it.
		/// </summary>
		private bool isTopScaled;

		/// <summary>
		/// Added to the top room's draw order while it is scaled, so that it sorts apart from the
		/// rest of the stack.
		/// </summary>
		private readonly float TOPCARD_DRAWORDER_OFFSET = -200 * CardEntity.ChildsDraworderMultiplier;
		private readonly float DRAWORDER_DEC = -0.00001F;
		/// <summary>
		/// Local Y offset given to the room beneath the top card.
		/// </summary>
		private readonly float DIFF_BENEATH = -28f;

		public CardStackSlotComponent() {
			visibleRooms = new List<SlotRoomCardEntity>();
			this.audioService = WaveServices.GetService<AudioService>();
		}

		protected override void ResolveDependencies() {
			base.ResolveDependencies();
			buildRoomHandSceneBehavior = (this.Owner.Scene as BaseScene).FindSceneBehavior<BuildRoomHandSceneBehavior>();

			// The "SlotGlow" and "FrozzenEffect" children are looked up by name, so the slot
			// entity needs both of them.
			var slotGlowEntity = Owner.FindChild("SlotGlow");
			cardBorderBehavior = slotGlowEntity.FindComponent<BaseBorderBehavior>(false);

			var frozzenEffectEntity = Owner.FindChild("FrozzenEffect");

			frozzenTransform = frozzenEffectEntity.FindComponent<Transform2D>(true);
			frozzenFadeBehavior = frozzenEffectEntity.FindComponent<FadeBehavior>(true);
			frozzenScaleBehavior = frozzenEffectEntity.FindComponent<ScaleEffectBehavior>(true);
		}

		/// <summary>
		/// The entity list is rebuilt and swapped as soon as this is called; the task it returns
		/// first waits for every removed room to fade out and then waits for the fade-ins and
		/// damage updates.
		/// </summary>
		private ITask UpdateValues(GameBoard gameboard, Vector2 positionToBuild, bool isTopFrame) {
			Type frameLayer = isTopFrame ? CustomLayers.DungeonTopScissorLayer : CustomLayers.DungeonBottomScissorLayer;
			var scene = Owner.Scene;

			List<ITask> drawOrderTasks = new List<ITask>();
			List<ITask> taskToRemoveRooms = new List<ITask>();

			// Only the top two logic rooms get entities.
			var logicRoomsToShow = LogicSlot.RoomStack.Take(2);

			// The frozen overlay shows only when the slot has rooms and is not active.
			if (logicRoomsToShow.Count() == 0 || LogicSlot.IsActive) {
				frozzenFadeBehavior.CreateFadeOutTask().Run();
			} else {
				frozzenFadeBehavior.CreateFadeInTask().Run();
			}
			// Visible entities are keyed by their logic Room so that existing cards are reused
			// instead of recreated; each logic room must appear only once here.
			var roomsToShowDictionary = visibleRooms.ToDictionary(room => room.Attributes.LogicCard as Room);

			List<SlotRoomCardEntity> currentRoomsToShow = new List<SlotRoomCardEntity>();
			for (int i = 0; i < logicRoomsToShow.Count(); i++) {
				var logicRoom = logicRoomsToShow.ElementAt(i);
				var isNew = false;

				SlotRoomCardEntity entity;

				if (roomsToShowDictionary.TryGetValue(logicRoom, out entity)) {
					// A reused entity is put back in place: the top room at positionToBuild and
					// the room beneath it at the origin.
					entity.Transform2D.LocalPosition = (i == 0) ? positionToBuild : Vector2.Zero;
					entity.Transform2D.LocalScale = new Vector2(0.37f);
				} else {
					// In the bottom frame, a room still pending construction gets no entity unless
					// the next phase is Setup_c or BuildPhase_b; skipping it leaves it out of
					// currentRoomsToShow.
					if (!isTopFrame && LogicSlot.PendingToBeBuilt &&
					    gameboard.NextGamePhase != GameBoard.GamePhases.Setup_c &&
					    gameboard.NextGamePhase != GameBoard.GamePhases.BuildPhase_b) {
						continue;
					}

					entity = CardsFactory.CreateSlotRoomInGameCard(logicRoom, (i == 0) ? positionToBuild : Vector2.Zero, frameLayer,
					                                               localScale: 0.37f);

					entity.TouchGestures.TouchPressed += CardStackSlotComponent_TouchTap;
					isNew = true;

					// New cards start transparent and fade in as part of the returned task, except
					// pending rooms in the bottom frame, which appear at once.
					if (isTopFrame || !LogicSlot.PendingToBeBuilt) {
						entity.Transform2D.Opacity = 0;
						drawOrderTasks.Add(entity.FadeBehavior.CreateFadeInTask());
					}
				}

				// si es la room de arriba de todo
				if (entity != null) {
					if (i == 0) {
						// A pending top room is shown face down with a shadow, and it forces the
						// enlarged scale.
						if (LogicSlot.PendingToBeBuilt) {
							entity.FlipBehavior.IsFaceUp = false;
							entity.Attributes.IsShadowVisible = true;
							isTopScaled = true;
						} else {
							entity.Attributes.IsRoomTypeIconVisible = true;
						}

						// isTopScaled can also still be true from an earlier scale-in task, so a
						// room that is not pending may keep the enlarged size.
						if (isTopScaled) {
							entity.Transform2D.LocalXScale = 0.5f;
							entity.Transform2D.LocalYScale = 0.5f;
							entity.Transform2D.LocalDrawOrder = DRAWORDER_DEC + TOPCARD_DRAWORDER_OFFSET;
						} else {
							entity.Transform2D.LocalDrawOrder = DRAWORDER_DEC;
						}

						// The frozen overlay is kept 0.01 below the top room's draw order.
						frozzenTransform.LocalDrawOrder = entity.Transform2D.LocalDrawOrder - 0.01f;

						if (entity.FlipBehavior.IsFaceUp) {
							// The room shows the negated counter minus the total damage: a counter
							// of 2 and a total damage of 3 give -5.
							drawOrderTasks.Add(entity.RoomControlComponent.UpdateDamageTask(-LogicSlot.TopRoom.Counter - LogicSlot.GetTopRoomTotalDamage(gameboard)));
							drawOrderTasks.Add(entity.CounterControlComponent.UpdateDamageTask(LogicSlot.TopRoom.Counter));
						}
					} else {
						// The lower room is lifted here only when the top room is built in place;
						// otherwise MovePendingRoomToRightPlace lifts it after the slide.
						if (positionToBuild == Vector2.Zero) {
							this.MoveUpLowerRoom(entity);
						}
						drawOrderTasks.Add(entity.RoomControlComponent.UpdateDamageTask((entity.Attributes.LogicCard as Room).InitialDamage));
						// The lower room gets the positive draw order, the opposite sign to the
						// top room.
						entity.Transform2D.LocalDrawOrder = -DRAWORDER_DEC;
					}

					currentRoomsToShow.Add(entity);
				}
				if (isNew) {
					// New entities are attached only after their setup; the hand's pending copy of
					// the same card is then cleared.
					this.Owner.AddChild(entity.Entity);
					buildRoomHandSceneBehavior.CleanAllPendingCardsEntitiesIfExists(entity.Attributes.LogicCard);
				}
			}

			// Rooms that dropped out of the top two are unhooked from the tap handler and fade out
			// before removal, but only if they are still children of the owner.
			foreach (var toRemoveRoom in visibleRooms.Except(currentRoomsToShow)) {
				toRemoveRoom.TouchGestures.TouchPressed -= CardStackSlotComponent_TouchTap;

				if (this.Owner.FindChild(toRemoveRoom.Name) != null) {
					ITask task = toRemoveRoom.FadeBehavior.CreateFadeOutTask().ContinueWith(() => {
						Owner.RemoveChild(toRemoveRoom.Name);
					});
					taskToRemoveRooms.Add(task);
				}
			}

			// The list is replaced before the removal tasks run, so other methods already see the
			// new stack.
			visibleRooms = currentRoomsToShow;

			var tasksOfRemoveActions = scene.CreateParallelTasks(taskToRemoveRooms).WaitAll();
			var tasksOfMove = tasksOfRemoveActions.ContinueWith(drawOrderTasks).WaitAll();
			return tasksOfMove;
		}

		/// <summary>
		/// Accepts null. It hides the type icon because only the top room shows it.
		/// </summary>
		private void MoveUpLowerRoom(SlotRoomCardEntity card) {
			if (card != null) {
				card.Transform2D.LocalY = DIFF_BENEATH;
				card.Attributes.IsRoomTypeIconVisible = false;
			}
		}

		/// <summary>
		/// Raised only while the owner is visible.
		/// </summary>
		private void CardStackSlotComponent_TouchTap(object sender, GestureEventArgs e) {
			if (ShowRoomDetail != null && this.Owner.IsVisible) {
				ShowRoomDetail(this, EventArgs.Empty);
			}
		}

		public EventHandler ShowRoomDetail;

		/// <summary>
		/// The slot is assigned inside an action task, so UpdateValues reads it only when the chain
		/// runs; in the setup and build phases the current top room is first slid into place and
		/// flipped.
		/// </summary>
		public ITask Refresh(DungeonSlot slot, GameBoard gameboard, Vector2 positionToBuild, bool isTopFrame) {

			var updateTask = Owner.Scene.CreateActionTask(() => LogicSlot = slot)
					.ContinueWith(() => UpdateValues(gameboard, positionToBuild, isTopFrame));

			switch (gameboard.CurrentGamePhase) {
				case GameBoard.GamePhases.Setup_c:
				case GameBoard.GamePhases.BuildPhase_b:
					updateTask = this.MovePendingRoomToRightPlace()
									.ContinueWith(this.CreateFlipUpTopRoomTask())
									.ContinueWith(updateTask);
					break;
			}

			return updateTask;
		}

		/// <summary>
		/// The body runs when the task starts, so it reads visibleRooms as they are at that moment.
		/// The duration is the offset length divided by the virtual width: an offset of (300,400)
		/// is 500 long, and with a width of 1000 that gives 0.5 s.
		/// </summary>
		public ITask MovePendingRoomToRightPlace() {
			return Owner.Scene.CreateTask(() => {
				ITask task = Owner.Scene.CreateEmptyTask();
				var firstRoom = visibleRooms.FirstOrDefault();
				if (firstRoom != null) {
					var pendingPosition = firstRoom.Transform2D.LocalPosition;
					firstRoom.Transform2D.Opacity = 1;

					if (pendingPosition != Vector2.Zero) {
						var lenght = pendingPosition.Length();
						var duration = lenght / WaveServices.ViewportManager.VirtualWidth;
						task = task.ContinueWith(firstRoom.MovementBehavior.CreateMovementTask(Vector2.Zero, TimeSpan.FromSeconds(duration), true, new CubicEase()))
								.ContinueWith(() => {
									if (visibleRooms.Count > 1) {
										var lowerRoom = visibleRooms.ElementAt(1);
										MoveUpLowerRoom(lowerRoom);
									}
								});
					}
				}
				return task;
			});
		}

		/// <summary>
		/// Does nothing if the top room is already scaled or the slot is empty; otherwise it raises
		/// the draw order before the top room and the frozen effect scale in together.
		/// </summary>
		public ITask CreateScaleInTopRoomTask() {
			return Owner.Scene.CreateTask(() => {
				if (isTopScaled || this.IsEmpty) {
					return Owner.Scene.CreateEmptyTask();
				}

				var topRoom = this.visibleRooms.First();

				topRoom.Transform2D.LocalDrawOrder = DRAWORDER_DEC + TOPCARD_DRAWORDER_OFFSET;
				frozzenTransform.LocalDrawOrder = topRoom.Transform2D.LocalDrawOrder - 0.01f;

				isTopScaled = true;
				var task =
					Owner.Scene.CreateParallelTasks(
						topRoom.ScaleBehavior.CreateScaleInTask(),
						frozzenScaleBehavior.CreateScaleInTask()).WaitAll();
				return task;
			});
		}

		/// <summary>
		/// Does nothing unless the top room is scaled. After both scale-outs end, it restores the
		/// draw order only if the entity has not been disposed in the meantime.
		/// </summary>
		public ITask CreateScaleOutTopRoomTask() {
			return Owner.Scene.CreateTask(() => {
				if (!isTopScaled || this.IsEmpty) {
					return Owner.Scene.CreateEmptyTask();
				}

				var topRoom = this.visibleRooms.First();

				var task =
					Owner.Scene.CreateParallelTasks(
						topRoom.ScaleBehavior.CreateScaleOutTask(),
						frozzenScaleBehavior.CreateScaleOutTask()).WaitAll()
							.ContinueWith(() => {
								if (!topRoom.Entity.IsDisposed) {
									topRoom.Transform2D.LocalDrawOrder = DRAWORDER_DEC;
									frozzenTransform.LocalDrawOrder = topRoom.Transform2D.LocalDrawOrder - 0.01f;
									isTopScaled = false;
								}
							});
				return task;
			});
		}

		/// <summary>
		/// Acts only on a scaled top room, such as a pending one: it flips the room face up, scales
		/// it and the frozen effect out, then drops the shadow and shows the type icon.
		/// </summary>
		public ITask CreateFlipUpTopRoomTask() {
			return Owner.Scene.CreateTask(() => {
				if (!isTopScaled || this.IsEmpty) {
					return Owner.Scene.CreateEmptyTask();
				}

				var topRoom = this.visibleRooms.First();

				var task =
					topRoom.FlipBehavior.CreateFaceUpTask()
						   .ContinueWith(
							   topRoom.ScaleBehavior.CreateScaleOutTask(),
							   frozzenScaleBehavior.CreateScaleOutTask()).WaitAll()
								.ContinueWith(() => {
									if (!topRoom.Entity.IsDisposed) {
										topRoom.Transform2D.LocalDrawOrder = DRAWORDER_DEC;
										frozzenTransform.LocalDrawOrder = topRoom.Transform2D.LocalDrawOrder - 0.01f;
										topRoom.Attributes.IsShadowVisible = false;
										topRoom.Attributes.IsRoomTypeIconVisible = true;
										isTopScaled = false;
									}
								});
				return task;
			});
		}

		#region Highlight Methods

		/// <summary>
		/// Only the top room is checked, matched by UniqueID, so the dictionary holds at most one
		/// entry. A green glow also starts particles and the sparkle loop, and it scales the room
		/// in if it is below its maximum scale.
		/// </summary>
		public IDictionary<LogicCardBase, Entity> HighLightCards(IEnumerable<LogicCardBase> cards, BorderStyles borderStyle) {
			var entities = new Dictionary<LogicCardBase, Entity>();

			var topRoom = visibleRooms.FirstOrDefault();
			if (topRoom != null) {
				var logicTopCard = topRoom.Attributes.LogicCard as LogicCardBase;
				if (cards.Any(c => c.UniqueID == logicTopCard.UniqueID)) {
					entities.Add(logicTopCard, topRoom.Entity);
					topRoom.Attributes.BorderStyle = borderStyle;
					topRoom.FlipBehavior.IsFaceUp = true;

					if (borderStyle == BorderStyles.GreenGlow) {
						topRoom.Attributes.EmitParticles = true;

						this.audioService.PlayLoopSound(SfxLoop.sfx_sparklecard);

						if (TopRoom.Transform2D.Scale != TopRoom.ScaleBehavior.MaxScale) {
							this.scaledOnGreenHighlight = true;
							this.CreateScaleInTopRoomTask().Run();
						}
					}
				}
			}
			return entities;
		}

		/// <summary>
		/// Set only when a green highlight triggered the scale-in, so the cleanup reverses only
		/// that scaling.
		/// </summary>
		private bool scaledOnGreenHighlight;

		/// <summary>
		/// The green-glow cleanup runs whatever the argument is. A null style clears any border;
		/// otherwise only a matching border is cleared.
		/// </summary>
		public void CleanHighLightCards(BorderStyles? borderStyle) {
			var topRoom = visibleRooms.FirstOrDefault();
			if (topRoom != null) {
				if (topRoom.Attributes.BorderStyle == BorderStyles.GreenGlow) {
					topRoom.Attributes.EmitParticles = false;

					this.audioService.StopLoopSound(SfxLoop.sfx_sparklecard);

					if (this.scaledOnGreenHighlight) {
						this.CreateScaleOutTopRoomTask().Run();
						this.scaledOnGreenHighlight = false;
					}
				}
				if (!borderStyle.HasValue || topRoom.Attributes.BorderStyle == borderStyle.Value) {
					topRoom.Attributes.BorderStyle = BorderStyles.None;
				}
			}
		}

		#endregion
	}
}
