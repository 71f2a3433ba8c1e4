/*
 * Fills a scroll list with card sprites made from game-logic cards or from card info records. Info
 * records are first turned into logic cards, with rooms and spells expanded per quantity and
 * alternative art. The base GetPositions supplies one position per card. Each card becomes an
 * entity textured front or back according to IsFaceUp, and face-up heroes get an extra character
 * sprite. The entity then receives a ScrollCardComponent that stores its logic card and is
 * registered with the base list. ScrollItemComponent gives every item a hidden border that fades
 * in, and the item scales up, when it is selected.
 */
using DBM.Scenes.MainMenu.Entities;
using DBM.Scenes.GamePlay.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Common.Math;
using DBM.Services;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework;
using WaveEngine.Common.Graphics;
using WaveEngine.Extensions;
using WaveEngine.Framework.Services;
using DBM.Common.Layers;
using WaveEngine.Components.Graphics2D;
using DBM.Resources;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Resources;
using WaveEngine.Framework.Animation;
using DBMGameModel.Logic;
using WaveEngine.Framework.Managers;
using System.Collections;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Components.UI;
using WaveEngine.Extensions.Components;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Extensions.Drawables;
using DBMGameModel.Info;
using DBM.Common.Components;

namespace DBM.Scenes.MainMenu.Entities
{
    public class ScrollCardBehavior : ScrollListBehavior
    {
        /// <summary>
        /// Fetched once in the constructor, so CardAssetService must already be registered with
        /// WaveServices when this behavior is created.
        /// </summary>
        private CardAssetService assetService;

        /// <summary>
        /// Read only while items are created, so changing it does not retexture cards already in
        /// the list.
        /// </summary>
        public bool IsFaceUp { get; set; }

        public ScrollCardBehavior():base()
        {
            this.assetService = WaveServices.GetService<CardAssetService>();
        }

        public void AddElements(IEnumerable<ILogicCard> cards)
        {
            // The input is materialised once, so it is enumerated a single time and can be indexed
            // in step with the positions list.
            var cardList = cards.ToList();
            int numberOfItems = cardList.Count;
            List<Vector2> positions = this.GetPositions(numberOfItems);
            for (int i = 0; i < numberOfItems; ++i)
            {
                this.CreateAndAddItem(cardList[i], positions[i]);
            }
        }

        /// <summary>
        /// Each boss, hero and item record gives exactly one card, built with -1 as its second
        /// argument. Records of any other type are skipped.
        /// </summary>
        public void AddElements(IEnumerable<DBMGameModel.Info.CardInfo> cardList)
        {
            List<LogicCardBase> cards = new List<LogicCardBase>();

            foreach (var card in cardList)
            {
                if (card is RoomInfo)
                {
                    Room lastRoom = null;
                    RoomInfo roomInfo = card as RoomInfo;
                    var altArtIndex = 0;
                    for (int cardNumber = 0; cardNumber < roomInfo.Quantity; cardNumber++)
                    {
                        if (roomInfo.AlternativeArts > 0)
                        {
                            // The art index cycles through 1..AlternativeArts+1. With
                            // AlternativeArts = 2 the modulus is 3, so copies get 1, 2, 3, 1, 2.
                            // With no alternative arts it stays 0.
                            altArtIndex = ((altArtIndex % (roomInfo.AlternativeArts + 1)) + 1);
                        }

                        var newCard = new Room(roomInfo, -1, altArtIndex);

                        // A copy is added if it is the first one, or if it shares the previous
                        // copy's CardNumber but has a different art id. With AlternativeArts = 0
                        // and Quantity 3, every copy has art 0, so only the first is listed. With
                        // alternative arts, consecutive ids always differ, so every copy is
                        // listed.
                        if (lastRoom == null || (lastRoom.CardNumber == newCard.CardNumber && lastRoom.AlternativeArtId != newCard.AlternativeArtId))
                        {
                            cards.Add(newCard);
                        }
                        lastRoom = newCard;
                    }
                }
                else if (card is SpellInfo)
                {
                    Spell lastSpell = null;
                    SpellInfo spellInfo = card as SpellInfo;
                    var altArtIndex = 0;
                    for (int cardNumber = 0; cardNumber < spellInfo.Quantity; cardNumber++)
                    {
                        if (spellInfo.AlternativeArts > 0)
                        {
                            // Same art cycling as for rooms, e.g. AlternativeArts = 1 gives 1, 2,
                            // 1, 2.
                            altArtIndex = ((altArtIndex % (spellInfo.AlternativeArts + 1)) + 1);
                        }

                        var newCard = new Spell(spellInfo, -1, altArtIndex);
                        // Same rule as for rooms: without alternative arts only one copy of the
                        // spell appears.
                        if (lastSpell == null || (lastSpell.CardNumber == newCard.CardNumber && lastSpell.AlternativeArtId != newCard.AlternativeArtId))
                        {
                            cards.Add(newCard);
                        }
                        lastSpell = newCard;
                    }
                }
                else if (card is BossInfo)
                {
                    cards.Add(new Boss(card as BossInfo, -1, null));
                }
                else if (card is HeroInfo)
                {
                    cards.Add(new Hero(card as HeroInfo, -1));
                }
                else if (card is ItemInfo)
                {
                    cards.Add(new Item(card as ItemInfo, -1, 0));
                }
            }

            var numberOfItems = cards.Count;
            var positions = this.GetPositions(numberOfItems);
            for (int i = 0; i < numberOfItems; ++i)
            {
                this.CreateAndAddItem(cards[i], positions[i]);
            }
        }

        private void CreateAndAddItem(ILogicCard item, Vector2 position)
        {
            // Each card starts at the list's MinScale and draws 0.01 above the list's own
            // DrawOrder.
            Transform2D transform = new Transform2D
            {
                Origin = Vector2.Center,
                DrawOrder = this.DrawOrder + 0.01f,
                LocalPosition = position,
                Scale = this.MinScale
            };

            var textureAtlasInfo = default(TextureAtlasInfo);

            if (this.IsFaceUp)
            {
                textureAtlasInfo = this.assetService.GetFrontCardAsset(item);
            }
            else
            {
                textureAtlasInfo = this.assetService.GetBackCardAsset(item);
            }

            var cardEntity = new WaveEngine.Framework.Entity()
                .AddComponent(transform)
                .AddComponent(new SpriteAtlasInfo(textureAtlasInfo))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.LinearClamp));


            // Face-up heroes get a child named HeroCharacter showing the hero icon. The child is
            // offset by the CharacterOffset from the hero's info record in CardInfoService.
            if (this.IsFaceUp && item is Hero)
            {
                var cardInfoService = WaveServices.GetService<CardInfoService>();
                var heroInfo = cardInfoService.GetCardInfo<DBMGameModel.Info.HeroInfo>(item);

                textureAtlasInfo = this.assetService.GetHeroIconAsset(item as Hero);
                cardEntity.AddChild(new WaveEngine.Framework.Entity("HeroCharacter")
                    .AddComponent(new Transform2D
                    {
                        LocalX = heroInfo.CharacterOffset.X,
                        LocalY = heroInfo.CharacterOffset.Y,
                        Origin = Vector2.Center,
                        DrawOrder = -0.05f
                    })
                    .AddComponent(new SpriteAtlasInfo(textureAtlasInfo))
                    .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.LinearClamp)));
            }

            // Every card uses the yellow card border as its selection background, on the same
            // layer as its sprite.
            this.AddElement(cardEntity, Atlas.InGameGUI.card_border_yellow, CustomLayers.BackAlphaLayer, item);
        }

        /// <summary>
        /// The entity is registered with the base list first. A ScrollCardComponent built from the
        /// same border and layer is then attached to it and registered too, so the list can map
        /// each item back to its logic card.
        /// </summary>
        public void AddElement(WaveEngine.Framework.Entity item, System.Enum borderEnum, System.Type layerType, ILogicCard logingCard)
        {
            base.AddElement(item, borderEnum, layerType);
            var itemScrollComponent = new ScrollCardComponent(borderEnum, layerType) { ILogicCard = logingCard };
            item.AddComponent(itemScrollComponent);
            base.AddElement(itemScrollComponent);
        }
    }

    /// <summary>
    /// Scroll item that also carries the logic card it shows.
    /// </summary>
    public class ScrollCardComponent : ScrollItemComponent
    {
        public ILogicCard ILogicCard { get; set; }
        public bool DisableScale { get; set; }

        public ScrollCardComponent(System.Enum backgrodund, System.Type layerType) : base(backgrodund, layerType) { }

    }

    /// <summary>
    /// Base for scroll list items. It owns a border sprite that starts fully transparent and is
    /// attached as a child of the owner. The owner must also carry a RectangleCollider2D, a
    /// Transform2D and a ScaleEffectBehavior.
    /// </summary>
    public abstract class ScrollItemComponent : WaveEngine.Framework.Component
    {
        protected Entity background;

        protected FadeBehavior borderFade;

        protected Boolean isSelected;

        [RequiredComponent]
        public RectangleCollider2D Collider;

        [RequiredComponent]
        public Transform2D Transform2D;

        [RequiredComponent]
        public ScaleEffectBehavior Scale;

        public Boolean IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                this.SetSelected(value);
            }
        }

        /// <summary>
        /// Animations start only on an actual change of state, so setting the current value again
        /// does nothing visible. The started tasks run at once and are not tracked or cancelled.
        /// </summary>
        protected virtual void SetSelected(bool value)
        {
            if (value && !this.isSelected)
            {
                this.borderFade.CreateFadeInTask().Run();
                this.Scale.CreateScaleInTask().Run();
            }
            else if(!value && this.isSelected)
            {
                this.borderFade.CreateFadeOutTask().Run();
                this.Scale.CreateScaleOutTask().Run();
            }

            this.isSelected = value;
        }

        public ScrollItemComponent(System.Enum backgrodund, System.Type layerType) : base()
        {
            this.isSelected = false;
            // The border fades over 0.5 s. It is created here and added to the background entity
            // below, which keeps a reference for SetSelected.
            this.borderFade = new FadeBehavior(TimeSpan.FromSeconds(0.5));

            // Opacity 0 keeps the border hidden until the first selection. Scale 0.89 shrinks it
            // relative to the item.
            this.background = new Entity()
              .AddComponent(new Transform2D
              {
                  Origin = Vector2.Center,
                  DrawOrder = 0.01f,
                  Opacity = 0,
                  LocalScale = new Vector2(0.89f),
              })
              .AddComponent(new SpriteAtlasEnum(backgrodund))
              .AddComponent(new SpriteAtlasRenderer(layerType, AddressMode.LinearClamp))
              .AddComponent(new AnimationUI())
              .AddComponent(this.borderFade)
              ;
        }

        protected override void Initialize()
        {
            base.Initialize();
            // The background is added only while isInitialized is still false, so a repeated
            // Initialize does not attach it twice.
            if (!this.isInitialized)
            {
                this.Owner.AddChild(this.background);
            }
        }
    }
}
