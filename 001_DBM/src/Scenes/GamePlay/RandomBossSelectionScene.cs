/*
 * Plays a boss reveal as a modal. A carousel is filled with detail cards for the bosses in the
 * given decks, minus the excluded ones. The cards are flipped face down, spun by a scene behavior,
 * then stopped on the boss passed in, which is flipped face up with its intro sound and name. The
 * result is fixed by the constructor argument, and the spin only presents it. Afterwards the scene
 * either closes itself after two seconds or fades in a play button, depending on useTimeout.
 */
namespace DBM.Scenes.GamePlay
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DBM.Common;
    using DBM.Common.Entities;
    using DBM.Common.Layers;
    using DBM.Factories;
    using DBM.Resources;
    using DBM.Scenes.GamePlay.SceneBehaviors;
    using DBM.Services;
    using DBM.Services.Log;
    using DBMGameModel;
    using DBMGameModel.Info;
    using DBMGameModel.Logic;
    using WaveEngine.Common.Math;
    using WaveEngine.Extensions.Behaviors;
    using WaveEngine.Extensions.ITasks;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Services;

    public class RandomBossSelectionScene : ModalScene
    {
        LabelAndBackground bossInfoLabel;
        ButtonWithLabelEntity playButton;
        RandomBossSelectionSceneBehavior randomBehavior;
        bool sceneAlreadyStarted;
        BossInfo selectedBoss;
        IEnumerable<BossInfo> avaibleBosses;
        IEnumerable<BossInfo> excludedBosses;
        /// <summary>
        /// True closes the scene on its own after the reveal; false creates a play button and
        /// leaves closing to the user.
        /// </summary>
        bool useTimeout;
        /// <summary>
        /// The same list the carousel is built from; StartScene searches it to find the index to
        /// select.
        /// </summary>
        List<CardEntity> carouselBosses;

        public CardCarrouselEntity Carrousel { get; private set; }

        public RandomBossSelectionScene(BossInfo selectedBoss, IEnumerable<GameDecks> avaibleDecks, IEnumerable<BossInfo> excludedBosses, bool useTimeout)
        {
            var cardService = WaveServices.GetService<CardInfoService>();

            this.selectedBoss = selectedBoss;
            this.avaibleBosses = cardService.GetCardInfoFromDeck<BossInfo>(avaibleDecks);
            this.excludedBosses = excludedBosses;
            this.useTimeout = useTimeout;
            // Set on every instance of this scene.
            this.PauseBaseScene = true;
        }

        protected override void CreateScene()
        {
            base.CreateScene();

            this.RegisterGameplayLayers();
            this.ClearFlags = WaveEngine.Common.Graphics.ClearFlags.DepthAndStencil;
            this.IsFieldOfViewActive = true;

            // selectedBoss must not be null, because its name is read here and its card number
            // later in StartScene.
            LogService.Instance.LogInfo(LogCategory.UI, string.Format("Boss Selected :{0}", this.selectedBoss.Name));

            this.randomBehavior = new RandomBossSelectionSceneBehavior();
            // The behavior is created here but only switched on later by StartScene.
            this.AddSceneBehavior(this.randomBehavior, SceneBehavior.Order.PreUpdate);

            // Send carousel bosses randomly.
            var avaibleBossesList = this.avaibleBosses.Where(boss => !this.excludedBosses.Any(b => b.CardNumber == boss.CardNumber));

            // The available bosses are repeated as a whole until there are at least eight cards;
            // for example, 3 bosses give 9 cards, 8 give 8 and 10 give 10.
            var repeatedList = Enumerable.Empty<BossInfo>();

            while (repeatedList.Count() < 8)
            {
                repeatedList = repeatedList.Concat(avaibleBossesList);
            }

            // Builds one detail card per entry, so a repeated boss appears as several separate
            // cards.
            carouselBosses = repeatedList.Select(boss =>
            {
                var card = CardsFactory.CreateDetailCard(new Boss(boss, -1, null));
                return card;
            })
                                              .ToList();

            // The carousel starts on a random card, and the final selection is set later by card
            // number.
            var randomLastBoss = this.carouselBosses[WaveServices.Random.Next(0, this.carouselBosses.Count)];
            this.Carrousel = new CardCarrouselEntity(this.carouselBosses, randomLastBoss.Attributes.LogicCard, true, false, false)
            {
                EnableDrag = false,
                EnableSelect = false
            };

            this.EntityManager.Add(this.Carrousel);

            this.bossInfoLabel = new LabelAndBackground(new Vector2(WaveServices.ViewportManager.VirtualWidth * 0.5f, 150), CustomLayers.BackAlphaLayer, Atlas.Gradients.bg_txt, 2f, -0.01f, false)
            {
                Label = CustomColors.GetRTFColorString("YOU ARE ", CustomColors.White, true) + CustomColors.GetRTFColorString("...", CustomColors.GoldColor, true)
            };
            this.EntityManager.Add(this.bossInfoLabel);

            // The play button is created only when there is no timeout; it starts fully
            // transparent and fades in at the end of the reveal.
            if (!this.useTimeout)
            {
                this.playButton = new ButtonWithLabelEntity(new Vector2(WaveServices.ViewportManager.VirtualWidth * 0.49f, WaveServices.ViewportManager.VirtualHeight * 0.9f), CustomLayers.BackAlphaLayer, Atlas.InGameGUI.bt_apply_effects, Atlas.InGameGUI.bt_apply_effects_pressed, null, 1.2f, -2f, 0.3f, true)
                {
                    Label = CustomColors.GetRTFColorString("play ", CustomColors.White, true) + CustomColors.GetRTFColorString("boss monster!", CustomColors.GoldColor, true)
                };
                this.playButton.Transform2D.Opacity = 0f;

                this.EntityManager.Add(this.playButton);
                this.playButton.ButtonTap += (object o, EventArgs e) =>
                {
                    this.NavigatedBack();
                };
            }
        }

        protected override void Start()
        {
            base.Start();

            // This guard makes the reveal run only once, even if Start is called again on this
            // scene.
            if (!this.sceneAlreadyStarted)
            {
                this.sceneAlreadyStarted = true;
                this.StartScene();
            }
        }

        private void StartScene()
        {
            this.bossInfoLabel.Label = CustomColors.GetRTFColorString("YOU ARE ", CustomColors.White, true) + CustomColors.GetRTFColorString("...", CustomColors.GoldColor, true);

            // The order matters: cards go face down before the spin, then the chain waits until
            // the behavior's IsActive turns false. After another half second it selects and flips
            // the chosen card.
            TaskFactory.CreateWaitTask(this, TimeSpan.FromSeconds(0.5))
                .ContinueWith(this.Carrousel.FlipAllCards(faceUp: false))
                .ContinueWith(() => { this.randomBehavior.IsActive = true; })
                .AndWaitConditionActively(() => !this.randomBehavior.IsActive)
                .Delay(TimeSpan.FromSeconds(0.5))
                .ContinueWith(() =>
                {
                    // Matches by card number, and FindIndex takes the first match, so with
                    // repeated bosses the earliest copy in the list is selected.
                    Predicate<CardEntity> findPredicate = (boss) => boss.Attributes.LogicCard.CardNumber == this.selectedBoss.CardNumber;
                    this.Carrousel.SelectedIndex = carouselBosses.FindIndex(findPredicate);
                })
                .ContinueWith(() => this.Carrousel.SelectedCard.FlipBehavior.CreateFaceUpTask())
                .ContinueWith(() =>
                {
                    Boss selectedboss = this.Carrousel.SelectedCard.Attributes.LogicCard as Boss;
                    // Selection is enabled only after the chosen card is face up.
                    this.Carrousel.EnableSelect = true;

                    var cardAssetService = WaveServices.GetService<CardAssetService>();

                    this.audioService.Play(cardAssetService.GetBossIntroSound(selectedboss), false);

                    this.bossInfoLabel.Label = CustomColors.GetRTFColorString("YOU ARE ", CustomColors.White, true) + CustomColors.GetRTFColorString(selectedboss.Name, CustomColors.GoldColor, true);
                })
                .ContinueWith(() =>
                {
                    // With a timeout the scene waits two seconds and closes; otherwise the play
                    // button fades in, and its opacity is what lets NavigatedBack close the scene.
                    return this.useTimeout ? TaskFactory.CreateWaitTask(this, TimeSpan.FromSeconds(2)).ContinueWith(() => this.CloseScene()) : this.playButton.Entity.FindComponent<FadeBehavior>().CreateFadeInTask();
                })
                .Run();
        }

        public override void NavigatedBack()
        {
            // An opacity above zero means the play button has started to appear. With a timeout,
            // playButton is null, so back does nothing and the scene closes on its own.
            if (this.playButton != null && this.playButton.Transform2D.Opacity > 0)
            {
                this.CloseScene();
            }
        }
    }
}
