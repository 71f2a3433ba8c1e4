/*
 * A CardEntity for Item logic cards. The constructor only narrows the parameter type to Item and
 * passes everything to the base, so the entity is built the same way as any other card.
 */
using DBM.Common.Components;
using DBM.Services;
using System;
using WaveEngine.Common.Math;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Components.Graphics3D;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using WaveEngine.Extensions.Resources;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.Services;
using WaveEngine.Materials;
using DBM.Factories;
using DBM.Scenes.GamePlay.Components;
using DBM.Scenes.GamePlay.Entities;

namespace DBM.Common.Entities
{
    public class ItemCardEntity : CardEntity
    {
        /// <summary>
        /// Unlike CardEntity, there is no overload with a default layer, so callers must supply the
        /// layer type.
        /// </summary>
        public ItemCardEntity(DBMGameModel.Logic.Item logicCard,
            Type layerType,
            Single localScale = 1f,
            Single localDrawOrder = 0f)
            :base(logicCard, layerType, localScale, localDrawOrder)
        { }
    }
}
