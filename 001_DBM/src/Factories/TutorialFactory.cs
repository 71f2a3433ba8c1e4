/*
 * Creates the pulsing hand pointer used in tutorials: a standalone entity tagged "HandPointer"
 * with a transform, the tutorial hand sprite and a JumpingBehavior. The caller attaches it to a
 * parent. The first overload defaults the layer to BackAlphaLayer.
 */
using System;
using DBM.Common.Layers;
using static DBM.Resources.Atlas;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Components.Graphics2D;

namespace DBM.Factories
{
    public class TutorialFactory
    {
        public static Entity CreateTutorialHand(Vector2 localPosition, double rotation = 0.0d, bool horizontal = true, float localdrawOrder = -0.8f)
        {
            return CreateTutorialHand(localPosition, CustomLayers.BackAlphaLayer, rotation, horizontal, localdrawOrder);
        }
        public static Entity CreateTutorialHand(Vector2 localPosition, Type layerType, double rotation = 0.0d, bool horizontal = true, float localdrawOrder = -0.8f)
        {
            // The "HandPointer" tag lets callers find the hand again, for example with
            // FindChildByTag.
            var hand = new Entity {Tag = "HandPointer"}
                .AddComponent(new Transform2D
                {
                    LocalPosition = localPosition,
                    LocalDrawOrder = localdrawOrder,
                    Rotation = (float)rotation
                })
                .AddComponent(new SpriteAtlasEnum(TutorialGUI.hand))
                .AddComponent(new SpriteAtlasRenderer(layerType, addressMode: AddressMode.LinearClamp));

            // An AmplitudeDecrement of 0 keeps the jump from fading out, so the hand bounces for
            // as long as it lives. The horizontal flag switches the shake direction.
            hand.AddComponent(new JumpingBehavior
            {
                AmplitudeDecrement = 0,
                VelocityFactor = 0.12f,
                HorizonantalShake = horizontal
            });

            return hand;
        }
    }
}
