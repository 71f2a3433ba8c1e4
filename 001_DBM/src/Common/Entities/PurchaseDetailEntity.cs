/*
 * Lays out one bonus line as three text blocks: a "+" sign, an amount and a description. All three
 * come from a semicolon-separated string and are placed left to right at the given position.
 */
using System;
using WaveEngine.Common.Math;
using WaveEngine.Components.UI;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Resources;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;
using DBM.Factories;
using DBM.Common.Layers;
using WaveEngine.Framework.Animation;

namespace DBM.Common.Entities
{
    public class PurchaseDetailEntity:BaseDecorator
    {
        public PurchaseDetailEntity(Vector2 position, string description)
        {
            this.entity = new Entity()
                .AddComponent(new Transform2D { Position = position });

            var offsetPrice = 18;
            // Needs at least two fields: the amount first, the description second. Fewer fields
            // throw IndexOutOfRangeException at info[1], and extra fields are ignored.
            string[] info = description.Split(';');

            var bonusSymbol = ControlsFactory.CreateArcadepixTB(position.X, position.Y, CustomLayers.BackAlphaLayer, 1.0f, -1, true);
            bonusSymbol.Text = "+";

            var bonusAmount = ControlsFactory.CreateArcadepixTB(position.X + offsetPrice, position.Y - 3, CustomLayers.BackAlphaLayer, 1.2f, -1, true);
            bonusAmount.Text = info[0];

            // The description shifts right by 18 per amount character. For example, "250" gives 18
            // + 54 = 72.
            offsetPrice += offsetPrice * bonusAmount.Text.Length;

            var bonusDescription = ControlsFactory.CreateArcadepixTB(position.X + offsetPrice, position.Y, CustomLayers.BackAlphaLayer, 1.0f, -1, false);
            bonusDescription.Text = info[1];

            entity.AddChild(bonusSymbol.Entity);
            entity.AddChild(bonusAmount.Entity);
            entity.AddChild(bonusDescription.Entity);
        }
    }
}
