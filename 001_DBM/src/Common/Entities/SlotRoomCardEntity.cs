/*
 * A CardEntity for Room logic cards. Two HeartEntity children sit below the card: one at (-115,
 * 195) that starts from the room's InitialDamage, and a counter at (-15, 195) that starts at 0.
 * Both use the same glow gradient and layer as the card.
 */
using System;
using DBM.Scenes.GamePlay.Components;
using DBM.Scenes.GamePlay.Entities;
using WaveEngine.Common.Math;
using static DBM.Resources.Atlas;

namespace DBM.Common.Entities
{
    public class SlotRoomCardEntity : CardEntity
    {
        private HeartEntity heartEntity;
        private HeartEntity counterHeartEntity;

        /// <summary>
        /// Looks up the room heart's HeartControlComponent on every access.
        /// </summary>
        public HeartControlComponent RoomControlComponent
        {
            get
            {
                return this.heartEntity.Entity.FindComponent<HeartControlComponent>();
            }
        }

        /// <summary>
        /// Looks up the counter's HeartControlComponent on every access.
        /// </summary>
        public HeartControlComponent CounterControlComponent
        {
            get
            {
                return this.counterHeartEntity.Entity.FindComponent<HeartControlComponent>();
            }
        }

        /// <summary>
        /// Uses BackAlphaLayer when no layer type is given.
        /// </summary>
        public SlotRoomCardEntity(DBMGameModel.Logic.Room logicCard,
            Single localScale = 1f,
            Single localDrawOrder = 0f)
            : this(logicCard, Layers.CustomLayers.BackAlphaLayer, localScale, localDrawOrder)
        {
        }

        public SlotRoomCardEntity(DBMGameModel.Logic.Room logicCard,
            Type layerType,
            Single localScale = 1f,
            Single localDrawOrder = 0f)
            :base(logicCard, layerType, localScale, localDrawOrder)
        {
            // The base constructor has already built the card entity, so both hearts can be
            // attached as children here.
            this.heartEntity = new HeartEntity(new Vector2(-115f, 195f),
                layerType,
                InGameGUI.health_room_icon,
                Gradients.health_room_icon_glow,
                logicCard.InitialDamage,
                -0.000001f,
                1.3f, true, 0.5f, true);

            this.entity.AddChild(this.heartEntity.Entity);

            this.counterHeartEntity = new HeartEntity(new Vector2(-15f, 195f),
                layerType,
                InGameGUI.counter_icon,
                Gradients.health_room_icon_glow,
                0,
                -0.000001f,
                1.3f, true, 0.5f, true);

            this.entity.AddChild(this.counterHeartEntity.Entity);
        }
    }
}
