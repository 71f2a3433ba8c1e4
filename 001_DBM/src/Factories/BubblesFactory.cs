/*
 * Builds the speech-bubble entities shown on the side panel: a fixed "is playing" bubble, a play
 * bubble with two type-dependent text lines, and a play-against bubble that adds an AGAINST
 * caption and a row of boss icons. Each method first creates its text blocks through
 * ControlsFactory, then a BubbleEntity, and attaches the texts as children of the bubble's Entity.
 * Callers receive the bubble fully assembled, with nothing left to add.
 */
using System.Collections.Generic;
using System.Linq;
using DBM.Scenes.GamePlay.Entities;
using DBM.Factories;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Common.Math;
using DBM.Common.Layers;
using WaveEngine.Common.Graphics;
using DBM.Scenes.GamePlay;
using DBMGameModel.Logic;
using WaveEngine.Components.UI;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using DBM.Common.Components;
using DBM.Services;
using DBMGameModel.Info;
using WaveEngine.Framework.Services;

namespace DBM.Factories
{
    public static class BubblesFactory
    {
        public static BubbleEntity CreateIsPlayingBubble(string name)
        {
            TextDrawableBlock isPlaying = ControlsFactory.CreateArcadepixTB(-215, -45, CustomLayers.SidePanelLayer, 1, -0.1f);
            isPlaying.TextAlignment = TextAlignment.Center;
            isPlaying.Width = 190;
            // The line break, with centered alignment across the 190-unit width, lays the caption
            // out as two centered lines.
            isPlaying.Text = "   IS\nPLAYING!";

            // Passes true where the other methods pass addPulse. The bubble also starts at Opacity
            // 0, so it stays invisible until its opacity is raised.
            BubbleEntity is_playing = new BubbleEntity(name, BubbleEntity.BubbleTypes.IsPlaying, true)
            {
                Transform2D = { Opacity = 0 }
            };
            is_playing.Entity.AddChild(isPlaying.Entity);

            return is_playing;
        }

        public static BubbleEntity CreatePlayBubble(string name, BubbleEntity.BubbleTypes bubbleType, bool addPulse)
        {
            TextDrawableBlock playedText = ControlsFactory.CreateArcadepixTBForHasPlayedText(-210, -60, bubbleType);
            TextDrawableBlock contentText = ControlsFactory.CreateArcadepixTBForTextType(-232, -37, bubbleType);

            var playBubble = new BubbleEntity(name, bubbleType, addPulse);
            playBubble.Entity.AddChild(playedText.Entity).AddChild(contentText.Entity);
            return playBubble;
        }

        public static BubbleEntity CreatePlayAgainstBubble(string name, BubbleEntity.BubbleTypes bubbleType, 
            IEnumerable<Boss> againstOpponents, bool addPulse)
        {
            // Both lines sit 33 units higher than in CreatePlayBubble (-93 against -60, -70
            // against -37). This leaves room below for the AGAINST caption and for the icon row at
            // LocalY 10.
            TextDrawableBlock playedText = ControlsFactory.CreateArcadepixTBForHasPlayedText(-210, -93, bubbleType);
            TextDrawableBlock contentText = ControlsFactory.CreateArcadepixTBForTextType(-232, -70, bubbleType);

            TextDrawableBlock againstText = ControlsFactory.CreateArcadepixTB(-210, -43, CustomLayers.SidePanelLayer, 0.8f, -0.1f);
            againstText.TextAlignment = TextAlignment.Center;
            againstText.Width = 230;
            againstText.Height = 126;
            againstText.TextWrapping = true;
            againstText.Text = "AGAINST";

            var playAgainstBubble = new BubbleEntity(name, bubbleType, addPulse);
            playAgainstBubble.Entity.AddChild(playedText.Entity).AddChild(againstText.Entity).AddChild(contentText.Entity);

            int initialMarginX = -85;
            // 10.3 * 6.4 is 65.92, which the int cast truncates to 65 units between icon
            // positions.
            int distance = (int)(10.3 * 6.4);
            int totAgainstOpponents = againstOpponents.Count();
            int totalLength = (distance * totAgainstOpponents);
            CardAssetService cardAssetService = WaveServices.GetService<CardAssetService>();
            for (int i = 0; i < totAgainstOpponents; i++)
            {
                // Spreads the icons around initialMarginX. With three opponents, totalLength is
                // 195 and its half is 97 by integer division, so the offsets are -97, -32 and 33
                // and LocalX becomes -182, -117 and -52. An empty sequence adds no icons.
                var posInOpponents = (i * distance) - (totalLength / 2);
                // Textures come from the CardAssetService fetched once before the loop. Origin at
                // Vector2.Center makes LocalX and LocalY the icon's center.
                var texture = cardAssetService.GetBossIconAsset(againstOpponents.ElementAt(i));
                var opponentBubbleIcon = new Entity()
                    .AddComponent(new Transform2D()
                    {
                        LocalX = initialMarginX + posInOpponents, LocalY = 10, LocalScale = new Vector2(0.9f), LocalDrawOrder = -0.1f,
                        Origin = Vector2.Center
                    })
                    .AddComponent(new SpriteAtlasInfo(texture))
                    .AddComponent(new SpriteAtlasRenderer(CustomLayers.SidePanelLayer, AddressMode.LinearClamp));

                playAgainstBubble.Entity.AddChild(opponentBubbleIcon);
            }
            return playAgainstBubble;
        }
    }
}
