/*
 * Builds a test scene of four cards (a boss card plus three views of one Room logic object) and a
 * top row of buttons that toggle card attributes and run fade, flip and scale tasks on them. Every
 * card entity except the boss card shares the same Room instance, so they all show the same room
 * data. Pressing the small rotated card spawns a new card that animates to scale 0.7 and rotation
 * 0. That card's touch handling is switched off until the fade, rotation and scale tasks have all
 * finished, so presses during the animation spawn nothing. The back button pops this screen
 * context.
 */
using DBM.Common;
using DBM.Common.Entities;
using DBM.Services;
using DBMGameModel.Info;
using DBMGameModel.Logic;
using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Gestures;
using WaveEngine.Components.UI;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;
using WaveEngine.Framework.UI;
using Components = DBM.Common.Components;

namespace DBM.Scenes.Test
{
    /// <summary>
    /// Test scene whose fields keep the cards that the button handlers created in CreateScene act
    /// on.
    /// </summary>
    public class FlipCardScene : DBMBaseScene
    {
        /// <summary>
        /// Boss card: draggable, placed at the upper-left quarter point.
        /// </summary>
        private CardEntity cardEntity1;
        /// <summary>
        /// Draggable room card at the lower-left quarter point, showing the boss as its owner icon.
        /// </summary>
        private CardEntity cardEntity2;
        /// <summary>
        /// Half-scale room card rotated 45 degrees; pressing it spawns new cards at the same spot.
        /// </summary>
        private CardEntity cardEntity3;
        /// <summary>
        /// Slot-style room card that starts face down; the only card whose damage value the buttons
        /// change.
        /// </summary>
        private SlotRoomCardEntity cardEntity4;
        /// <summary>
        /// Counter that gives each spawned card its own draw order; it starts at 1 in CreateScene.
        /// </summary>
        private int index;

        protected override void CreateScene()
        {
            base.CreateScene();
            // Gameplay layers are registered before any card entity is created or added.
            RegisterGameplayLayers();

            this.IsFieldOfViewActive = true;

            this.BackgroundColor = Color.CornflowerBlue;

            var cardInfoService = WaveServices.GetService<CardInfoService>();
            // Each looked-up info is cast to a concrete type, so an id that maps to a different
            // info type throws InvalidCastException here.
            BossInfo bossInfo = (BossInfo)cardInfoService.GetCardInfo("BMA003");
            HeroInfo heroInfo = (HeroInfo)cardInfoService.GetCardInfo("BMA069");
            RoomInfo spellInfo = (RoomInfo)cardInfoService.GetCardInfo("BMA011");

            // Create Boss
            Boss logicBoss = new Boss(bossInfo, -1, gameboard: null);

            // Created but never placed on a card entity in this scene.
            Hero logicCard2 = new Hero(heroInfo, -1);
            // This one Room object backs cardEntity2, cardEntity3, cardEntity4 and every card
            // spawned by a press.
            var logicCard3 = new Room(spellInfo, -1, 0);

            this.cardEntity1 = new CardEntity(logicBoss, 0.6f, 0f);
            this.cardEntity1.Attributes.IsDragEnabled = true;
            this.cardEntity1.Attributes.BorderStyle = Components.BorderStyles.Yellow;
            this.cardEntity1.Attributes.EmitParticles = true;
            // Positions are fractions of the virtual viewport; with a virtual width of 1280 this
            // gives X = 320.
            this.cardEntity1.Transform2D.X = WaveServices.ViewportManager.VirtualWidth * 0.25f;
            this.cardEntity1.Transform2D.Y = WaveServices.ViewportManager.VirtualHeight * 0.25f;
            // Draw orders 0.55, 0.45 and 0.35 give the first three cards distinct depths;
            // cardEntity3 keeps its default.
            this.cardEntity1.Transform2D.DrawOrder = 0.55f;
            this.EntityManager.Add(this.cardEntity1);

            this.cardEntity2 = new CardEntity(logicCard3, 1f, 0f);
            this.cardEntity2.Attributes.IsDragEnabled = true;
            this.cardEntity2.Attributes.BorderStyle = Components.BorderStyles.Yellow;
            this.cardEntity2.Attributes.EmitParticles = true;
            this.cardEntity2.Attributes.BossOwnerIcon = logicBoss;
            this.cardEntity2.Transform2D.X = WaveServices.ViewportManager.VirtualWidth * 0.25f;
            this.cardEntity2.Transform2D.Y = WaveServices.ViewportManager.VirtualHeight * 0.75f;
            this.cardEntity2.Transform2D.DrawOrder = 0.45f;
            this.EntityManager.Add(this.cardEntity2);

            this.cardEntity4 = new SlotRoomCardEntity(logicCard3, 0.6f, 0f);
            this.cardEntity4.Attributes.IsRoomTypeIconVisible = true;
            this.cardEntity4.Attributes.IsAbilityBorderVisible = true;
            this.cardEntity4.Attributes.BorderStyle = Components.BorderStyles.Yellow;
            this.cardEntity4.Attributes.EmitParticles = true;
            this.cardEntity4.Attributes.BossOwnerIcon = logicBoss;
            // Starts face down, so the first Flip click turns this card face up while the other
            // two flip face down.
            this.cardEntity4.FlipBehavior.IsFaceUp = false;
            this.cardEntity4.Transform2D.X = WaveServices.ViewportManager.VirtualWidth * 0.75f;
            this.cardEntity4.Transform2D.Y = WaveServices.ViewportManager.VirtualHeight * 0.15f;
            this.cardEntity4.Transform2D.DrawOrder = 0.35f;
            this.EntityManager.Add(this.cardEntity4);

            this.cardEntity3 = new CardEntity(logicCard3, 1f, 0f);
            this.cardEntity3.Attributes.BorderStyle = Components.BorderStyles.Yellow;
            this.cardEntity3.Attributes.EmitParticles = true;
            this.cardEntity3.Attributes.ColorAmount = 0.1f;
            // Half scale and a rotation of PiOver4 (45 degrees); spawned cards start in this same
            // pose and animate away from it.
            this.cardEntity3.Transform2D.Scale = Vector2.One * 0.5f;
            this.cardEntity3.Transform2D.Rotation = MathHelper.PiOver4;
            this.cardEntity3.Transform2D.X = WaveServices.ViewportManager.VirtualWidth * 0.75f;
            this.cardEntity3.Transform2D.Y = WaveServices.ViewportManager.VirtualHeight * 0.5f;
            this.EntityManager.Add(this.cardEntity3);

            // Creation of new card on pressed
            index = 1;
            // Each press spawns one extra card; the handler stays attached for the whole life of
            // the scene.
            this.cardEntity3.TouchGestures.TouchPressed += (o, e) =>
            {
                var pressedTouchable = this.cardEntity3.TouchGestures;
                WaveServices.TouchPanel.Unsubscribe(pressedTouchable);

                var card = new CardEntity(logicCard3, 1f, 0f);
                card.Attributes.BorderStyle = Components.BorderStyles.Yellow;
                card.Attributes.EmitParticles = true;
                card.Attributes.IsDragEnabled = true;
                card.Transform2D.Scale = Vector2.One * 0.5f;
                // Post-increment: the first spawned card gets -0.1 and index becomes 2, the next
                // gets -0.2, and so on, so no two spawned cards share a draw order.
                card.Transform2D.DrawOrder = -0.1f * (index++);
                card.Transform2D.Rotation = MathHelper.PiOver4;
                card.Transform2D.X = WaveServices.ViewportManager.VirtualWidth * 0.75f;
                card.Transform2D.Y = WaveServices.ViewportManager.VirtualHeight * 0.5f;
                this.EntityManager.Add(card);

                var fadeTask = card.FadeBehavior.CreateFadeInTask();
                // Rotation goes from PiOver4 back to 0 and, in the next task, scale goes from 0.5
                // to 0.7, both over 0.5 seconds with cubic easing.
                var rotationTask = card.MovementBehavior.CreateRotationMovementTask(0, TimeSpan.FromSeconds(0.5f), new CubicEase());
                var scaleTask = card.MovementBehavior.CreateScaleMovementTask(0.7f, TimeSpan.FromSeconds(0.5f), new CubicEase());
                // Fade-in, rotation and scale run side by side as one parallel group.
                var parallelTask = TaskFactory.CreateParallelTasks(this, fadeTask, rotationTask, scaleTask);
                // The continuation waits on every task in the group, so touch comes back only
                // after the slowest animation ends.
                TaskFactory.ContinueWith(parallelTask.WaitAll(), () => 
                    {
                        
                        WaveServices.TouchPanel.Subscribe(pressedTouchable);
                    }).Run();
            };

            // Controls
            var enableController = new Button() { BorderColor = Color.White, Text = "CardEnabled", Margin = new Thickness(WaveServices.ViewportManager.VirtualWidth * 0.35f, 0, 0, 0), VerticalAlignment = VerticalAlignment.Top };
            // Toggles enabled state on cards 1, 2 and 4; the tap-to-spawn card is left out.
            enableController.Click += (s, e) =>
                {
                    this.cardEntity1.Attributes.IsCardEnabled = !this.cardEntity1.Attributes.IsCardEnabled;
                    this.cardEntity2.Attributes.IsCardEnabled = !this.cardEntity2.Attributes.IsCardEnabled;
                    this.cardEntity4.Attributes.IsCardEnabled = !this.cardEntity4.Attributes.IsCardEnabled;
                };
            this.EntityManager.Add(enableController);

            var abilityP = new Button() { BorderColor = Color.White, Text = "AbilityBorder", Margin = new Thickness(WaveServices.ViewportManager.VirtualWidth * 0.45f, 0, 0, 0), VerticalAlignment = VerticalAlignment.Top };
            // Toggles the ability border on cards 2, 3 and 4; the boss card is left out.
            abilityP.Click += (s, e) => 
                {
                    this.cardEntity2.Attributes.IsAbilityBorderVisible = !this.cardEntity2.Attributes.IsAbilityBorderVisible;
                    this.cardEntity3.Attributes.IsAbilityBorderVisible = !this.cardEntity3.Attributes.IsAbilityBorderVisible;
                    this.cardEntity4.Attributes.IsAbilityBorderVisible = !this.cardEntity4.Attributes.IsAbilityBorderVisible;
                };
			this.EntityManager.Add(abilityP);

            var roomType = new Button() { BorderColor = Color.White, Text = "RoomType", Margin = new Thickness(WaveServices.ViewportManager.VirtualWidth * 0.55f, 0, 0, 0), VerticalAlignment = VerticalAlignment.Top };
            // Besides toggling room-type icons, each click also runs a damage update on
            // cardEntity4 with a new random value from WaveServices.Random.Next(1, 20).
            roomType.Click += (s, e) =>
                {
                    this.cardEntity2.Attributes.IsRoomTypeIconVisible = !this.cardEntity2.Attributes.IsRoomTypeIconVisible;
                    this.cardEntity3.Attributes.IsRoomTypeIconVisible = !this.cardEntity3.Attributes.IsRoomTypeIconVisible;

                    this.cardEntity4.RoomControlComponent.UpdateDamageTask(WaveServices.Random.Next(1, 20)).Run();
                    this.cardEntity4.Attributes.IsRoomTypeIconVisible = !this.cardEntity4.Attributes.IsRoomTypeIconVisible;
                };
            this.EntityManager.Add(roomType);

            var fadeButton = new Button() { BorderColor = Color.White, Text = "Fade", Margin = new Thickness(WaveServices.ViewportManager.VirtualWidth * 0.65f, 0, 0, 0), VerticalAlignment = VerticalAlignment.Top };
            // For cards 1 to 3, a fade-out task wrapped with a 0.1-second delay is chained to a
            // fresh fade-in task; each click builds new tasks.
            fadeButton.Click += (s, e) =>
                {
                    var loopTask1 = TaskFactory.ContinueWith(TaskFactory.Delay(this.cardEntity1.FadeBehavior.CreateFadeOutTask(), TimeSpan.FromSeconds(0.1)), this.cardEntity1.FadeBehavior.CreateFadeInTask());
                    loopTask1.Run();
                    var loopTask2 = TaskFactory.ContinueWith(TaskFactory.Delay(this.cardEntity2.FadeBehavior.CreateFadeOutTask(), TimeSpan.FromSeconds(0.1)), this.cardEntity2.FadeBehavior.CreateFadeInTask());
                    loopTask2.Run();
                    var loopTask3 = TaskFactory.ContinueWith(TaskFactory.Delay(this.cardEntity3.FadeBehavior.CreateFadeOutTask(), TimeSpan.FromSeconds(0.1)), this.cardEntity3.FadeBehavior.CreateFadeInTask());
                    loopTask3.Run();
                };
            this.EntityManager.Add(fadeButton);

            var flipButton = new Button() { BorderColor = Color.White, Text = "Flip", Margin = new Thickness(WaveServices.ViewportManager.VirtualWidth * 0.75f, 0, 0, 0), VerticalAlignment = VerticalAlignment.Top };
            // Each card's current IsFaceUp is read and the opposite flip task is run, so one click
            // sends cards that differ in state in opposite directions.
            flipButton.Click += (s, e) =>
                {
                    if (this.cardEntity2.FlipBehavior.IsFaceUp)
                    {
                        this.cardEntity2.FlipBehavior.CreateFaceDownTask().Run();
                    }
                    else
                    {
                        this.cardEntity2.FlipBehavior.CreateFaceUpTask().Run();
                    }

                    if (this.cardEntity3.FlipBehavior.IsFaceUp)
                    {
                        this.cardEntity3.FlipBehavior.CreateFaceDownTask().Run();
                    }
                    else
                    {
                        this.cardEntity3.FlipBehavior.CreateFaceUpTask().Run();
                    }

                    // For cardEntity4, the damage update is chained after the face-down task, so
                    // the new value is set only once that flip task has finished.
                    if (this.cardEntity4.FlipBehavior.IsFaceUp)
                    {
                        // Modify damage
                        TaskFactory.ContinueWith(this.cardEntity4.FlipBehavior.CreateFaceDownTask(), this.cardEntity4.RoomControlComponent.UpdateDamageTask(WaveServices.Random.Next(1, 20))).Run();
                    }
                    else
                    {
                        this.cardEntity4.FlipBehavior.CreateFaceUpTask().Run();
                    }
                };
            this.EntityManager.Add(flipButton);

            var scaleButton = new Button() { BorderColor = Color.White, Text = "Scale", Margin = new Thickness(WaveServices.ViewportManager.VirtualWidth * 0.85f, 0, 0, 0), VerticalAlignment = VerticalAlignment.Top };
            // Same pattern as the fade button: scale-in, 0.1-second delay, then scale-out for
            // cards 1 to 3.
            scaleButton.Click += (s, e) =>
                {
                    var loopTask1 = TaskFactory.ContinueWith(TaskFactory.Delay(this.cardEntity1.ScaleBehavior.CreateScaleInTask(), TimeSpan.FromSeconds(0.1)), this.cardEntity1.ScaleBehavior.CreateScaleOutTask());
                    loopTask1.Run();
                    var loopTask2 = TaskFactory.ContinueWith(TaskFactory.Delay(this.cardEntity2.ScaleBehavior.CreateScaleInTask(), TimeSpan.FromSeconds(0.1)), this.cardEntity2.ScaleBehavior.CreateScaleOutTask());
                    loopTask2.Run();
                    var loopTask3 = TaskFactory.ContinueWith(TaskFactory.Delay(this.cardEntity3.ScaleBehavior.CreateScaleInTask(), TimeSpan.FromSeconds(0.1)), this.cardEntity3.ScaleBehavior.CreateScaleOutTask());
                    loopTask3.Run();
                };
            this.EntityManager.Add(scaleButton);

            var backButton = new Button() { BorderColor = Color.White, Text = "back", HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Bottom };
            // Popping the screen context leaves this test scene.
            backButton.Click += (s, e) => { WaveServices.ScreenContextManager.Pop(); };
            this.EntityManager.Add(backButton);
        }
    }
}
