// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Common.Math;
using WaveEngine.Framework.Graphics;

namespace WaveEngine.Framework.Managers
{
    /// <summary>
    /// The layers of a scene, in drawing order (drawables are drawn layer by layer). Starts with the
    /// opaque, alpha, additive and GUI layers.
    /// </summary>
    public class RenderManager
    {
        private readonly List<Layer> layers = new List<Layer>();

        internal RenderManager(Scene scene)
        {
            this.Scene = scene;
            this.layers.Add(new OpaqueLayer(this));
            this.layers.Add(new AlphaLayer(this));
            this.layers.Add(new AdditiveLayer(this));
            this.layers.Add(new GUILayer(this));
        }

        internal Scene Scene { get; private set; }

        public IEnumerable<Layer> Layers
        {
            get { return this.layers.ToArray(); }
        }

        /// <summary>The first active Camera2D of the scene.</summary>
        public Camera2D ActiveCamera2D
        {
            get
            {
                return this.Scene.EntityManager.AllEntities
                    .SelectMany(e => e.Components.OfType<Camera2D>())
                    .FirstOrDefault(c => c.IsActive);
            }
        }

        /// <summary>
        /// Always the identity in this stub, whereas the engine gives a projection from the virtual
        /// screen.
        /// </summary>
        public Matrix ScreenViewProjection
        {
            get { return Matrix.Identity; }
        }

        public void RegisterLayer(Layer layer)
        {
            this.RemoveLayerOfType(layer.GetType());
            this.layers.Add(layer);
        }

        public void RegisterLayer(int index, Layer layer)
        {
            this.RemoveLayerOfType(layer.GetType());
            this.layers.Insert(System.Math.Max(0, System.Math.Min(index, this.layers.Count)), layer);
        }

        public void RegisterLayerBefore(Layer layer, Type beforeLayerType)
        {
            this.RemoveLayerOfType(layer.GetType());
            int index = this.layers.FindIndex(l => l.GetType() == beforeLayerType);
            this.layers.Insert(index < 0 ? this.layers.Count : index, layer);
        }

        public void RemoveAllLayers()
        {
            foreach (Layer layer in this.layers.ToArray())
            {
                layer.DoDispose();
            }

            this.layers.Clear();
        }

        internal Layer FindLayer(Type layerType)
        {
            return this.layers.FirstOrDefault(l => l.GetType() == layerType);
        }

        /// <summary>Drawing position of a layer type; unknown types are drawn last.</summary>
        internal int LayerIndex(Type layerType)
        {
            int index = this.layers.FindIndex(l => l.GetType() == layerType);
            return index < 0 ? this.layers.Count : index;
        }

        internal void DisposeLayers()
        {
            this.RemoveAllLayers();
        }

        private void RemoveLayerOfType(Type type)
        {
            Layer existing = this.FindLayer(type);
            if (existing != null)
            {
                this.layers.Remove(existing);
                existing.DoDispose();
            }
        }
    }
}
