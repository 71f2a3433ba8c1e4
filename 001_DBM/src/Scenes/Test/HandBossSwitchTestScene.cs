/*
 * Tests switching the cards shown in a hand between two bosses. Start binds the hand to the first
 * boss and fills it to five cards. Each press of the switch button runs a chain of tasks: hide the
 * hand, update the name label and switch the hand to the other boss, show the hand, then top the
 * hand up to five cards again. The local bossSelected flag, captured by the click handler,
 * remembers which boss is current between clicks.
 */
using DBM.Common;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Factories;
using DBM.Scenes.GamePlay.Entities;
using DBM.Services;
using DBMGameModel.Info;
using DBMGameModel.Logic;
using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.UI;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework.Services;
using WaveEngine.Framework.UI;

namespace DBM.Scenes.Test
{
    /// <summary>
    /// Scene holding the hand and both bosses so that Start, the switch handler and FillBossHand
    /// work on the same objects.
    /// </summary>
    public class HandBossSwitchTestScene : DBMBaseScene
    {
        /// <summary>
        /// Kept in a field because FillBossHand looks up card infos every time it refills.
        /// </summary>
        private CardInfoService cardInfoService;

        private HandEntity hand;
        private Boss logicBoss1;
        private Boss logicBoss2;

        protected override void CreateScene()
        {
            base.CreateScene();

            RegisterGameplayLayers();
            this.IsFieldOfViewActive = true;
            this.BackgroundColor = Color.CornflowerBlue;

            // The service is fetched before any lookup, including the ones FillBossHand makes from
            // Start.
            this.cardInfoService = WaveServices.GetService<CardInfoService>();

            // Create bosses
            BossInfo bossInfo1 = (BossInfo)this.cardInfoService.GetCardInfo("BMA003");
            BossInfo bossInfo2 = (BossInfo)this.cardInfoService.GetCardInfo("BMA006");

            // Both bosses are built with a null gameboard; only their names and identity are used
            // by the hand here.
            this.logicBoss1 = new Boss(bossInfo1, -1, gameboard: null);
            this.logicBoss2 = new Boss(bossInfo2, -1, gameboard: null);

            // Hand
            this.hand = new HandEntity(new Vector2(WaveServices.ViewportManager.VirtualWidth * 0.5f, 1000));
            // The hand sits at mid-width and y = 1000 in virtual coordinates.
            this.EntityManager.Add(this.hand);

            // Controls
            var backButton = new Button() { BorderColor = Color.White, Text = "back", HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Bottom };
            backButton.Click += (s, e) => { WaveServices.ScreenContextManager.Pop(); };
            this.EntityManager.Add(backButton);

            // The label starts with the first boss's name, matching the boss Start binds the hand
            // to.
            var bossTB = new TextBlock() { Text = this.logicBoss1.Name, TextAlignment = TextAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
            this.EntityManager.Add(bossTB);

            // True while the first boss is current; being captured by the lambda, it keeps its
            // value across clicks.
            var bossSelected = true;
            var switchBossButton = new Button() { BorderColor = Color.White, Width = 200, Text = "Switch Boss Hand", HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Top };
            switchBossButton.Click += (s, e) =>
            {
                // Picks the other boss, then flips the flag: with the flag true, boss 2 is chosen
                // and the flag becomes false.
                var nextBoss = bossSelected ? this.logicBoss2 : this.logicBoss1;
                bossSelected = !bossSelected;

                // The hide task is only built here; nothing runs until the chain below is started.
                var hideTask = this.hand.HandVisibilityBehavior.JumpTask(false);

                // Chain order: hide the hand, then update the label and switch the boss inside the
                // callback, then show the hand again.
                var switchTask =  TaskFactory
                    .ContinueWith(TaskFactory
                    .ContinueWith(hideTask, () => 
                    {
                        bossTB.Text = nextBoss.Name;
                        this.hand.CardManagerComponent.SwitchToBoss(nextBoss);
                    }),this.hand.HandVisibilityBehavior.JumpTask(true)); 

                // The refill is chained after the show task, so new cards are attached once the
                // hand is visible again.
                TaskFactory
                    .ContinueWith(switchTask,() => 
                    {
                         this.FillBossHand();
                     })
                    .Run();
            };
            this.EntityManager.Add(switchBossButton);
        }

        /// <summary>
        /// Called when the scene starts.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            // The hand is bound to the first boss before the initial fill, so the first cards go
            // into that boss's hand.
            this.hand.CardManagerComponent.SwitchToBoss(this.logicBoss1);

            this.FillBossHand();          
        }

        /// <summary>
        /// Draws random cards until the hand holds five; if it already has five or more, nothing is
        /// added.
        /// </summary>
        private void FillBossHand()
        {
            // Count is read again after each Attach, and skipped draws add nothing, so the loop
            // ends only after enough usable cards have been attached.
            while (this.hand.CardManagerComponent.Count < 5)
            {
                // The number goes straight into the id: 23 gives "BMA023". Next(14, 47) keeps it
                // two digits, so the fixed "BMA0" prefix always yields six characters.
                var id = string.Format("BMA0{0}", WaveServices.Random.Next(14, 47));
                var cardInfo = this.cardInfoService.GetCardInfo(id);


                // Infos with alternative arts are skipped and a new id is drawn.
                if (cardInfo.AlternativeArts != 0)
                {
                     continue;
                }

                // Create logic card
                ILogicCard logicCard = null;
                // Only spell and room infos get a logic card here.
                if (cardInfo is SpellInfo)
                {
                    logicCard = new Spell(cardInfo as SpellInfo, -1, 0);
                }
                else if (cardInfo is RoomInfo)
                {
                    logicCard = new Room(cardInfo as RoomInfo, -1, 0);
                }
                // The card is built at Vector2.Zero on the back alpha layer and handed to the
                // hand's card manager.
                var cardEntitty = CardsFactory.CreateInGameCard(logicCard, Vector2.Zero, CustomLayers.BackAlphaLayer);

                this.hand.CardManagerComponent.Attach(cardEntitty);
            }
        }
    }
}
