// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Framework.Managers;
using WaveEngine.Framework.Services;

namespace WaveEngine.Framework.Graphics
{
    /// <summary>
    /// A shader material. Nothing is rendered: Initialize(assets) runs when its Material2D/MaterialsMap
    /// component is initialized; the shader members only keep what they are given.
    /// </summary>
    public abstract class Material
    {
        protected RenderManager renderManager;
        protected GraphicsDevice graphicsDevice;
        protected MaterialMatrices Matrices = new MaterialMatrices();

        protected Material(Type layerType)
        {
            this.LayerType = layerType;
            this.graphicsDevice = WaveServices.GraphicsDevice;
        }

        public Type LayerType { get; set; }

        public AddressMode SamplerMode { get; set; }

        public object Parameters { get; set; }

        public virtual string CurrentTechnique
        {
            get { return this.Techniques != null && this.Techniques.Length > 0 ? this.Techniques[0].Name : null; }
        }

        public virtual void Initialize(AssetsContainer assets)
        {
        }

        public virtual void SetParameters(bool cached)
        {
        }

        protected void InitializeTechniques(ShaderTechnique[] techniques)
        {
            this.Techniques = techniques;
        }

        internal ShaderTechnique[] Techniques { get; private set; }

        internal void Attach(RenderManager manager, AssetsContainer assets)
        {
            this.renderManager = manager;
            this.Initialize(assets);
        }
    }

    public class MaterialMatrices
    {
        public Matrix World = Matrix.Identity;
        public Matrix WorldViewProj = Matrix.Identity;
    }

    public class ShaderTechnique
    {
        /// <summary>
        /// Only the name is kept; the shader names and vertex format are ignored, though the engine
        /// uses them to load the technique's shaders.
        /// </summary>
        public ShaderTechnique(string name, string vertexShader, string pixelShader, VertexFormat vertexFormat)
        {
            this.Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>Gives its entity a material (initialized with the component).</summary>
    public class Material2D : Component
    {
        public Material2D(Material material)
        {
            this.Material = material;
        }

        public Material Material { get; private set; }

        protected override void Initialize()
        {
            base.Initialize();
            this.Material.Attach(this.RenderManager, this.Assets);
        }
    }

    /// <summary>Gives its entity a material (initialized with the component).</summary>
    public class MaterialsMap : Component
    {
        public MaterialsMap(Material material)
        {
            this.DefaultMaterial = material;
        }

        public Material DefaultMaterial { get; private set; }

        protected override void Initialize()
        {
            base.Initialize();
            this.DefaultMaterial.Attach(this.RenderManager, this.Assets);
        }
    }
}
