/*
 * Builds one entity named DrawCardEmitter that carries a 2D transform, a card manager and a draw
 * emitter, and exposes both components through properties that search that entity.
 */
using WaveEngine.Framework;
using WaveEngine.Common.Math;
using WaveEngine.Framework.Graphics;
using DBM.Scenes.GamePlay.Components;


namespace DBM.Scenes.GamePlay.Entities
{
    public class DrawCardEmitter : BaseDecorator
    {
        /// <summary>
        /// Searched on every access rather than cached, so it returns whatever matching component
        /// the entity holds at that time.
        /// </summary>
        public DrawEmitterComponent DrawEmitterComponent 
        {
            get
            {
                return this.Entity.FindComponent<DrawEmitterComponent>(true);
            }
        }

        public CardManagerComponent CardManagerComponent
        {
            get
            {
                return this.Entity.FindComponent<CardManagerComponent>(true);
            }
        }

        public DrawCardEmitter() 
        {
            this.entity = new Entity("DrawCardEmitter")
                .AddComponent(new Transform2D())
                .AddComponent(new CardManagerComponent())
                .AddComponent(new DrawEmitterComponent());
        }
    }
}
