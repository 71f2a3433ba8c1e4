/*
 * Builds a card gallery screen with a narrow vertical selector on the left and six full-size card
 * scrolls on the right: boss, room, spell, item, ordinary hero and epic hero. CreateScene reads
 * the card catalogue from CardInfoService, splits it by card type, and gives each category its own
 * entity with a FadeBehavior and a TouchGestures. Only the boss scroll starts visible and
 * touchable. Picking a category in the selector raises CardSelected into ChangeSelected, which
 * chains a fade-out of the shown scroll and a fade-in of the chosen one through a shared task.
 * Tapping a card in a category scroll opens CardDetailScene as a modal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBM.Common.Components;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Factories;
using DBM.Resources;
using DBM.Scenes.GamePlay;
using DBM.Scenes.GamePlay.Components;
using DBM.Scenes.MainMenu.Entities;
using DBM.Services;
using DBMGameModel.Info;
using DBMGameModel.Logic;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Gestures;
using WaveEngine.Components.UI;
using WaveEngine.Extensions;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.Services;
using WaveEngine.Framework.UI;
using WaveEngine.Components.Graphics2D;

namespace DBM.Scenes.MainMenu
{
    public class GalleryScene : ModalScene
    {
        private CardAssetService assetService;
        private CardInfoService cardInfoService;

        /// <summary>
        /// One fade per category scroll. ChangeSelected chains their fade-out and fade-in tasks to
        /// switch between categories.
        /// </summary>
        private FadeBehavior bossFade;
        private FadeBehavior roomFade;
        private FadeBehavior spellFade;
        private FadeBehavior itemFade;
        private FadeBehavior heroFade;
        private FadeBehavior epicFade;

        /// <summary>
        /// Touch components of the category scrolls, kept so only the shown scroll takes input;
        /// ChangeSelected flips IsActive directly, not inside the fade task.
        /// </summary>
        private TouchGestures bossTouch;
        private TouchGestures roomTouch;
        private TouchGestures spellTouch;
        private TouchGestures itemTouch;
        private TouchGestures heroTouch;
        private TouchGestures epicTouch;

        /// <summary>
        /// Category scroll entities; their IsVisible is toggled inside the task chain so a scroll
        /// stays drawn while it fades out.
        /// </summary>
        private Entity bossScroll;
        private Entity roomScroll;
        private Entity spellScroll;
        private Entity itemScroll;
        private Entity heroScroll;
        private Entity epicScroll;

        /// <summary>
        /// The category currently on screen; ChangeSelected fades these out and then replaces them
        /// with the newly chosen category.
        /// </summary>
        private TouchGestures previousTouch;
        private FadeBehavior previousFade;
        private Entity previousScroll;

        /// <summary>
        /// Left-hand selector holding one representative card per category; its CardSelected drives
        /// ChangeSelected.
        /// </summary>
        private ScrollCardBehavior selectScrollBehavior;

        private TextDrawableBlock title;

        private bool fromGameplay = false;
        /// <summary>
        /// Task chain of the category switch in progress; its TaskState decides whether a new
        /// switch starts a fresh chain or is appended.
        /// </summary>
        private ITask currentChangeTask;

        public GalleryScene(bool fromGameplay)
        {
            // Kept for NavigatedBack, which closes the scene when true and pops the screen context
            // otherwise.
            this.fromGameplay = fromGameplay;
            // The black panel flag is the inverse of fromGameplay, so only a gallery opened from
            // the menu sets NoBlackPannel.
            this.NoBlackPannel = !fromGameplay;
        }

        protected override void CreateScene()
        {
            base.CreateScene();

            this.RenderManager.RegisterLayer(new WaveEngine.Framework.Graphics.GUILayer(RenderManager));

            this.BackgroundColor = Color.Black;

            // Back button
            var backButton = ControlsFactory.CreateEmptyBackButton(260, 150, -0.1f);
            // The back button routes through NavigatedBack, so both exit paths depend on
            // fromGameplay in the same way.
            backButton.ButtonTap += (s, e) => this.NavigatedBack();
            EntityManager.Add(backButton);

            //Logo
            var logo = ControlsFactory.CreateCardGaleryLogo();
            logo.AddComponent(new EdgeAlignmentComponent() { VerticalAlignment = VerticalAlignment.Top, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 30, 30, 0) });
            EntityManager.Add(logo);

            //Top
            var top = new Entity()
                .AddComponent(new Transform2D() { DrawOrder = -1f})
                .AddComponent(new SpriteAtlasEnum(Atlas.InGameGUI.card_gallery_top))
                .AddComponent(new WaveEngine.Components.Graphics2D.SpriteAtlasRenderer(CustomLayers.BackAlphaLayer));

            var topTransform = top.AddComponent(new EdgeAlignmentComponent() { VerticalAlignment = VerticalAlignment.Top, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(0) });

            EntityManager.Add(topTransform);

            var categories = new Entity()
               .AddComponent(new Transform2D() { DrawOrder = -0.5f})
               .AddComponent(new SpriteAtlasEnum(Atlas.InGameGUI.bg_top))
               .AddComponent(new WaveEngine.Components.Graphics2D.SpriteAtlasRenderer(CustomLayers.BackAlphaLayer));
             

            //Menu categories
            var topCategories = categories.AddComponent(new EdgeAlignmentComponent() { VerticalAlignment = VerticalAlignment.Top, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(175, 0, 0, 0) });
            EntityManager.Add(topCategories);

            //Header title
            this.title = ControlsFactory.CreateArcadepixTB(0, 0, Color.White, null, 1.4f, -2f);
            this.title.HorizontalAlignment = HorizontalAlignment.Center;
            this.title.TextAlignment = WaveEngine.Components.UI.TextAlignment.Center;
            this.title.VerticalAlignment = VerticalAlignment.Top;
            this.title.Margin = new Thickness(0, 15, 0, 0);
            // Starts as the boss title to match the boss scroll, the only category visible at
            // startup; ChangeSelected rewrites it on each switch.
            this.title.Text = "BOSS CARDS";
            EntityManager.Add(this.title);

            //Vertical line
            var vertLine = ControlsFactory.CreateInGameVerticalLine(HorizontalAlignment.Left, CustomLayers.BackAlphaLayer, 175, -1f);
            EntityManager.Add(vertLine);

            //Left panel
            var leftPanel = ControlsFactory.CreateColorPanel(0, 70, 175, WaveServices.ViewportManager.VirtualHeight, Color.Black, CustomLayers.BackAlphaLayer, 1f, 0.4f);
            var leftTransform = leftPanel.AddComponent(new EdgeAlignmentComponent() { VerticalAlignment = VerticalAlignment.Top, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(0) });
            EntityManager.Add(leftPanel);

            //Background
            var background = ControlsFactory.CreateBackground(Sprites.Common.gallery_bg, 105f, 0);
            EntityManager.Add(background);

            #region Scrolls 

            this.assetService = WaveServices.GetService<CardAssetService>();
            this.cardInfoService = WaveServices.GetService<CardInfoService>();

            // Starts as an empty task so the first ChangeSelected can read TaskState without a
            // null check.
            this.currentChangeTask = TaskFactory.CreateEmptyTask(this);

            // All available decks except HiddenHeros are read first and HiddenHeros cards are
            // appended after them; the per-category OrderByDescending below re-sorts each list
            // anyway, so this order does not reach the scrolls.
            var allCards = cardInfoService.GetAvailableDecks().Except(new GameDecks[] { GameDecks.HiddenHeros });
            var BaseCardInfo = new List<CardInfo>();
            BaseCardInfo.AddRange(cardInfoService.GetCardInfoFromDeck(allCards, false));
            BaseCardInfo.AddRange(cardInfoService.GetCardInfoFromDeck(new GameDecks[] { GameDecks.HiddenHeros }, false));

            // Each category list is sorted by CardNumber from high to low, so index 0 is the
            // highest-numbered card of that type.
            var bossCards = BaseCardInfo.Where(c => c is BossInfo)
                                        .OrderByDescending(c => c.CardNumber).Cast<BossInfo>().ToList();

            var roomCards = BaseCardInfo.Where(c => c is RoomInfo)
                                        .OrderByDescending(c => c.CardNumber).Cast<RoomInfo>().ToList();

            var spellCards = BaseCardInfo.Where(c => c is SpellInfo)
                                         .OrderByDescending(c => c.CardNumber).Cast<SpellInfo>().ToList();

            var itemCards = BaseCardInfo.Where(c => c is ItemInfo)
                                        .OrderByDescending(c => c.CardNumber).Cast<ItemInfo>().ToList();

            // Heroes are split by HeroType into two separate scrolls; a HeroInfo whose type is
            // neither Ordinary nor Epic lands in neither list.
            var ordinaryHerosCards = BaseCardInfo.Where(c => c is HeroInfo)
                                                 .Cast<HeroInfo>()
                                                 .Where(h => h.HeroType == HeroInfo.HeroTypes.Ordinary)
                                                 .OrderByDescending(c => c.CardNumber).ToList();

            var epicHerosCards = BaseCardInfo.Where(c => c is HeroInfo)
                                             .Cast<HeroInfo>()
                                             .Where(h => h.HeroType == HeroInfo.HeroTypes.Epic)
                                             .OrderByDescending(c => c.CardNumber).ToList();

            // Used both as the Transform2D position and as the left/top margin of each category
            // scroll's EdgeAlignmentComponent.
            Vector2 initialPos = new Vector2(220, 220);

            // One representative per category, taken from index 0 of each list, so every category
            // list must hold at least one card or the indexer throws. The order Boss, Room, Spell,
            // Item, ordinary Hero, epic Hero fixes the selector order, and index 0 is the boss
            // card used by Start.
            var tempLogicCards = new List<LogicCardBase>();
            tempLogicCards.Add(new Boss(bossCards[0], -1));
            tempLogicCards.Add(new Room(roomCards[0], -1));
            tempLogicCards.Add(new Spell(spellCards[0], -1));
            tempLogicCards.Add(new Item(itemCards[0], -1));
            tempLogicCards.Add(new Hero(ordinaryHerosCards[0], -1));
            tempLogicCards.Add(new Hero(epicHerosCards[0], -1));

            // Single-column vertical strip whose panel is 170 wide, fitting the 175-wide left
            // panel; cards are scaled between 0.37 and 0.42.
            this.selectScrollBehavior = new ScrollCardBehavior()
            {
                Amplitude = 100,
                EffectDuration = TimeSpan.FromSeconds(0.2f),
                ItemSize = new Vector2(160, 230),
                PanelSize = new Vector2(170, 1080),
                MinScale = new Vector2(0.37f),
                MaxScale = new Vector2(0.42f),
                Lines = 1,
                Type = ScrollType.Vertical,
                DrawOrder = 0.1f
            };

            this.selectScrollBehavior.AddElements(tempLogicCards);

            // The lower scroll limit lets the strip move up until only 30% of the screen height is
            // left below its end. With a TotalHeight of 1400 and a virtual height of 1080,
            // MinPosition is -1400 + 324 = -1076, while MaxPosition 0 keeps the first card from
            // moving past the top.
            this.selectScrollBehavior.MinPosition = new Vector2(-selectScrollBehavior.TotalHeight + WaveServices.ViewportManager.VirtualHeight * 0.3f);
            this.selectScrollBehavior.MaxPosition = new Vector2(0);

            var selectScrollEntitiy = new Entity()
                .AddComponent(new Transform2D() { Position = new Vector2(10, 100) })
                .AddComponent(new RectangleCollider2D())
                .AddComponent(new DummyRenderer2D())
                .AddComponent(new TouchGestures())
                .AddComponent(this.selectScrollBehavior)
                .AddComponent(new EdgeAlignmentComponent() { HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(5, 0, 0, 0) });
            EntityManager.Add(selectScrollEntitiy);

            // Only the selector is wired to ChangeSelected; the category scrolls are wired to
            // ShowModalScene instead.
            this.selectScrollBehavior.CardSelected += this.ChangeSelected;

            // The boss scroll is the one category built visible, opaque and touch-active, matching
            // the initial title and the first selector card.
            var bossScrollBehavior = CreateScroll(bossCards);

            this.bossFade = new FadeBehavior(TimeSpan.FromSeconds(0.5f));
            this.bossScroll = new Entity()
                                  .AddComponent(new Transform2D() { Position = initialPos })
                                  .AddComponent(new RectangleCollider2D())
                                  .AddComponent(new DummyRenderer2D())
                                  .AddComponent(new TouchGestures())
                                  .AddComponent(new AnimationUI())
                                  .AddComponent(this.bossFade)
                                  .AddComponent(bossScrollBehavior)
                                  .AddComponent(new EdgeAlignmentComponent() { HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(initialPos.X, initialPos.Y, 0, 0) });


            // A tap on a card inside a category scroll opens its detail view rather than switching
            // category.
            bossScrollBehavior.CardSelected += this.ShowModalScene;

            // The recursive search finds the TouchGestures added in the chain above so it can be
            // toggled later.
            this.bossTouch = this.bossScroll.FindComponent<TouchGestures>(true);

            // Seeding the previous fade and touch with the boss category makes the first switch
            // fade the boss scroll out; previousScroll is not set here and is first assigned at
            // the end of ChangeSelected.
            this.previousFade = this.bossFade;
            this.previousTouch = this.bossTouch;

            EntityManager.Add(this.bossScroll);

            var roomScrollBehavior = CreateScroll(roomCards);
            this.roomFade = new FadeBehavior(TimeSpan.FromSeconds(0.5f));
            // Every other category starts hidden, at opacity 0 and with touch inactive, so the
            // fade-in in ChangeSelected starts from fully transparent.
            this.roomScroll = new Entity() { IsVisible = false }
                              .AddComponent(new Transform2D() { Position = initialPos, Opacity = 0 })
                              .AddComponent(new RectangleCollider2D())
                              .AddComponent(new DummyRenderer2D())
                              .AddComponent(new TouchGestures() { IsActive = false })
                              .AddComponent(new AnimationUI())
                              .AddComponent(this.roomFade)
                              .AddComponent(roomScrollBehavior)
                              .AddComponent(new EdgeAlignmentComponent() { HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(initialPos.X, initialPos.Y, 0, 0) });

            roomScrollBehavior.CardSelected += this.ShowModalScene;
            this.roomTouch = this.roomScroll.FindComponent<TouchGestures>(true);
            EntityManager.Add(this.roomScroll);

            var spellScrollBehavior = CreateScroll(spellCards);
            this.spellFade = new FadeBehavior(TimeSpan.FromSeconds(0.5f));
            this.spellScroll = new Entity() { IsVisible = false }
                              .AddComponent(new Transform2D() { Position = initialPos, Opacity = 0 })
                              .AddComponent(new RectangleCollider2D())
                              .AddComponent(new DummyRenderer2D())
                              .AddComponent(new TouchGestures() { IsActive = false })
                              .AddComponent(new AnimationUI())
                              .AddComponent(this.spellFade)
                              .AddComponent(spellScrollBehavior)
                              .AddComponent(new EdgeAlignmentComponent() { HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(initialPos.X, initialPos.Y, 0, 0) });

            spellScrollBehavior.CardSelected += this.ShowModalScene;
            this.spellTouch = this.spellScroll.FindComponent<TouchGestures>(true);
            EntityManager.Add(this.spellScroll);

            var itemScrollBehavior = CreateScroll(itemCards);
            this.itemFade = new FadeBehavior(TimeSpan.FromSeconds(0.5f));
            this.itemScroll = new Entity() { IsVisible = false }
                              .AddComponent(new Transform2D() { Position = initialPos, Opacity = 0 })
                              .AddComponent(new RectangleCollider2D())
                              .AddComponent(new DummyRenderer2D())
                              .AddComponent(new TouchGestures() { IsActive = false })
                              .AddComponent(new AnimationUI())
                              .AddComponent(this.itemFade)
                              .AddComponent(itemScrollBehavior)
                              .AddComponent(new EdgeAlignmentComponent() { HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(initialPos.X, initialPos.Y, 0, 0) });

            itemScrollBehavior.CardSelected += this.ShowModalScene;
            this.itemTouch = this.itemScroll.FindComponent<TouchGestures>(true);
            EntityManager.Add(this.itemScroll);

            var heroScrollBehavior = CreateScroll(ordinaryHerosCards);
            this.heroFade = new FadeBehavior(TimeSpan.FromSeconds(0.5f));
            this.heroScroll = new Entity() { IsVisible = false }
                              .AddComponent(new Transform2D() { Position = initialPos, Opacity = 0 })
                              .AddComponent(new RectangleCollider2D())
                              .AddComponent(new DummyRenderer2D())
                              .AddComponent(new TouchGestures() { IsActive = false })
                              .AddComponent(new AnimationUI())
                              .AddComponent(this.heroFade)
                              .AddComponent(heroScrollBehavior)
                              .AddComponent(new EdgeAlignmentComponent() { HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(initialPos.X, initialPos.Y, 0, 0) });

            heroScrollBehavior.CardSelected += this.ShowModalScene;
            this.heroTouch = this.heroScroll.FindComponent<TouchGestures>(true);
            EntityManager.Add(this.heroScroll);

            var epicScrollBehavior = CreateScroll(epicHerosCards);
            this.epicFade = new FadeBehavior(TimeSpan.FromSeconds(0.5f));
            this.epicScroll = new Entity() { IsVisible = false }
                              .AddComponent(new Transform2D() { Position = initialPos, Opacity = 0 })
                              .AddComponent(new RectangleCollider2D())
                              .AddComponent(new DummyRenderer2D())
                              .AddComponent(new TouchGestures() { IsActive = false })
                              .AddComponent(new AnimationUI())
                              .AddComponent(this.epicFade)
                              .AddComponent(epicScrollBehavior)
                              .AddComponent(new EdgeAlignmentComponent() { HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(initialPos.X, initialPos.Y, 0, 0) });

            epicScrollBehavior.CardSelected += this.ShowModalScene;
            this.epicTouch = this.epicScroll.FindComponent<TouchGestures>(true);
            EntityManager.Add(this.epicScroll);

            #endregion

        }

        public override void NavigatedBack()
        {
            // Opened from gameplay, the gallery closes itself as a modal; opened from the menu, it
            // is left by popping the screen context.
            if (fromGameplay)
            {
                this.CloseScene();
                return;
            }
            WaveServices.ScreenContextManager.Pop(true);
        }

        private void ChangeSelected(object card, EventArgs e)
        {
            // Get fade and scroll to show
            FadeBehavior currentFade = null;
            TouchGestures currentTouch = null;
            Entity currentScroll = null;

            // The selection sound plays before any checks, so it is heard even when the same
            // category is picked again.
            audioService.Play(Audio.Sfx.ui_button_select, false);


            var selectCard = card as ScrollCardComponent;

            if (selectCard != null)
            {

                // Hero is tested first and then split by HeroType. The two hero scrolls cannot be
                // told apart by the logic card class alone, since both representatives were built
                // as Hero.
                if (selectCard.ILogicCard is Hero)
                {
                    if ((selectCard.ILogicCard as Hero).HeroType == HeroInfo.HeroTypes.Ordinary)
                    {
                        currentFade = this.heroFade;
                        currentTouch = this.heroTouch;
                        currentScroll = this.heroScroll;
                        title.Text = "HERO CARDS";
                    }
                    else
                    {
                        currentFade = this.epicFade;
                        currentTouch = this.epicTouch;
                        currentScroll = this.epicScroll;
                        title.Text = "EPIC HERO CARDS";
                    }
                }
                else if (selectCard.ILogicCard is Spell)
                {
                    currentFade = this.spellFade;
                    currentTouch = this.spellTouch;
                    currentScroll = this.spellScroll;
                    title.Text = "SPELL CARDS";
                }
                else if (selectCard.ILogicCard is Item)
                {
                    currentFade = this.itemFade;
                    currentTouch = this.itemTouch;
                    currentScroll = this.itemScroll;
                    title.Text = "ITEM CARDS";
                }
                else if (selectCard.ILogicCard is Room)
                {
                    currentFade = this.roomFade;
                    currentTouch = this.roomTouch;
                    currentScroll = this.roomScroll;
                    title.Text = "ROOM CARDS";
                }
                else if (selectCard.ILogicCard is Boss)
                {
                    currentFade = this.bossFade;
                    currentTouch = this.bossTouch;
                    currentScroll = this.bossScroll;

                    title.Text = "BOSS CARDS";
                }
            }

            // check task state
            if (this.currentChangeTask.TaskState != TaskState.Running)
            {
                // cancel the previous one if needed
                if (this.currentChangeTask.TaskState == TaskState.Running ||
                    this.currentChangeTask.TaskState == TaskState.Error)
                {
                    // Cancelling before the chain is replaced keeps a task that ended in Error
                    // from lingering alongside the new one.
                    this.currentChangeTask.Cancel();
                }

                // A fresh empty root task, so the continuations below run in order: fade out the
                // old scroll, hide it, show the new one, fade it in.
                this.currentChangeTask = TaskFactory.CreateEmptyTask(this);

                // The old category fades out only when there is one and it differs from the new
                // one, so picking the shown category again leaves it untouched.
                if (previousFade != null && previousFade != currentFade)
                {
                    this.currentChangeTask = TaskFactory
                        .ContinueWith(this.currentChangeTask, this.previousFade.CreateFadeOutTask())
                        .ContinueWith(() =>
                        {
                            // Hiding waits until the fade-out finishes, so the old scroll stays
                            // drawn while its opacity drops.
                            this.previousScroll.IsVisible = false;
                        });




                    // Input is cut at once, outside the task, so the scroll that is leaving cannot
                    // be tapped during its fade-out.
                    this.previousTouch.IsActive = false;
                }

                if (previousFade != currentFade)
                {
                    // The new scroll becomes visible before its fade-in starts, since it was
                    // hidden at opacity 0.
                    this.currentChangeTask = TaskFactory
                        .ContinueWith(this.currentChangeTask,() =>
                            {
                                currentScroll.IsVisible = true;
                            })
                        .ContinueWith(currentFade.CreateFadeInTask());


                    // Input on the new scroll is enabled at once, not after the fade-in ends.
                    currentTouch.IsActive = true;
                }

                // run new task
                this.currentChangeTask.Run();
            }
            else
            {

                // While a switch is still running, the new fade-out and fade-in are appended to
                // the running chain, so they play after it. Run is not called again in this
                // branch.
                this.currentChangeTask = TaskFactory
                            .ContinueWith(this.currentChangeTask, this.previousFade.CreateFadeOutTask())
                            .ContinueWith(() =>
                            {
                                this.previousScroll.IsVisible = false;
                            });

                this.previousTouch.IsActive = false;


                this.currentChangeTask = TaskFactory
                        .ContinueWith(this.currentChangeTask, () =>
                            {
                                currentScroll.IsVisible = true;
                            })
                        .ContinueWith(currentFade.CreateFadeInTask());

                currentTouch.IsActive = true;
            }

            // The chosen category becomes the previous one, so the next switch fades it out. When
            // the sender is not a ScrollCardComponent, these become null.
            this.previousFade = currentFade;
            this.previousTouch = currentTouch;
            this.previousScroll = currentScroll;
        }

        /// <summary>
        /// Creates the scroll.
        /// </summary>
        /// <returns>The scroll.</returns>
        /// <param name="cards">Cards.</param>
        private ScrollCardBehavior CreateScroll(IEnumerable<CardInfo> cards)
        {
            // Category scrolls use larger items in two lines with cards face up. Their limits come
            // from TotalWidth, unlike the selector, whose limits come from TotalHeight.
            var dummyScroll = new ScrollCardBehavior
            {
                Amplitude = 100,
                EffectDuration = TimeSpan.FromSeconds(0.2f),
                ItemSize = new Vector2(310, 410),
                PanelSize = new Vector2(2500, 1080),
                MinScale = new Vector2(0.8f),
                MaxScale = new Vector2(0.85f),
                Lines = 2,
                IsFaceUp = true,
                DrawOrder = 0.3f
            };

            // Generate cards from info

            dummyScroll.AddElements(cards);

            // The scroll offset runs from 0 down to minus the content width plus half the virtual
            // width. For example, a TotalWidth of 3000 on a 1920-wide virtual screen gives a
            // MinPosition of -3000 + 960 = -2040.
            dummyScroll.MaxPosition = new Vector2(0);
            dummyScroll.MinPosition = new Vector2(-dummyScroll.TotalWidth + WaveServices.ViewportManager.VirtualWidth * 0.5f);

            return dummyScroll;
        }

        /// <summary>
        /// Shows the modal scene.
        /// </summary>
        /// <param name="card">Card.</param>
        /// <param name="e">E.</param>
        private void ShowModalScene(object card, EventArgs e)
        {
            // The tapped card's logic card, Transform2D position and scale are passed to
            // CardDetailScene.
            var c = card as ScrollCardComponent;

            var modal = new CardDetailScene
            {
                CardToShow = c.ILogicCard,
                CardPosition = c.Owner.FindComponent<Transform2D>(true).Position,
                OriginalScale = c.Owner.FindComponent<Transform2D>(true).Scale
            };

            // The detail scene is pushed through the modal scene service with false as its second
            // argument.
            modalSceneService.ShowModalScene(modal, false);
        }

        protected override void Start()
        {
            base.Start();
            // Index 0 of the selector is the boss representative added first. This matches the
            // boss scroll, the boss fade in previousFade and the BOSS CARDS title set up in
            // CreateScene.
            this.selectScrollBehavior.SetSelected(0);
        }
    }
}
