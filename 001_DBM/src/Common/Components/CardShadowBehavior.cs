/*
 * Keeps a separate shadow sprite entity for a card in the card's scene, created on the first
 * Update and named after the owner plus "_Shadow". Each frame the shadow copies the card's layer,
 * scale and rotation. It is offset from the card by up to (40, 70), depending on where XScale lies
 * between 0.37 and 0.5. Its draw order is either fixed on the top cards layer or derived from the
 * card's. Opacity eases toward 0.75 times the card's opacity while the card and every ancestor are
 * visible, and toward zero otherwise. ResolveDependencies moves the shadow when the card changes
 * scene, and Dispose removes it by name.
 */
namespace DBM.Common.Components
{
    using System;
    using DBM.Extensions;
    using WaveEngine.Common.Graphics;
    using WaveEngine.Common.Math;
    using WaveEngine.Components.Graphics2D;
    using WaveEngine.Extensions.Components;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Graphics;
    using WaveEngine.Framework.Services;

    /// <summary>
    /// Behavior that creates the shadow entity of the card when it's created and deletes the shadow entity when the card is deleted.
    /// </summary>
    public class CardShadowBehavior : Behavior, IDisposable
    {
        readonly Vector2 SHADOW_POSITION_OFFSET = new Vector2(40, 70);
        readonly float SHADOW_VISIBLE_OPACITY = .75f;

        [RequiredComponent]
        protected Transform2D transform2D;

        [RequiredComponent(false)]
        protected Drawable2D drawable2D;

        Entity shadowEntity;
        Type shadowLayerType;
        Scene shadowScene;
        Transform2D shadowTransform2D;

        public CardShadowBehavior()
        {
            this.UpdateOrder = 1;
        }

        public string ShadowName
        {
            // With no owner the name is empty, so lookups by name cannot match the shadow.
            get { return this.Owner != null ? this.Owner.Name + "_Shadow" : string.Empty; }
        }

        /// <summary>
        /// This defaults to false, so the shadow stays transparent until a caller sets it.
        /// </summary>
        public bool IsVisible { get; set; }

        protected override void ResolveDependencies()
        {
            base.ResolveDependencies();

            // shadowScene stays null until the first Update creates the shadow, so the first
            // resolve moves nothing.
            if (this.shadowScene != null && this.shadowScene != this.Owner.Scene)
            {
                this.shadowEntity = this.shadowScene.EntityManager.Find(this.ShadowName);
                this.shadowScene.EntityManager.Detach(this.shadowEntity);
                this.Owner.Scene.EntityManager.Add(this.shadowEntity);
                this.shadowScene = this.Owner.Scene;
            }
        }

        protected override void Update(TimeSpan gameTime)
        {
            // This must run first, because the rest of Update dereferences shadowEntity and
            // shadowTransform2D.
            this.RefreshShadoEntity();

            // Compare the last layer type with the shadow layer type to change the shadow layer type if the layer has been changed
            if (this.shadowLayerType != this.drawable2D.LayerType)
            {
                this.shadowLayerType = this.drawable2D.LayerType;
                this.shadowEntity.ChangeLayer(this.shadowLayerType);
            }

            // Follow card position
            var shadowAmount = this.Remap(this.transform2D.XScale, 0.37f, 0.5f, 0f, 1f);
            // Remap maps an XScale of 0.37 to 0 and 0.5 to 1. For example, 0.435 gives 0.5 and an
            // offset of (20, 35). The clamp stops scales outside that range from extrapolating.
            shadowAmount = MathHelper.Clamp(shadowAmount, 0f, 1f);
            var shadowTranslation = Vector2.Lerp(Vector2.Zero, this.SHADOW_POSITION_OFFSET, shadowAmount); 
            this.shadowTransform2D.Position = this.transform2D.Position + shadowTranslation;

            this.shadowTransform2D.LocalScale = this.transform2D.LocalScale;
            this.shadowTransform2D.Transform3D.LocalRotation = this.transform2D.Transform3D.LocalRotation;

            // Always shadow in top of the background to allow son sort cards
            this.shadowTransform2D.DrawOrder = this.shadowLayerType == Layers.CustomLayers.TopCardsLayer ?
                                                    0.011f :
                                                    this.transform2D.DrawOrder + (DBM.Common.Entities.CardEntity.ChildsDraworderMultiplier * 9);

            // IsParentVisible walks up the parent chain, so hiding any ancestor also fades the
            // shadow.
            bool visible = this.IsVisible && this.Owner.IsVisible && this.IsParentVisible(this.Owner.Parent);
            // Once a visible shadow has reached 0.75 opacity, or a hidden one has reached 0, the
            // lerp is skipped.
            if (visible && this.shadowTransform2D.Opacity < this.SHADOW_VISIBLE_OPACITY || !visible && this.shadowTransform2D.Opacity > 0)
            {
                float targetOpacity = visible ? this.SHADOW_VISIBLE_OPACITY : 0;
                targetOpacity *= this.transform2D.Opacity;
                // Each frame moves the opacity 10% of the way toward the target, giving an eased
                // fade.
                this.shadowTransform2D.Opacity = MathHelper.Lerp(this.shadowTransform2D.Opacity, targetOpacity, 0.1f);
            }
        }

        private bool IsParentVisible(Entity entity)
        {
            // A null parent means the root has been passed with every entity visible.
            if (entity == null)
            {
                return true;
            }

            if (!entity.IsVisible)
            {
                return false;
            }

            return this.IsParentVisible(entity.Parent);
        }

        private void RefreshShadoEntity()
        {
            // The shadow is built only once; later frames reuse the stored entity and transform.
            if (this.shadowEntity == null)
            {
                this.shadowScene = this.Owner.Scene;
                this.shadowLayerType = this.drawable2D.LayerType;
                // The shadow starts at opacity 0, so it fades in instead of popping.
                this.shadowEntity = new Entity(this.ShadowName)
                        .AddComponent(new Transform2D() { Origin = Vector2.Center, Opacity = 0 })
                        .AddComponent(new SpriteAtlasEnum(Resources.Atlas.InGameGUI.card_shadow))
                        .AddComponent(new SpriteAtlasRenderer(this.shadowLayerType, AddressMode.LinearClamp));

                this.shadowTransform2D = this.shadowEntity.FindComponent<Transform2D>();
                this.shadowScene.EntityManager.Add(this.shadowEntity);
            }
        }

        public float Remap(float value, float from1, float to1, float from2, float to2)
        {
            // This is a linear rescale. For example, Remap(0.435, 0.37, 0.5, 0, 1) = 0.065 / 0.13
            // × 1 + 0 = 0.5.
            return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
        }

        #region IDisposable implementation

        /// <summary>
        /// Performs application-defined tasks associated with resetting, releasing, or resetting unmanaged resources.
        /// This three actions could be done in several occasions: If the card entity is removed or when the scene is deleted
        /// </summary>
        public void Dispose()
        {
            // Removal is skipped when the scene is already disposed or finished.
            if (this.shadowScene != null && !this.shadowScene.IsDisposed && !this.shadowScene.IsFinished)
            {
                var shadowEntityToRemove = this.shadowScene.EntityManager.Find(this.ShadowName);
                this.shadowScene.EntityManager.Remove(shadowEntityToRemove);
            }
        }

        #endregion
    }
}
