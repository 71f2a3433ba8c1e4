/*
 * A 2D material that draws a card sprite with the single "Texture" shader technique, feeding the
 * shader one color amount. It refers to a top sprite sheet and an optional bottom one, given as
 * resource enums or paths. Initialize loads them from the global or the scene asset container and
 * selects the top sheet, and UseTopTexture switches which sheet's texture is bound. On each draw
 * SetParameters builds WorldViewProj from a custom matrix or the active 2D camera. On uncached
 * passes it also pushes Amount and the texture.
 */
using System;
using System.Runtime.InteropServices;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;
using WaveEngine.Common.Graphics;
using WaveEngine.Framework.Managers;
using WaveEngine.Common.Math;
using WaveEngine.Extensions.Resources;

namespace DBM.Common.Components
{
	public class CardMaterial : Material
	{
		/// <summary>
		/// Copied into the shader constants on each uncached SetParameters, so a change shows on
		/// the next draw; CardAttributesComponent sets 1 for enabled cards and 0 for disabled ones.
		/// </summary>
		public float Amount { get; set; }
		private Matrix customMatrix;

		/// <summary>
		/// One float at offset 0, padded to 16 bytes, the size shader constant buffers are laid out
		/// in.
		/// </summary>
		[StructLayout(LayoutKind.Explicit, Size = 16)]
		private struct CardEffectParameters
		{
			/// <summary>
			/// The color amount.
			/// </summary>
			[FieldOffset(0)]
			public float Amount;
		}

		protected bool disposed;

		/// <summary>
		/// Shared by all instances; CurrentTechnique always returns its single entry.
		/// </summary>
		private static ShaderTechnique[] techniques = new ShaderTechnique[]
		{
			new ShaderTechnique("Texture", "CardEffectvsTexture", "CardEffectpsTexture", WaveEngine.Common.Graphics.VertexFormats.VertexPositionColorTexture.VertexFormat),
		};

		private string topAtlasPath;
		private string bottomAtlasPath;
		private string topAtlasTextureName;
		private string bottomAtlasTextureName;
		private SpriteSheet topTexture;
		private SpriteSheet bottomTexture;
		/// <summary>
		/// Chooses whether Initialize loads the sheet from the global container or from the one it
		/// is passed.
		/// </summary>
		public bool IsTopGlobalTexture;
		public bool IsBottomGlobalTexture;

		private CardEffectParameters shaderParameters;

		private Texture texture;

		public Texture Texture
		{
			get { return this.texture; }
		}

		public Color TintColor
		{
			get;
			set;
		}

		public SpriteSheet TopTexture
		{
			get
			{
				return this.topTexture;
			}

			private set
			{
				if (value == null)
				{
					throw new NullReferenceException("Texture cannot be null.");
				}

				this.topTexture = value;
			}
		}

		public SpriteSheet BottomTexture
		{
			get
			{
				return this.bottomTexture;
			}

			private set
			{
				if (value == null)
				{
					throw new NullReferenceException("Texture cannot be null.");
				}

				this.bottomTexture = value;
			}
		}

		public RectangleF TextureRectangle
		{
			get 
			{
				if(this.useTopTexture)
				{
					// Full size of the selected sheet's texture, while SourceRectangle below is
					// the named sprite's region within it.
					return new RectangleF(0, 0, this.TopTexture.Texture.Width, this.TopTexture.Texture.Height);
				}
				return new RectangleF(0, 0, this.BottomTexture.Texture.Width, this.BottomTexture.Texture.Height);				
			}
		}

		public Rectangle SourceRectangle
		{
			get 
			{
				if(this.useTopTexture)
				{
					// Sprites are looked up by the name given at construction, which for enum
					// constructors is the enum value's ToString.
					return this.TopTexture.SpriteDictionary[this.topAtlasTextureName].Rectangle;
				}
				return this.BottomTexture.SpriteDictionary[this.bottomAtlasTextureName].Rectangle;
			}
		}

		private bool useTopTexture;
		public bool UseTopTexture
		{
			get
			{ 
				return useTopTexture; 
			}
			set
			{
				// Swaps the bound texture only on a change; selecting the bottom sheet requires
				// one to have been loaded.
				if(this.useTopTexture != value)
				{
					this.useTopTexture = value;
					this.UpdateTextureInUse();
				}
			}
		}

		public bool CustomMatrixEnabled { get; set; }

		public Matrix CustomMatrix
		{
			get
			{
				return customMatrix;
			}

			set
			{
				// Assigning a matrix also enables it; only setting CustomMatrixEnabled to false
				// goes back to the camera path.
				this.customMatrix = value;
				this.CustomMatrixEnabled = true;
			}
		}

		public override string CurrentTechnique
		{
			get
			{
				return techniques[0].Name;
			}
		}

		/// <summary>
		/// Single-atlas form: the bottom path is null, so Initialize loads no bottom sheet.
		/// </summary>
		public CardMaterial(Enum topAtlasValue, Type layerType)
			:this(ResourceManager.GetResourcePath(topAtlasValue), topAtlasValue.ToString(), null, null, layerType)
		{
			// Expects the resource enum to carry a LoadableFilesAttribute, whose IsGlobalAsset
			// picks the container.
			LoadableFilesAttribute attribTop = ResourceManager.GetResourceFileEnumMetaInfo(topAtlasValue) as LoadableFilesAttribute;

			this.IsTopGlobalTexture = attribTop.IsGlobalAsset;
		}

		public CardMaterial(Enum topAtlasValue, Enum bottomAtlasValue, Type layerType)
			:this(ResourceManager.GetResourcePath(topAtlasValue), topAtlasValue.ToString(), 
				ResourceManager.GetResourcePath(bottomAtlasValue), bottomAtlasValue.ToString(), layerType)
		{
			LoadableFilesAttribute attribTop = ResourceManager.GetResourceFileEnumMetaInfo(topAtlasValue) as LoadableFilesAttribute;
			LoadableFilesAttribute attribBottom = ResourceManager.GetResourceFileEnumMetaInfo(bottomAtlasValue) as LoadableFilesAttribute;

			this.IsTopGlobalTexture = attribTop.IsGlobalAsset;
			this.IsBottomGlobalTexture = attribBottom.IsGlobalAsset;
		}

		public CardMaterial(string topAtlasPath, string topAtlasTextureName, string bottomAtlasPath, string bottomAtlasTextureName, Type layerType)
			:this(layerType)
		{
			this.topAtlasPath = topAtlasPath;
			this.topAtlasTextureName = topAtlasTextureName;
			this.bottomAtlasPath = bottomAtlasPath;
			this.bottomAtlasTextureName = bottomAtlasTextureName;
		}

		/// <summary>
		/// Shared defaults: linear clamp sampling, full color amount, white tint and the initial
		/// shader constants.
		/// </summary>
		private CardMaterial(Type layerType) : base(layerType)
		{
			this.SamplerMode = AddressMode.LinearClamp;
			this.Amount = 1;
			this.TintColor = Color.White;

			this.shaderParameters = new CardEffectParameters();
			this.shaderParameters.Amount = this.Amount;
			this.Parameters = shaderParameters;
				
			InitializeTechniques(techniques);			
		}

		private void UpdateTextureInUse()
		{
			if(this.useTopTexture)
			{
				this.texture = this.topTexture.Texture;
			}
			else
			{
				this.texture = this.bottomTexture.Texture;
			}
		}

		public override void Initialize(AssetsContainer assets)
		{
			base.Initialize(assets);

			if (disposed)
			{
				throw new ObjectDisposedException("ImageAtlasRenderer");
			}

			// The top sheet is required; the bottom one is loaded only when a bottom path was
			// given.
			if(this.IsTopGlobalTexture)
			{
				this.TopTexture = WaveServices.Assets.Global.LoadAsset<SpriteSheet>(topAtlasPath);
			}
			else			
			{
				this.TopTexture = assets.LoadAsset<SpriteSheet>(topAtlasPath);
			}
			if(!string.IsNullOrEmpty(this.bottomAtlasPath))
			{
				if (this.IsBottomGlobalTexture)
				{
				    this.BottomTexture = WaveServices.Assets.Global.LoadAsset<SpriteSheet>(bottomAtlasPath);
				}
				else
				{
				    this.BottomTexture = assets.LoadAsset<SpriteSheet>(bottomAtlasPath);
				}
			}

			// Stops initialization if any requested sheet failed to load.
			if (this.TopTexture == null || (!string.IsNullOrEmpty(this.bottomAtlasPath) && this.BottomTexture == null))
			{
				throw new NullReferenceException("Textures cannot be null.");
			}

			// By deafult use top texture 
			this.UseTopTexture = true;
		}
			
		public override void SetParameters(bool cached)
		{
			// World * View * Proj 
			if (this.CustomMatrixEnabled)
			{
				// The custom matrix replaces the camera's view-projection: WorldViewProj = World ×
				// custom.
				Matrix.Multiply(ref this.Matrices.World, ref this.customMatrix, out this.Matrices.WorldViewProj);
			}
			else
			{
				Matrix viewProjection;

				// Uses the active 2D camera, or the screen projection when there is none.
				if (this.renderManager.ActiveCamera2D != null)
				{
					viewProjection = this.renderManager.ActiveCamera2D.ViewProjection;
				}
				else
				{
					viewProjection = this.renderManager.ScreenViewProjection;
				}

				Matrix.Multiply(ref this.Matrices.World, ref viewProjection, out this.Matrices.WorldViewProj);
			}

			// Cached passes still get a fresh matrix but skip re-uploading the color amount and
			// the texture.
			if (!cached)
			{
				this.shaderParameters.Amount = this.Amount;
				this.Parameters = shaderParameters;
					
				// Texture
				if (this.texture != null)
				{	
					this.graphicsDevice.SetTexture(this.texture, 0);
				}
			}
		}
	}
}
