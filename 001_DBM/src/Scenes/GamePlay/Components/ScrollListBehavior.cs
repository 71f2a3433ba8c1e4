/*
 * Scrolls a panel of item entities along one axis with touch drags. Initialize creates a
 * "Container" child entity and parents under it the entities queued by AddElement(Entity, ...).
 * Scrolling moves only that container's LocalX or LocalY, chosen by Type. TouchMoved shifts the
 * container by the drag delta and stores that delta as inertia. After TouchReleased, Update pulls
 * the position back toward MinPosition/MaxPosition when it is outside them, or keeps it moving
 * with decaying inertia when it is inside. Taps hit-test ScrollItems' colliders, move the
 * selection to the tapped item and raise CardSelected. Every position write goes through SetPos,
 * which clamps to the limits widened by Amplitude.
 */
using System;
using System.Collections.Generic;
using DBM.Common;
using DBM.Resources;
using DBM.Scenes.MainMenu.Entities;
using DBM.Services;
using WaveEngine.Common.Math;
using WaveEngine.Components.Animation;
using WaveEngine.Components.Gestures;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Components.UI;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.GamePlay.Components
{
	public abstract class ScrollListBehavior : Behavior
	{
		#region Properties


		[RequiredComponent]
		protected Transform2D ownerTransform2D;

		[RequiredComponent]
		protected TouchGestures TouchGestures;

		public float DrawOrder { get; set; }

		public Vector2 MinPosition { get; set; }

		public Vector2 MaxPosition { get; set; }

		public Vector2 MinScale { get; set; }

		public Vector2 MaxScale { get; set; }

		public TimeSpan EffectDuration { get; set; }

		public float TotalWidth
		{
			// Span from the first to the last column: with 9 items, 2 lines and width 300, (8 / 2)
			// * 300 = 1200; integer division drops a partial column.
			get { return ((ScrollItems.Count - 1) / Lines) * ItemSize.X; }
		}

		public float TotalHeight
		{
			// Span from the first to the last row, ignoring Lines: 5 items of height 400 give
			// 1600.
			get { return ((ScrollItems.Count - 1) * ItemSize.Y); }
		}

		#endregion


		public EventHandler CardSelected;

		public ScrollType Type { get; set; }

		public int Lines { get; set; }

		public float Amplitude { get; set; }

		public Vector2 ItemSize { get; set; }

		public Vector2 PanelSize { get; set; }

		/// <summary>
		/// Items used for tap hit-testing and selection; they are filled by
		/// AddElement(ScrollItemComponent) and kept apart from scrollItemsEntity, which holds the
		/// entities placed in the container.
		/// </summary>
		public List<ScrollItemComponent> ScrollItems;

		public ScrollListBehavior()
		{
			this.Lines = 1;
			this.ScrollItems = new List<ScrollItemComponent>();
			this.scrollItemsEntity = new List<Entity>();
			// Until a caller sets them, the limits are effectively unbounded, so no spring-back
			// happens.
			this.MinPosition = new Vector2(-float.MaxValue);
			this.MaxPosition = new Vector2(float.MaxValue);
			this.ItemSize = new Vector2(300, 400);
			this.PanelSize = new Vector2(1300, 800);
			this.Type = ScrollType.Horizontal;
		}

		protected override void Initialize()
		{
			base.Initialize();

			// The container is built and filled only on first initialization; entities queued
			// later are not parented by this method.
			if (!this.isInitialized)
			{
				// Starting as true means Update applies neither spring-back nor inertia until the
				// first TouchReleased.
				this.isDragging = true;

				this.containerPanel = new Entity("Container")
					.AddComponent(new Transform2D() { DrawOrder = this.DrawOrder });
				this.containerPanelTransform2D = this.containerPanel.FindComponent<Transform2D>();

				this.Owner.AddChild(this.containerPanel);

				foreach (Entity item in this.scrollItemsEntity)
				{
					this.containerPanel.AddChild(item);
				}
			}
		}

		protected Entity containerPanel;

		protected Transform2D containerPanelTransform2D;

		/// <summary>
		/// MaxScale, MinScale and EffectDuration are read at this call, so set them before adding
		/// items; the entity joins the container in Initialize.
		/// </summary>
		public virtual void AddElement(Entity item, Enum borderEnum, Type layerType)
		{

			Entity entity = item
				.AddComponent(new AnimationUI())
				.AddComponent(new RectangleCollider2D());

			ScaleEffectBehavior scale = new ScaleEffectBehavior(this.EffectDuration) { MaxScale = this.MaxScale, MinScale = this.MinScale };
			scale.EasingFunction = new CubicEase() { EasingMode = EasingMode.EaseIn };

			entity.AddComponent(scale);
			this.scrollItemsEntity.Add(item);
		}

		protected List<Entity> scrollItemsEntity;
		protected bool isDragging;
		protected Vector2 inertia;
		private AudioService audioService;


		public virtual void SetSelected(int index)
		{
			// The index must be within ScrollItems; the item also becomes the one a later tap
			// deselects.
			ScrollItems[index].IsSelected = true;
			previousSelected = ScrollItems[index];
		}

		public virtual void AddElement(ScrollItemComponent item)
		{
			ScrollItems.Add(item);
		}

		public List<Vector2> GetPositions(int length)
		{
			// Returns item centers: half an item plus a cell offset. Horizontal fills each column
			// down through Lines rows, then moves right: with Lines = 2, items 0 to 3 get cells
			// (0,0), (0,1), (1,0), (1,1). Vertical only increases the row.
			List<Vector2> result = new List<Vector2>();

			int x = 0;
			int y = 0;
			for (int i = 0; i < length; i++)
			{
				result.Add(this.ItemSize / 2f + (this.ItemSize * new Vector2(x, y)));

				if (this.Type == ScrollType.Horizontal)
				{
					y++;
					if (y >= this.Lines)
					{
						x++;
						y = 0;
					}
				}
				else if (this.Type == ScrollType.Vertical)
				{
					y++;
				}
			}

			return result;
		}

		protected override void ResolveDependencies()
		{
			base.ResolveDependencies();

			this.audioService = WaveServices.GetService<AudioService>();

			// PanelSize is read here, so it must be set before dependencies are resolved.
			this.ownerTransform2D.Rectangle = new RectangleF(0, 0, this.PanelSize.X, this.PanelSize.Y);

			// These handlers are removed again in DeleteDependencies.
			this.TouchGestures.TouchReleased += this.TouchGestures_TouchReleased;
			this.TouchGestures.TouchMoved += this.TouchGestures_TouchMoved;
			this.TouchGestures.TouchTap += this.TouchGestures_TouchTap;
		}

		/// <summary>
		/// The last item selected by a tap or by SetSelected; it is deselected when a tap selects
		/// another item.
		/// </summary>
		ScrollItemComponent previousSelected;
		public virtual void TouchGestures_TouchTap(object sender, GestureEventArgs e)
		{
			foreach (var item in this.ScrollItems)
			{
				// The first item whose collider holds the tap point wins. CardSelected fires with
				// that item as sender even if it was already selected.
				if (item.Collider.Contain(e.GestureSample.Position))
				{
					if (!item.IsSelected)
					{
						item.IsSelected = true;

						if (previousSelected != null)
						{
							previousSelected.IsSelected = false;
						}

						previousSelected = item;
					}
					if (this.CardSelected != null)
					{
						this.CardSelected(item, EventArgs.Empty);
					}
					break;
				}
			}
		}

		protected override void DeleteDependencies()
		{
			base.DeleteDependencies();
			this.TouchGestures.TouchReleased -= this.TouchGestures_TouchReleased;
			this.TouchGestures.TouchMoved -= this.TouchGestures_TouchMoved;
			this.TouchGestures.TouchTap -= this.TouchGestures_TouchTap;
		}

		private void TouchGestures_TouchMoved(object sender, GestureEventArgs e)
		{
			this.isDragging = true;
			float newPos = 0f;

			if (this.Type == ScrollType.Horizontal)
			{
				newPos = this.GetPos() + e.GestureSample.DeltaTranslation.X;
			}
			else
			{
				newPos = this.GetPos() + e.GestureSample.DeltaTranslation.Y;
			}

			// The full 2D delta is stored, but GetInertia later reads only the scroll axis.
			this.inertia = e.GestureSample.DeltaTranslation;
			SetPos(newPos);
		}

		private void TouchGestures_TouchReleased(object sender, GestureEventArgs e)
		{
			this.isDragging = false;
		}

		protected override void Update(TimeSpan gameTime)
		{
			if (!this.isDragging)
			{
				// Outside the limits, each frame closes 40% of the gap: 500 with max 300 becomes
				// 420, then 372. Inside them, inertia is added and shrunk by 10% per frame until
				// its length drops to 0.01 or below, when it is zeroed.
				float actual = this.GetPos();

				if (actual > GetMax())
				{
					SetPos(MathHelper.Lerp(actual, GetMax(), 0.4f));
				}
				else if (actual < GetMin())
				{
					SetPos(MathHelper.Lerp(actual, GetMin(), 0.4f));
				}
				else
				{
					//slow down
					if (this.inertia.Length() > 0.01f)
					{
						float newPos = this.GetPos() + GetInertia();
						this.SetPos(newPos);
						this.inertia = Vector2.Lerp(this.inertia, Vector2.Zero, 0.1f);
					}
					else
					{
						this.inertia = Vector2.Zero;
					}
				}
			}
		}

		protected float GetPos()
		{
			if (this.Type == ScrollType.Horizontal)
			{
				return this.containerPanelTransform2D.LocalX;
			}
			else
			{
				return this.containerPanelTransform2D.LocalY;
			}
		}

		protected void SetPos(float newPos)
		{
			if (this.Type == ScrollType.Horizontal)
			{
				// The clamp lets a drag overshoot the limits by Amplitude, which Update then pulls
				// back once the drag ends.
				this.containerPanelTransform2D.LocalX = MathHelper.Clamp(newPos, this.MinPosition.X - Amplitude, this.MaxPosition.X + Amplitude);
			}
			else
			{
				this.containerPanelTransform2D.LocalY = MathHelper.Clamp(newPos, this.MinPosition.Y - Amplitude, this.MaxPosition.Y + Amplitude);
			}
		}

		protected float GetMax()
		{
			if (this.Type == ScrollType.Horizontal)
			{
				return this.MaxPosition.X;
			}
			else
			{
				return this.MaxPosition.Y;
			}
		}

		protected float GetMin()
		{
			if (this.Type == ScrollType.Horizontal)
			{
				return this.MinPosition.X;
			}
			else
			{
				return this.MinPosition.Y;
			}
		}

		protected float GetInertia()
		{
			if (this.Type == ScrollType.Horizontal)
			{
				return this.inertia.X;
			}
			else
			{
				return this.inertia.Y;
			}
		}
	}
}
