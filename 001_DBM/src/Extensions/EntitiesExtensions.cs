/*
 * Helpers for entities in the scene graph: point-in-rectangle hit tests for dropped cards,
 * recursive changes of render layer, one-shot initialization callbacks, and detaching or removing
 * an entity from whichever parent or scene holds it. Each BaseDecorator overload forwards to the
 * Entity overload through the decorator's Entity property, so the logic lives in one place.
 */
using WaveEngine.Common.Math;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.Services;
using System.Linq;

namespace DBM.Extensions
{
    public static class EntitiesExtensions
    {
        /// <summary>
        /// Check if the card is inside the drop rect.
        /// </summary>
        /// <param name="collisionEntity"></param>
        /// <param name="droppedCardPosition"></param>
        /// <returns></returns>
        public static bool IsContainedByEntity(this Entity collisionEntity, ref Vector2 droppedCardPosition, float accuracyScale = 1f)
        {
            // An entity that is fully transparent (GlobalOpacity of 0) never counts as containing
            // the point.
            var isContained = false;
            var layerSlotArea = collisionEntity.FindComponent<Transform2D>(true);
            if (layerSlotArea.GlobalOpacity > 0)
            {
                // Builds the entity's screen rectangle. The size is scaled by the transform scale
                // and by accuracyScale, then shifted by the position, then pulled back by the
                // origin fraction. For example, a 100x50 rectangle at zero offset with XScale 2,
                // YScale 1, position (300,200) and origin (0.5,0.5) becomes 200x50 spanning x
                // 200–400 and y 175–225.
                var layerSufaceRect = layerSlotArea.Rectangle;
                // An accuracyScale below 1 shrinks the hit area and one above 1 enlarges it. The
                // shrunken or enlarged area still stays anchored on the origin.
                layerSufaceRect.Width *= layerSlotArea.XScale * accuracyScale;
                layerSufaceRect.Height *= layerSlotArea.YScale * accuracyScale;
                layerSufaceRect.Offset(layerSlotArea.Position);
                layerSufaceRect.Offset((-layerSufaceRect.Width * layerSlotArea.Origin.X),
                    (-layerSufaceRect.Height * layerSlotArea.Origin.Y));

                isContained = layerSufaceRect.Contains(droppedCardPosition);

            }

            return isContained;
        }

        public static void ChangeLayer(this BaseDecorator baseDecorator, System.Type newLayerType,
            System.Type fromLayerType = null, bool recursive = true)
        {
            ChangeLayer(baseDecorator.Entity, newLayerType, fromLayerType, recursive);
        }

        public static void ChangeLayer(this Entity entity, System.Type newLayerType, System.Type fromLayerType = null,
            bool recursive = true)
        {
            var drawable = entity.FindComponent<Drawable2D>(false);
            if (drawable != null)
            {
                // A null fromLayerType moves every drawable. Otherwise only drawables currently on
                // fromLayerType are moved.
                if (fromLayerType == null || drawable.LayerType == fromLayerType)
                {
                    var material = entity.FindComponent<Material2D>(false);
                    if (material != null)
                    {
                        material.Material.LayerType = newLayerType; // Workaround: Material doesn't change de layertype.
                    }

                    drawable.LayerType = newLayerType;
                }
            }

            // The recursion reaches every descendant, even ones whose own drawable was skipped by
            // the layer filter.
            if (recursive)
            {
                foreach (var child in entity.ChildEntities)
                {
                    ChangeLayer(child, newLayerType, fromLayerType, recursive);
                }
            }
        }

        public static void SetOnInitializedAction(this BaseDecorator baseDecorator, System.Action initializedAction)
        {
            SetOnInitializedAction(baseDecorator.Entity, initializedAction);
        }

        public static void SetOnInitializedAction(this Entity entity, System.Action initializedAction)
        {
            System.EventHandler handler = null;
            // The handler detaches itself before running the action, so the action runs once even
            // if EntityInitialized is raised again.
            handler = (s, e) =>
            {
                entity.EntityInitialized -= handler;
                initializedAction();
            };
            entity.EntityInitialized += handler;
        }

        public static void DetachFromOwner(this BaseDecorator baseDecorator)
        {
            DetachFromOwner(baseDecorator.Entity);
        }

        /// <summary>
        /// The parent takes precedence over the scene. An entity with neither is left untouched.
        /// The child is looked up by entity name.
        /// </summary>
        public static void DetachFromOwner(this Entity entity)
        {

            if (entity.Parent != null)
            {
                entity.Parent.DetachChild(entity.Name);
            }
            else if (entity.Scene != null)
            {
                entity.Scene.EntityManager.Detach(entity);
            }
        }

        public static void RemoveFromOwner(this BaseDecorator baseDecorator)
        {
            RemoveFromOwner(baseDecorator.Entity);
        }

        /// <summary>
        /// This mirrors DetachFromOwner but calls RemoveChild and EntityManager.Remove rather than
        /// the detach calls.
        /// </summary>
        public static void RemoveFromOwner(this Entity entity)
        {
            if (entity.Parent != null)
            {
                entity.Parent.RemoveChild(entity.Name);
            }
            else if (entity.Scene != null)
            {
                entity.Scene.EntityManager.Remove(entity);
            }
        }

        public static Entity FindChildByTag(this Entity entity, string tag)
        {
            // Searches direct children only and returns the first with a matching tag, or null if
            // there is none.
            return entity.ChildEntities.FirstOrDefault(e => e.Tag == tag);
        }

        public static void RemoveChild(this Entity entity, Entity child)
        {
            entity.RemoveChild(child.Name);
        }
    }
}
