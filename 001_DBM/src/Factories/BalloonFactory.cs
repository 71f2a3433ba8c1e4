/*
 * Creates preset speech-bubble and panel BalloonEntity instances for hints, tutorial text and the
 * in-game turn panel. Each creator builds a rectangle at the given position with a fixed size,
 * pairs it with an atlas background, render layer and text alignment, and attaches a hiding
 * behavior. Overloads without a layer default to CustomLayers.SidePanelLayer. The caller places
 * the returned bubble in the scene.
 */
using System;
using DBM.Common.Layers;
using static DBM.Resources.Atlas;
using DBM.Scenes.GamePlay.Components;
using DBM.Scenes.GamePlay.Entities;
using WaveEngine.Common.Math;
using WaveEngine.Components.UI;

namespace DBM.Factories
{
    public class BalloonFactory
    {
        #region Boss Safe
        /// <summary>
        /// This is the only creator that uses the InGameGUI boss background and attaches
        /// HideBubbleBehavior rather than HideWhenTouchBehavior. It always draws on TopCardsLayer
        /// and centres its text.
        /// </summary>
        public static BalloonEntity BossHint(Vector2 position)
        {
            var bubble = new BalloonEntity(
                new RectangleF(position.X, position.Y, 230, 400),
                InGameGUI.boss_globe,
                CustomLayers.TopCardsLayer,
                TextAlignment.Center);

            //add behavior
            bubble.Entity.AddComponent(new HideBubbleBehavior());
            return bubble;
        }
        #endregion
        #region PlayerSafe Hint

        public static BalloonEntity BubbleMedium(Vector2 position)
        {
            // Every overload chain in this region ends in a constructor call that passes the extra
            // false and 1.2f arguments, which the boss and turn-panel bubbles omit.
            return BubbleMedium(position, CustomLayers.SidePanelLayer);
        }
        public static BalloonEntity BubbleMedium(Vector2 position, Type layerType)
        {
            // BubbleMedium is the only shape that can carry a name. The position-only overloads
            // pass an empty one.
            return BubbleMedium(string.Empty, position, layerType);
        }
        public static BalloonEntity BubbleMedium(string name, Vector2 position, Type layerType)
        {
            // Each tutorial shape differs only in its fixed size and background sprite: medium
            // 608x225, long 880x213, large 777x360, globe-large 690x360.
            var bubble = new BalloonEntity(
                name,
                new RectangleF(position.X, position.Y, 608, 225),
                TutorialGUI.txt_bg_medium,
                layerType, 
                TextAlignment.Left,
                false,
                1.2f);

            //add behavior
            bubble.Entity.AddComponent(new HideWhenTouchBehavior());
            return bubble;
        }

        public static BalloonEntity BubbleLong(Vector2 position)
        {
            return BubbleLong(position, CustomLayers.SidePanelLayer);
        }
        public static BalloonEntity BubbleLong(Vector2 position, Type layerType)
        {
            var bubble = new BalloonEntity(
                new RectangleF(position.X, position.Y, 880, 213),
                TutorialGUI.txt_bg_long,
                layerType,
                TextAlignment.Left,
                false,
                1.2f);

            //add behavior
            bubble.Entity.AddComponent(new HideWhenTouchBehavior());
            return bubble;
        }
        public static BalloonEntity BubbleLarge(Vector2 position)
        {
            return BubbleLarge(position, CustomLayers.SidePanelLayer);
        }
        public static BalloonEntity BubbleLarge(Vector2 position, Type layerType)
        {
            var bubble = new BalloonEntity(
                new RectangleF(position.X, position.Y, 777, 360),
                TutorialGUI.txt_bg_large,
                layerType,
                TextAlignment.Left, 
                false,
                1.2f);

            //add behavior
            bubble.Entity.AddComponent(new HideWhenTouchBehavior());
            return bubble;
        }
        public static BalloonEntity BubbleGlobeLarge(Vector2 position)
        {
            return BubbleGlobeLarge(position, CustomLayers.SidePanelLayer);
        }
        public static BalloonEntity BubbleGlobeLarge(Vector2 position, Type layerType)
        {
            var bubble = new BalloonEntity(
                new RectangleF(position.X, position.Y, 690, 360),
                TutorialGUI.globe_bg_large,
                layerType,
                TextAlignment.Left,
                false,
                1.2f);

            //add behavior
            bubble.Entity.AddComponent(new HideWhenTouchBehavior());
            return bubble;
        }


        #endregion

        #region In Game GUI

        public static BalloonEntity PlayerTurnPanel(Vector2 position, Type layerType)
        {
            // The turn panel takes an explicit layer with no default overload. It is 806x130,
            // left-aligned, and hides when touched like the tutorial bubbles.
            var bubble = new BalloonEntity(
                new RectangleF(position.X, position.Y, 806, 130),
                InGameGUI.bg_player_turn_panel,
                layerType,
                TextAlignment.Left);

            //add behavior
            bubble.Entity.AddComponent(new HideWhenTouchBehavior());
            return bubble;
        }

        #endregion


    }
}
