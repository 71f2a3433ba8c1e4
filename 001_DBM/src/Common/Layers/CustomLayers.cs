/*
 * Type handles that renderers use to choose a layer. Most point to the custom layer classes.
 * BackAlphaLayer and DungeonAdditiveLayer map onto the engine's default alpha and additive layers,
 * which DBMBaseScene registers as AlphaLayer and AdditiveLayer instances.
 */
using System;

namespace DBM.Common.Layers
{
    public static class CustomLayers
    {
        public static readonly Type BackgroundLayer = typeof(BackgroundLayer);

        public static readonly Type BackAlphaLayer = WaveEngine.Framework.Graphics.DefaultLayers.Alpha;

        public static readonly Type DungeonTopScissorLayer = typeof(DungeonTopScissorLayer);
        public static readonly Type DungeonBottomScissorLayer = typeof(DungeonBottomScissorLayer);
        public static readonly Type DungeonAdditiveLayer = WaveEngine.Framework.Graphics.DefaultLayers.Additive;

        public static readonly Type AdventureTimeBarLayer = typeof(AdventureTimeBarLayer);

        public static readonly Type SpellBattleLayer = typeof(SpellBattleLayer);
        public static readonly Type SpellBattlerTimeBarLayer = typeof(SpellBattlerTimeBarLayer);

        public static readonly Type CarouselLayer = typeof(CarouselLayer);

        public static readonly Type SidePanelLayer = typeof(SidePanelLayer);

        public static readonly Type TopCardsLayer = typeof(TopCardsLayer);
    }
}
