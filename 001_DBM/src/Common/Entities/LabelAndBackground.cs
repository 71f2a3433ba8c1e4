/*
 * Combines an optional sprite background and a rich-text label under one parent entity that
 * carries a fade behavior. Setting Label stores the text and then estimates its rendered size from
 * per-character widths. It centers the text on the parent by shifting it back by half that size
 * plus InnerTextOffset, and writes the size into the parent transform's rectangle. FadeInTask and
 * FadeOutTask expose the shared fade; a label created hidden starts at opacity zero.
 */
using System;
using System.Linq;
using DBM.Factories;
using DBM.Resources;
using WaveEngine.Common.Math;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Extensions.Resources;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace DBM.Common.Entities
{
    public class LabelAndBackground : BaseDecorator
    {
	    /// <summary>
	    /// Counter used to give unnamed instances distinct entity names such as
	    /// LabelAndBackground_0 and LabelAndBackground_1.
	    /// </summary>
	    private static int instances;

	    /// <summary>
	    /// Uniform scale applied both to the text transform and to the size estimate.
	    /// </summary>
	    private Vector2 scaleFactor;
        
        /// <summary>
        /// Last estimated text size, recomputed on every Label set.
        /// </summary>
        private Vector2 offset;   
        
        private Vector2 position;

        protected Enum backgroundEnum;

        protected Transform2D TextTransform2D;
		
		protected SpriteAtlasEnum ButtonSpriteAtlasEnum;
        
        public Transform2D Transform2D
        {
            get { return entity.FindComponent<Transform2D>(); }
        }

        public WaveEngine.Components.UI.TextDrawableBlock TextDrawableBlock;
        
        public FadeBehavior FadeBehavior { get; private set; }
        
        public string Label
        {
            get { return TextDrawableBlock.Text; }
            set
            {
                TextDrawableBlock.Text = value;
                RecalculatePlainText();
            }
        }

        protected WaveEngine.Framework.Entity background;

        public LabelAndBackground(Vector2 position, Type layerType, Enum backgroundEnum = null, float scale = 1f, float localDrawOrder = -0.01f, bool hideAtStartaup = false) : this(string.Empty, position, layerType, backgroundEnum, scale, localDrawOrder, hideAtStartaup)
        {
        }

        /// <summary>
        /// Extra shift added to the centered text position. It takes effect on the next Label set,
        /// not immediately.
        /// </summary>
        public Vector2 InnerTextOffset = Vector2.Zero;

		/// <summary>
		/// Estimated size at scale 1 of one lowercase, uppercase or space character, where X is the
		/// width and Y the height.
		/// </summary>
		Vector2 lowerCase = new Vector2(15, 25);
		Vector2 upperCaseCase = new Vector2(17, 25);
		Vector2 whiteSpaces = new Vector2(15, 25);
        
        public LabelAndBackground(string name, Vector2 position, Type layerType, Enum backgroundEnum = null,
                                  float scale = 1f, float localDrawOrder = -0.01f, bool hideAtStartaup = false)
        {
            this.position = position;
            this.backgroundEnum = backgroundEnum;
            this.scaleFactor = new Vector2(scale);
			this.FadeBehavior = new FadeBehavior (System.TimeSpan.FromSeconds (0.3));
            // A null or empty name, as the shorter constructor passes, gives an auto-numbered
            // entity name.
            if (string.IsNullOrEmpty(name))
            {
                this.entity = new WaveEngine.Framework.Entity(string.Format("LabelAndBackground_{0}", instances++));
            }
            else
            {
                this.entity = new WaveEngine.Framework.Entity(name);
            }
            this.entity.IsVisible = true;
            this.entity.AddComponent(
                new Transform2D
                    {
                        Origin = Vector2.Center,
						Position = position,
						LocalDrawOrder = localDrawOrder,
						Opacity = hideAtStartaup ? 0 : 1
                    });

			// A GUID keeps each text block's entity name distinct, and its draw order is 0.001
			// below the label's.
			this.TextDrawableBlock = new WaveEngine.Components.UI.TextDrawableBlock (string.Format("TextBlock_{0}",Guid.NewGuid()), layerType) {
				FontPath = ResourceManager.GetResourcePath (Fonts.arcadepix),
				RichTextEnabled = true,
				DrawOrder = localDrawOrder - 0.001f,
				Text = string.Empty
			};
            
            this.entity.AddComponent (this.FadeBehavior);

            // Without a background enum, no background child is made and background stays null.
            if (backgroundEnum != null)
            {
                this.ButtonSpriteAtlasEnum = new SpriteAtlasEnum (backgroundEnum);
                this.background = new WaveEngine.Framework.Entity ()
                    .AddComponent (new Transform2D () {
                        Origin = Vector2.Center,
                        LocalDrawOrder = localDrawOrder
                    })
                    .AddComponent (this.ButtonSpriteAtlasEnum)
                    .AddComponent (new WaveEngine.Components.Graphics2D.SpriteAtlasRenderer (layerType, 
                                                                                             WaveEngine.Common.Graphics.AddressMode.LinearClamp));
                this.entity.AddChild (this.background);
            }

            this.TextTransform2D = this.TextDrawableBlock.Entity.FindComponent<Transform2D> ();
			this.TextTransform2D.LocalScale = scaleFactor;
            this.entity.AddChild (this.TextDrawableBlock.Entity);
        }

        void RecalculatePlainText ()
        {
            int whiteSpacesCount = 0;
            int upperCaseCount = 0;
            int lowerCaseCount = 0;
            // Color markup is stripped, the text is split on line breaks, and only the longest
            // line is measured. When two lines are equally long, the later one is kept.
            foreach (var c in CustomColors.GetPlainRTFColorString(Label).Split('\n').Aggregate("", (max, cur) => max.Length > cur.Length ? max : cur))
            {
                if (c == ' ')
                {
                    whiteSpacesCount++;
                }
                else if (c.ToString () == c.ToString ().ToLowerInvariant ())
                {
                    lowerCaseCount++;
                } else if (c.ToString () == c.ToString ().ToUpperInvariant ())
                {
                    upperCaseCount++;
                }
                else
                {
                    upperCaseCount++;
                }
            }

			// The width is 17 per uppercase character and 15 per lowercase character or space,
			// times the scale; "Hi 1" at scale 1 gives 17+15+15+15 = 62. The height is 25 either
			// way, times the scale.
			float x = (upperCaseCase * new Vector2(upperCaseCount, 0) + lowerCase * new Vector2(lowerCaseCount, 0) + whiteSpaces*new Vector2(whiteSpacesCount,0)).X *scaleFactor.X;
			float y = (upperCaseCount > 0 ? upperCaseCase.Y : lowerCase.Y)*scaleFactor.Y;
				offset = new Vector2(x,y);

			// Shifting by minus half the size centers the text on the parent: for 62 by 25, the
			// text moves to (-31, -12.5) plus InnerTextOffset.
			this.TextTransform2D.LocalPosition = offset * (-0.5f) + InnerTextOffset;
            // The parent's rectangle takes the estimated size, starting at (0, 0).
            this.Transform2D.Rectangle = new WaveEngine.Common.Math.RectangleF(0, 0, offset.X, offset.Y);
        }

		public virtual ITask FadeInTask()
		{
			return this.FadeBehavior.CreateFadeInTask ();
		}

		public virtual ITask FadeOutTask()
		{
			return this.FadeBehavior.CreateFadeOutTask ();
		}

    }
}
