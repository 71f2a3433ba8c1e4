/*
 * Exposes a card's display state (enabled look, border style, ability border, room type icon,
 * shadow, boss icon, drag, particles and color amount) and turns each setter into work on other
 * components of the owner entity or its children. Every accessor looks the component up again on
 * each use, so the owner must already carry them and have children named "Particles" and
 * "CardGlow". The ability border and room type icon are child entities created on first use and
 * then faded, moved or scaled with parallel tasks. Those two visibility setters only record their
 * flag before initialization, and Initialize applies any flag that is set. The sparkle loop sound
 * is stopped when particles turn off and on Dispose.
 */
using System;
using DBM.Extensions;
using static DBM.Resources.Atlas;
using static DBM.Resources.Audio;
using DBM.Scenes.GamePlay.Components;
using DBM.Services;
using DBMGameModel.Logic;
using WaveEngine.Components.Gestures;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Extensions.Resources;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.Services;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Framework;
using WaveEngine.Components.Particles;
using DBM.Common.Entities;

namespace DBM.Common.Components
{
	public class CardAttributesComponent : Component, IDisposable
	{
		#region Fields
		bool isCardEnabled;
		AudioService audioService;
		bool emitParticles;
		bool isRoomAbilityBorderVisible;
		bool isRoomTypeIconVisible;
        /// <summary>
        /// Null means the card shows no boss icon; any assignment goes through BossOwnerIcon so the
        /// child entity is rebuilt or removed.
        /// </summary>
        Boss bossOwnerIcon;
		#endregion

		#region Properties
		// Model Data
		/// <summary>
		/// Gets the card entity.
		/// </summary>
		/// <value>The card entity.</value>
		public CardEntity CardEntity{ get; private set; }

		// Behaviour
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="DBM.Common.Components.CardAttributesComponent"/> is card enabled.
		/// </summary>
		/// <value><c>true</c> if is card enabled; otherwise, <c>false</c>.</value>
		public bool IsCardEnabled
		{
			get
			{
				return this.isCardEnabled;
			}

			set
			{
				// Animates only once initialized and when the value really changes; before
				// initialization, or when the value is the same, the end state is applied at once
				// below.
				if (this.isInitialized && this.isCardEnabled != value)
				{
                    // Sets the fade floor to 0.8, the same opacity the instant disabled path below
                    // uses, so both paths end at the same look.
                    this.cardFadeBehavior.MinOpacity = 0.8f;
					if (value)
					{
						// is cardEnabled
						ITask enabledTack = TaskFactory.CreateParallelTasks(Owner.Scene, 
							this.colorFadeBehavior.CreateFadeInTask(), 
							this.cardFadeBehavior.CreateFadeInTask()
						).WaitAll();

						enabledTack.Run();
					}
					else
					{
						// is cardDisabled
						ITask disabledTask = TaskFactory.CreateParallelTasks(Owner.Scene, 
							this.colorFadeBehavior.CreateFadeOutTask(), 
							this.cardFadeBehavior.CreateFadeOutTask()
						).WaitAll();

						disabledTask.Run();
					}
				}
				else
				{
					// Instant path: enabled means full color and opacity 1, disabled means color
					// amount 0 and opacity 0.8.
					if (value)
					{
						this.ColorAmount = 1;
						this.transform2D.Opacity = 1;
					}
					else
					{
						this.ColorAmount = 0;
						this.transform2D.Opacity = 0.8f;
					}
				}

				// Stored last so the comparison at the top of the setter still sees the old value.
				this.isCardEnabled = value;
			}
		}

		/// <summary>
		/// Gets the logic card.
		/// </summary>
		/// <value>The logic card.</value>
		public ILogicCard LogicCard { get; private set; }

        public BorderStyles BorderStyle
        {
            get
            {
                // Delegates to the border behavior on the "CardGlow" child, which swaps the sprite
                // and fades it once it is initialized.
                return this.cardBorderBehavior.BorderStyle;
            }

            set
            {
                this.cardBorderBehavior.BorderStyle = value;
            }
        }
            
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="DBM.Common.Components.CardAttributesComponent"/> is room ability border visible.
		/// </summary>
		/// <value><c>true</c> if is ability border visible; otherwise, <c>false</c>.</value>
		public bool IsAbilityBorderVisible
		{
			get
			{
				return this.isRoomAbilityBorderVisible;
			}

			set
			{
				// Acts only on a change; before initialization it just records the flag, and
				// Initialize creates and shows the border.
				if (this.isRoomAbilityBorderVisible != value)
				{
					this.isRoomAbilityBorderVisible = value;

					if (this.isInitialized)
					{
						this.UpdateRoomAbilityBorder();
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="DBM.Common.Components.CardAttributesComponent"/> is room type icon visible.
		/// </summary>
		/// <value><c>true</c> if is room type icon visible; otherwise, <c>false</c>.</value>
		public bool IsRoomTypeIconVisible
		{
			get
			{
				return this.isRoomTypeIconVisible;
			}

			set
			{
				// Acts only on a change; before initialization Initialize picks up a true flag and
				// builds the icon then.
				if (this.isRoomTypeIconVisible != value)
				{
					this.isRoomTypeIconVisible = value;

					if (this.isInitialized)
					{
						this.UpdateRoomTypeIcon();
					}
				}
			}
		}

		public bool IsShadowVisible
		{
			get
			{
				return this.cardShadowBehavior.IsVisible;
			}

			set
			{
				this.cardShadowBehavior.IsVisible = value;
			}
		}

        public Boss BossOwnerIcon
		{ 
			get 
			{
                return this.bossOwnerIcon;
			} 
			set 
			{
				// Rebuilds the icon on every assignment, even with the same boss; null removes it.
				this.bossOwnerIcon = value;
				this.UpdateBossOwnerIcon();
			} 
		}

		public bool IsDragEnabled
		{
			get
			{
				// Drag is the Translation bit of the gesture flags; other enabled gestures are
				// kept by the bitwise or and and-not below. For example, Tap plus Translation set
				// to false leaves only Tap.
				return (this.touchGestures.EnabledGestures & SupportedGesture.Translation) != SupportedGesture.None;
			}

			set
			{
				if (value)
				{
					this.touchGestures.EnabledGestures |= SupportedGesture.Translation;
				}
				else
				{
					this.touchGestures.EnabledGestures &= ~SupportedGesture.Translation;
				}
			}
		}

		public bool EmitParticles
		{
			get
			{
				return this.emitParticles;
			}

			set
			{
				if (this.emitParticles != value)
				{
					this.emitParticles = value;

					// Turning particles off also stops the sparkle loop; turning them on does not
					// start the sound here.
					if (!this.emitParticles)
					{
						this.audioService.StopLoopSound(SfxLoop.sfx_sparklecard);
					}

					this.particleSystem.Emit = this.emitParticles;
				}
			}
		}

		public float ColorAmount
		{
			get
			{
				// With no CardMaterial on the owner, the getter reports full color (1) and the
				// setter does nothing.
				CardMaterial cm = this.cardMaterial;
				if(cm != null)
				{
					return cm.Amount;
				}
				return 1.0f;
			}

			set
			{
				CardMaterial cm = this.cardMaterial;
				if(cm != null)
				{
					cm.Amount = value;
				}
			}
		}
		#endregion

		#region Internal Framework Component Accesors
		/// <summary>
		/// These accessors are not cached: each use runs a fresh lookup on the owner, so they
		/// follow components that are added or replaced later.
		/// </summary>
		Transform2D transform2D
		{
			get
			{
				return this.Owner.FindComponent<Transform2D>();
			}
		}

		TouchGestures touchGestures
		{
			get
			{
				return this.Owner.FindComponent<TouchGestures>();
			}
		}

		Drawable2D drawable2D
		{
			get
			{
				return this.Owner.FindComponent<Drawable2D>(false);
			}
		}

		CardMaterial cardMaterial
		{
			get
			{
				Material2D material2D = this.Owner.FindComponent<Material2D>();
				if (material2D != null)
				{
					return material2D.Material as CardMaterial;
				}
				return null;
			}
		}

		ParticleSystem2D particleSystem
		{
			get
			{
				// Needs a child named "Particles" that carries a ParticleSystem2D.
				return this.Owner.FindChild("Particles").FindComponent<ParticleSystem2D>();
			}
		}

		BaseBorderBehavior cardBorderBehavior
		{
			get
			{
				return this.Owner.FindChild("CardGlow").FindComponent<BaseBorderBehavior>(false);
			}
		}

		FadeBehavior cardFadeBehavior
		{
			get
			{
				return this.Owner.FindComponent<FadeBehavior>();
			}
		}

        AnimationUI animationUI
        {
            get
            {
                return this.Owner.FindComponent<AnimationUI>();
            }
        }
			
		ColorFadeBehavior colorFadeBehavior
		{
			get
			{
				return this.Owner.FindComponent<ColorFadeBehavior>();
			}
		}

		CardShadowBehavior cardShadowBehavior
		{
			get
			{
				return this.Owner.FindComponent<CardShadowBehavior>();
			}
		}
		#endregion

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="DBM.Common.Components.CardAttributesComponent"/> class.
		/// </summary>
		public CardAttributesComponent(ILogicCard logicCard, CardEntity baseDecorator)
		{
			// Default values
			this.isCardEnabled = true;

			// Setup
			this.LogicCard = logicCard;
			this.CardEntity = baseDecorator;
			// The audio service is fetched once, here, and reused by EmitParticles and Dispose.
			this.audioService = WaveServices.GetService<AudioService>();
		}
		#endregion

		#region Life cycle
		/// <summary>
		/// Initialize this instance.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();

			// Applies visibility flags set before initialization; a false flag needs nothing,
			// because the child entity does not exist yet.
			if(!this.isInitialized)
			{
				if(this.isRoomAbilityBorderVisible)
				{
					this.UpdateRoomAbilityBorder();
				}

				if(this.isRoomTypeIconVisible)
				{
					this.UpdateRoomTypeIcon();
				}
			}
		}

		/// <summary>
		/// Stops the sparkle sound loop if particles are being emitted.
		/// </summary>
		public void Dispose()
		{
			if(this.emitParticles)
			{
				this.audioService.StopLoopSound(SfxLoop.sfx_sparklecard);
			}
		}
		#endregion

		#region Internal Methods

		/// <summary>
		/// Updates the room type icon.
		/// </summary>
		void UpdateRoomTypeIcon()
		{
			// Two-stage method: the first call builds the hidden icon and calls itself again, and
			// the second call finds the child and animates it.
			Entity roomIconEntity = this.Owner.FindChild("RoomIcon");

			if(roomIconEntity == null)
			{
				// Cannot find room icon so we have to create it
				Room room = this.LogicCard as Room;
				Type layerType = this.Owner.FindComponent<Material2D>(false).Material.LayerType;

				InGameGUI textureEnum;
				// A Monster room gets the monster icon, and every other room type gets the hero
				// icon; IsAdvanced picks the advanced variant of either.
				if(room.RoomType == DBMGameModel.Info.RoomInfo.RoomTypes.Monster)
				{
					textureEnum = (room.IsAdvanced) ? InGameGUI.card_top_type_monster_advanced : InGameGUI.card_top_type_monster;
				}
				else
				{
					textureEnum = (room.IsAdvanced) ? InGameGUI.card_top_type_hero_advanced : InGameGUI.card_top_type_hero;
				}

				// Created invisible at (-130, -200), the hidden position the fade-out path also
				// moves it back to.
				roomIconEntity = new Entity("RoomIcon")
					.AddComponent(new Transform2D()
						{
							LocalX = -130,
							LocalY = -200,                      
							Origin = Vector2.Center, 
							LocalDrawOrder = -9 * CardEntity.ChildsDraworderMultiplier, 
							Opacity = 0
						})
					.AddComponent(new AnimationUI())
					.AddComponent(new MovementBehavior())
					.AddComponent(new ScaleEffectBehavior(TimeSpan.FromSeconds(0.3))
						{
							EasingFunction = new CubicEase(),
							MinScale = Vector2.One,
							MaxScale = new Vector2(2.0f)
						})
					.AddComponent(new FadeBehavior(TimeSpan.FromSeconds(0.3)))
					.AddComponent(new SpriteAtlasEnum(textureEnum))
					.AddComponent(new SpriteAtlasRenderer(layerType));

				this.Owner.AddChild(roomIconEntity);

				// Runs the animation branch now, or, if the owner is not initialized yet, once it
				// is.
				if(this.isInitialized)
				{
					this.UpdateRoomTypeIcon();
				}
				else
				{
					this.Owner.SetOnInitializedAction(UpdateRoomTypeIcon);
				}
			}
			else
			{
				// We already have the room icon
				Drawable2D d2DFrame = roomIconEntity.FindComponent<Drawable2D>(false);
				MovementBehavior movementBehavior = roomIconEntity.FindComponent<MovementBehavior>();
				FadeBehavior fadeBehavior = roomIconEntity.FindComponent<FadeBehavior>();
				ScaleEffectBehavior scaleBehavior = roomIconEntity.FindComponent<ScaleEffectBehavior>();

				// The card may have changed layer since the icon was created, so the icon is moved
				// to the card's current layer before animating.
				if (d2DFrame.LayerType != this.drawable2D.LayerType)
				{
					roomIconEntity.ChangeLayer(this.drawable2D.LayerType, null, true);
				}

				if (this.isRoomTypeIconVisible)
				{
					// Showing moves the icon 15 units left and up to (-145, -215) while it fades
					// in and scales from 1 toward 2 over 0.3 s; hiding reverses this.
					ITask visibleTask = TaskFactory.CreateParallelTasks(this.Owner.Scene, 
						movementBehavior.CreateMovementTask(new Vector2(-145, -215), TimeSpan.FromSeconds(0.3), true, new CubicEase()),
						fadeBehavior.CreateFadeInTask(),
						scaleBehavior.CreateScaleInTask()).WaitAll();

					visibleTask.Run();
				}
				else
				{
					ITask invisibleTask = TaskFactory.CreateParallelTasks(this.Owner.Scene, 
						movementBehavior.CreateMovementTask(new Vector2(-130, -200), TimeSpan.FromSeconds(0.3), true, new CubicEase()),
						fadeBehavior.CreateFadeOutTask(),
						scaleBehavior.CreateScaleOutTask()).WaitAll();

					invisibleTask.Run();
				}
			}
		}

		/// <summary>
		/// Updates the room ability border.
		/// </summary>
		void UpdateRoomAbilityBorder()
		{
			// Same two-stage pattern as UpdateRoomTypeIcon: build the hidden border child, then
			// call again to fade it.
			Entity hability = this.Owner.FindChild("CardAbilityBorder");

			if (hability == null)
			{
				// Cannot find Ability border so we have to create it
				Type layerType = this.Owner.FindComponent<Material2D>(false).Material.LayerType;

				// The border sits 116 units below the card center, drawn just behind it, and
				// starts at opacity 0.
				hability = new Entity("CardAbilityBorder")
					.AddComponent(new Transform2D() { Opacity = 0, Origin = Vector2.Center, LocalDrawOrder = -0.100f, LocalPosition = new Vector2(0, 116) })
					.AddComponent(new PulseBehavior(InGameGUI.card_border_ability_pulse, 3) { MinScale = new Vector2(1.0f), MaxScale = new Vector2(1.4f) })
					.AddComponent(new SimpleTimerBehavior(TimeSpan.FromSeconds(3)) { IsLoopEnable = true })
					.AddComponent(new RectangleCollider2D())
					.AddComponent(new TouchGestures())
					.AddComponent(new FadeBehavior(TimeSpan.FromSeconds(0.3)))
					.AddComponent(new SpriteAtlasEnum(InGameGUI.card_border_ability_glow))
					.AddComponent(new SpriteAtlasRenderer(layerType));

				this.Owner.AddChild(hability);

				SimpleTimerBehavior simpleTimer = hability.FindComponent<SimpleTimerBehavior>();
				PulseBehavior pulseBehavior = hability.FindComponent<PulseBehavior>();

				// The looping 3-second timer plays one pulse per tick; it starts at creation, so
				// it keeps ticking whether or not the border is faded in.
				simpleTimer.TimeIsUp += (s, e) =>
				{										
					pulseBehavior.PlayTask().Run();									
				};

				// Run this behavior
				simpleTimer.Run();

				// Fades now if initialized, otherwise after the owner initializes.
				if(this.isInitialized)
				{
					this.UpdateRoomAbilityBorder();
				}
				else
				{
					this.Owner.SetOnInitializedAction(UpdateRoomAbilityBorder);
				}
			}
			else
			{
				// We already have the Ability border
				Drawable2D d2DFrame = hability.FindComponent<Drawable2D>(false);
				FadeBehavior fadeBehavior = hability.FindComponent<FadeBehavior>();

				// Keeps the border on the card's current layer before fading.
				if (d2DFrame.LayerType != this.drawable2D.LayerType)
				{
					hability.ChangeLayer(this.drawable2D.LayerType, null, true);
				}

				if (this.isRoomAbilityBorderVisible)
				{
					fadeBehavior.CreateFadeInTask().Run();
				}
				else
				{
					fadeBehavior.CreateFadeOutTask().Run();
				}
			}
		}

        void UpdateBossOwnerIcon()
		{
            if (this.bossOwnerIcon != null)
            {
                Type layerType = this.Owner.FindComponent<Material2D>(false).Material.LayerType;

                // The boss icon sprite comes from CardAssetService for the given boss.
                TextureAtlasInfo bossInfo = WaveServices.GetService<CardAssetService>()
                            .GetBossIconAsset(this.bossOwnerIcon);

                Entity bossIcon = new Entity("BossIcon")
                    .AddComponent(new Transform2D()
                    {
                        LocalY = -230,
                        Origin = Vector2.Center,
                        LocalDrawOrder = -7 * CardEntity.ChildsDraworderMultiplier,
                        LocalScale = new Vector2(1.3f),
                    })

                    // Visuals Components
                    .AddComponent(new FadeBehavior(TimeSpan.FromSeconds(0.3)))
                    .AddComponent(new SpriteAtlasInfo(bossInfo))
                    .AddComponent(new SpriteAtlasRenderer(layerType));

                // The old "BossIcon" child is removed before the new one is added, so the card
                // keeps at most one boss icon.
                this.Owner.RemoveChild("BossIcon");
                this.Owner.AddChild(bossIcon);
            }
            else
            {
                this.Owner.RemoveChild("BossIcon");
            }
        }

		#endregion
    }
}
