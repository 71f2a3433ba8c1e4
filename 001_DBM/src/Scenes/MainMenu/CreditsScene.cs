/*
 * Shows a scrolling credits screen on top of whatever was already drawn. CreateScene reads
 * credits.json into a CreditInfo and builds three rolling entities: a logo, the credit body and a
 * footer. Each is driven by its own CreditRollBehavior. The body's children are stacked downward
 * by passing a running Y position through AddSeparatorImg, AddH1 and AddParagraph. Dragging is
 * switched on once the logo starts moving and off when the footer reaches its minimum, and while a
 * finger is down the three rolls are paused and moved together by hand.
 */
using DBM.Common;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Factories;
using DBM.Resources;
using static DBM.Resources.Atlas;
using static DBM.Resources.Sprites;
using DBM.Scenes.MainMenu.Components;
using DBMGameModel.Info;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.IO;
using System.Text;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Gestures;
using WaveEngine.Components.UI;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.Services;
using WaveEngine.Framework.UI;
using WaveEngine.Components.Graphics2D;
using DBM.Scenes.GamePlay;

namespace DBM.Scenes.MainMenu
{
    public class CreditsScene : ModalScene
    {
        /// <summary>
        /// Rolls the main credit body. EndMove turns it back on after the footer stops, and it is
        /// paused and dragged along with the other two rolls during a touch.
        /// </summary>
        private CreditRollBehavior creditRollBehavior;
        /// <summary>
        /// Rolls the logo after a Delay of 880, and its BeginToMove event is what enables touch
        /// scrolling.
        /// </summary>
        private CreditRollBehavior logoCreditRollBehavior;
        /// <summary>
        /// Rolls the footer down to a MinY of 400, and reaching it raises MinReached, which ends
        /// touch scrolling.
        /// </summary>
        private CreditRollBehavior footerCreditRollBehavior;
        /// <summary>
        /// Starts inactive so the credits cannot be dragged before the logo begins to roll.
        /// </summary>
        private TouchGestures touchGestures;
        private FadeBehavior fadeBehavior;

        protected override void CreateScene()
        {
            base.CreateScene();

            // Clearing only the depth buffer keeps the color already on screen, so the scene
            // underneath stays visible behind this one.
            this.ClearFlags = ClearFlags.Depth;
            this.fadeBehavior = new FadeBehavior(TimeSpan.FromSeconds(0.3f));
			this.blackPanel.AddComponent(this.fadeBehavior);
			// The black panel starts fully transparent, and Start runs this fade behavior's
			// fade-in task, which lasts 0.3 seconds.
			this.blackPanel.FindComponent<Transform2D>().Opacity = 0;

			var filepath = "Content/Assets/Common/credits.json";
            CreditInfo credits = null;
			// The JSON is read as UTF-8 from content storage and deserialized with the model's own
			// contract resolver, and the three readers are disposed in reverse order when the
			// block ends.
			using (Stream locationFileStream = WaveServices.Storage.OpenContentFile(filepath))
			using (StreamReader locationStreamReader = new StreamReader(locationFileStream, Encoding.UTF8))
			using (JsonTextReader locationJsonReader = new JsonTextReader(locationStreamReader))
			{
				var locationSettings = new JsonSerializerSettings { ContractResolver = new DBMGameModel.InternalJsonContractResolver() };
				var serializer = JsonSerializer.CreateDefault(locationSettings);
				credits = serializer.Deserialize<CreditInfo>(locationJsonReader);
			}

            // If the path names no Gradients member, TryParse leaves logo at the enum's default
            // value, and that default sprite is used.
            Enum.TryParse(credits.Logo.Path, out Gradients logo);

            this.logoCreditRollBehavior = new CreditRollBehavior { Delay = 880f };
			// The logo is centered horizontally at Y 170, and TouchGestures_TouchMoved compares
			// its current Y against 150 to tell whether the credits have moved away from the
			// start.
			var logoEntity = new Entity()
				.AddComponent(new Transform2D()
				{
					Position = new Vector2(WaveServices.ViewportManager.VirtualWidth / 2, 170),
					Origin = Vector2.Center,
                })
				.AddComponent(new SpriteAtlasEnum(logo))
				.AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.PointClamp))
				.AddComponent(this.logoCreditRollBehavior);


            EntityManager.Add(logoEntity);

            // The body entity starts 100 units below the bottom of the virtual screen, so its
            // children enter from below, and every child is placed relative to it.
            this.creditRollBehavior = new CreditRollBehavior();
			var creditsRoll = new Entity()
				.AddComponent(new Transform2D()
				{
					Position = new Vector2(0, WaveServices.ViewportManager.VirtualHeight + 100),
					Origin = Vector2.Center,
				})
				.AddComponent(this.creditRollBehavior);

			// The font sizes also serve as line heights: each body line advances the running Y by
			// 40 and each heading by 80.
			var bodyFontSize = 40;
			var h1FontSize = 80;
			var width = 1090;
			// Running Y within the roll. Every Add method returns it advanced past what it placed,
			// and the next call continues from there.
			var currentPosition = Vector2.Zero;
			var middle = WaveServices.ViewportManager.VirtualWidth / 2;

			this.EntityManager.Add(creditsRoll);
            // Within one element the separator image comes first, then the heading, then the
            // paragraphs, each starting where the previous one ended.
            foreach (var element in credits.Element)
            {
                if (element.SeparatorImg != null)
                {
                    currentPosition = this.AddSeparatorImg(creditsRoll, currentPosition, middle, element);
                }
                if (element.H1 != null)
                {
                    currentPosition = this.AddH1(creditsRoll, h1FontSize, currentPosition, width, element);
                }
                if(element.Paragraph != null)
                {
                    currentPosition = this.AddParagraph(creditsRoll, bodyFontSize, currentPosition, width, middle, element);
                }
            }

			this.footerCreditRollBehavior = new CreditRollBehavior { MinY = 400f };
			// The footer is its own roll at a fixed Y of 4620, so its position does not depend on
			// how long the body turned out to be.
			var footerRoll = new Entity()
				.AddComponent(new Transform2D()
				{
					Position = new Vector2(0, 4620),
					Origin = Vector2.Center,
				})
				.AddComponent(footerCreditRollBehavior);

			this.EntityManager.Add(footerRoll);

			// Add footer
			currentPosition = this.AddFooter(credits, bodyFontSize, Vector2.Zero, width, middle, footerRoll);

			this.touchGestures = new TouchGestures { IsActive = false };
			// The touch area is a square with side VirtualWidth, anchored at the origin.
			var circleCollider = new Entity()
				.AddComponent(new Transform2D
				{
					Rectangle = new RectangleF(0, 0, WaveServices.ViewportManager.VirtualWidth, WaveServices.ViewportManager.VirtualWidth)
				})
				.AddComponent(new RectangleCollider2D())
				.AddComponent(this.touchGestures);

			EntityManager.Add(circleCollider);

            // Touch is enabled when the logo starts rolling. When the footer reaches its MinY,
            // touch is disabled and the body roll resumes.
            this.logoCreditRollBehavior.BeginToMove += this.BeginMove;
            this.footerCreditRollBehavior.MinReached += this.EndMove;

            this.touchGestures.TouchPressed += this.TouchGestures_TouchPressed;
            this.touchGestures.TouchReleased += this.TouchGestures_TouchReleased;
            this.touchGestures.TouchMoved += this.TouchGestures_TouchMoved;

            var backButton = ControlsFactory.CreateEmptyBackButton(80, 70);
			backButton.ButtonTap += (o, e) =>
			{
				this.CloseScene();
			};
			EntityManager.Add(backButton);
		}

		/// <summary>
		/// Runs when the footer reaches MinY. It stops drag handling and switches the body roll
		/// back on, even if a press had paused it.
		/// </summary>
		private void EndMove(object sender, EventArgs e)
		{
		    this.touchGestures.IsActive = false;
		    this.creditRollBehavior.IsActive = true;
		}

		/// <summary>
		/// Negates the vertical drag and applies the same delta to all three rolls so they stay
		/// aligned. A downward drag gives a negative delta, which is only applied once the logo has
		/// risen above Y 150. For example, a 12-unit downward drag gives deltaY -12 and is ignored
		/// while the logo is still at 160. This keeps the credits from being pulled back much past
		/// their start.
		/// </summary>
		private void TouchGestures_TouchMoved(object sender, GestureEventArgs e)
		{
		    var deltaY = e.GestureSample.DeltaTranslation.Y * -1f;
		    if (this.logoCreditRollBehavior.Transform2D.Y < 150 || deltaY > 0)
		    {
		        this.creditRollBehavior.Move(deltaY);
		        this.logoCreditRollBehavior.Move(deltaY);
		        this.footerCreditRollBehavior.Move(deltaY);
		    }
		}

		/// <summary>
		/// Lifting the finger makes all three rolls active again so automatic rolling continues.
		/// </summary>
		private void TouchGestures_TouchReleased(object sender, GestureEventArgs e)
		{
		    this.creditRollBehavior.IsActive = true;
		    this.logoCreditRollBehavior.IsActive = true;
		    this.footerCreditRollBehavior.IsActive = true;
		}

		/// <summary>
		/// Deactivating all three rolls on press leaves their movement to TouchGestures_TouchMoved
		/// alone while the finger is down.
		/// </summary>
		private void TouchGestures_TouchPressed(object sender, GestureEventArgs e)
		{
		    this.logoCreditRollBehavior.IsActive = false;
		    this.creditRollBehavior.IsActive = false;
		    this.footerCreditRollBehavior.IsActive = false;
		}

		/// <summary>
		/// Raised by the logo roll when it starts moving, and only from then can the credits be
		/// dragged.
		/// </summary>
		private void BeginMove(object sender, EventArgs e)
		{
		    this.touchGestures.IsActive = true;
		}

		/// <summary>
		/// Places an uppercase, centered, wrapping heading 600 wide and shifted 290 right of the
		/// running X. It then advances Y by h1YOffset, which receives the heading size of 80.
		/// Headings longer than 40 characters get half as much again to leave room for wrapping, so
		/// a 45-character heading advances 80 + 40 = 120.
		/// </summary>
		private Vector2 AddH1(Entity creditsRoll, int h1YOffset, Vector2 currentPosition, float width, CreditElementInfo element)
		{
			TextDrawableBlock h1TextBlock = ControlsFactory.CreateArcadepixTB(currentPosition.X + 290f, currentPosition.Y, CustomColors.White, null, 1.4f);
			h1TextBlock.HorizontalAlignment = HorizontalAlignment.Stretch;
			h1TextBlock.TextWrapping = true;
			h1TextBlock.Text = element.H1.ToUpperInvariant();
			h1TextBlock.Width = 600f;
            h1TextBlock.LineSpacing = 8;
            h1TextBlock.HorizontalAlignment = HorizontalAlignment.Stretch;
			h1TextBlock.TextAlignment = WaveEngine.Components.UI.TextAlignment.Center;

			currentPosition += new Vector2(0, h1YOffset);
            if(element.H1.Length > 40)
            {
                currentPosition += new Vector2(0, h1YOffset / 2);
            }
			creditsRoll.AddChild(h1TextBlock.Entity);
			return currentPosition;
		}

		/// <summary>
		/// Parses the path into an InGameGUI sprite, or the enum default if it does not match. The
		/// sprite is centered 10 left of the screen middle and halfway down its own Height, then Y
		/// advances by the full Height. So a 60-high separator is centered 30 below the running Y
		/// and moves Y down by 60.
		/// </summary>
		private Vector2 AddSeparatorImg(Entity creditsRoll, Vector2 currentPosition, float middle, CreditElementInfo element)
		{
            System.Enum.TryParse(element.SeparatorImg.Path, out InGameGUI imgPageItem);
			var credirEntity = new Entity()
			.AddComponent(new Transform2D()
			{
				LocalPosition = currentPosition + new Vector2(middle - 10, (element.SeparatorImg.Height / 2)),
				Origin = Vector2.Center
			})
			.AddComponent(new SpriteAtlasEnum(imgPageItem))
			.AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.PointClamp));

			currentPosition += new Vector2(0, element.SeparatorImg.Height);
			creditsRoll.AddChild(credirEntity);
			return currentPosition;
		}

		/// <summary>
		/// Builds the footer under the footer roll from its optional H2 and then its optional
		/// image. The image is shifted left of the middle by half its Width. A named Shadow sprite
		/// is attached as the image's child with a default local position and LocalDrawOrder 0.1,
		/// so it sits on the image's center and moves with it.
		/// </summary>
		private Vector2 AddFooter(CreditInfo credits, int yOffset, Vector2 currentPosition, float width, float middle, Entity footerRoll)
		{
			if (credits.Footer.H2 != null)
			{
				TextDrawableBlock node3BodyTextBlock = ControlsFactory.CreateArcadepixTB(currentPosition.X, currentPosition.Y, CustomColors.PistachioColor, null, 1.3f);
				node3BodyTextBlock.TextAlignment = WaveEngine.Components.UI.TextAlignment.Center;
				node3BodyTextBlock.Text = credits.Footer.H2.ToUpperInvariant();
				node3BodyTextBlock.Width = width;

				node3BodyTextBlock.HorizontalAlignment = HorizontalAlignment.Stretch;
				node3BodyTextBlock.TextAlignment = WaveEngine.Components.UI.TextAlignment.Center;

				currentPosition += new Vector2(0, yOffset);
				footerRoll.AddChild(node3BodyTextBlock.Entity);
			}

			if (credits.Footer.Img != null)
			{
                Enum.TryParse(credits.Footer.Img.Path, out DBM.Resources.Atlas.Common imgPageItem);
				var entity = new Entity()
					.AddComponent(new Transform2D()
					{
						LocalPosition = currentPosition + new Vector2(middle - credits.Footer.Img.Width/2, credits.Footer.Img.Height / 2),
						Origin = Vector2.Center
					})
					.AddComponent(new SpriteAtlasEnum(imgPageItem))
                    .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.PointClamp));

				currentPosition += new Vector2(0, credits.Footer.Img.Height);
				footerRoll.AddChild(entity);
                if(credits.Footer.Img.Shadow !=null)
                {
                    Enum.TryParse(credits.Footer.Img.Shadow, out DBM.Resources.Atlas.Common shadow);
                    var entity2 = new Entity()
                        .AddComponent(new Transform2D()
                        {
                            Origin = Vector2.Center,
                            LocalDrawOrder = 0.1f
                        })
                        .AddComponent(new SpriteAtlasEnum(shadow))
                        .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.PointClamp));
                    entity.AddChild(entity2);
                }
			}
			return currentPosition;
		}

		/// <summary>
		/// Lays out each paragraph as an optional pistachio H2, then one white line per name, then
		/// an optional centered image with an optional shadow child. Y advances by yOffset per text
		/// line and by Height per image. One more yOffset is added after all paragraphs as a gap,
		/// so a paragraph with an H2 and three names at size 40 advances 4 × 40 = 160 plus 40,
		/// giving 200.
		/// </summary>
		private Vector2 AddParagraph(Entity creditsRoll, int yOffset, Vector2 currentPosition, float width, float middle, CreditElementInfo element)
		{
			foreach (var para in element.Paragraph)
			{
                if(para.H2 != null)
                {
                    TextDrawableBlock node3BodyTextBlock = ControlsFactory.CreateArcadepixTB(currentPosition.X, currentPosition.Y, CustomColors.PistachioColor, null, 1.3f);
                    node3BodyTextBlock.TextAlignment = WaveEngine.Components.UI.TextAlignment.Center;
                    node3BodyTextBlock.Text = para.H2.ToUpperInvariant();
                    node3BodyTextBlock.Width = width;

                    node3BodyTextBlock.HorizontalAlignment = HorizontalAlignment.Stretch;
                    node3BodyTextBlock.TextAlignment = WaveEngine.Components.UI.TextAlignment.Center;

                    currentPosition += new Vector2(0, yOffset);
                    creditsRoll.AddChild(node3BodyTextBlock.Entity);
                }
                if(para.Names != null)
                {
				    foreach (var item in para.Names)
				    {
					    TextDrawableBlock node3BodyTextBlock = ControlsFactory.CreateArcadepixTB(currentPosition.X, currentPosition.Y, CustomColors.White, null, 1.3f);

					    node3BodyTextBlock.Text = item.ToUpperInvariant();
					    node3BodyTextBlock.Width = width;
					    node3BodyTextBlock.HorizontalAlignment = HorizontalAlignment.Stretch;
					    node3BodyTextBlock.TextAlignment = WaveEngine.Components.UI.TextAlignment.Center;

					    currentPosition += new Vector2(0, yOffset);

					    creditsRoll.AddChild(node3BodyTextBlock.Entity);
				    }
                }
                if(para.Img!=null)
                {
					Enum.TryParse(para.Img.Path, out DBM.Resources.Atlas.Common imgPageItem);
                    var entity = new Entity()
					.AddComponent(new Transform2D()
					{
						LocalPosition = currentPosition + new Vector2(middle, para.Img.Height / 2),
						Origin = Vector2.Center
					})
					.AddComponent(new SpriteAtlasEnum(imgPageItem))
					.AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.PointClamp));

				    currentPosition += new Vector2(0, para.Img.Height);
				    creditsRoll.AddChild(entity);
                    if(para.Img.Shadow != null)
                    {
                        Enum.TryParse(para.Img.Shadow, out DBM.Resources.Atlas.Common shadow);
                        var entity2 = new Entity()
                            .AddComponent(new Transform2D()
                            {
                                Origin = Vector2.Center,
                                LocalDrawOrder = 0.1f
                            })
                            .AddComponent(new SpriteAtlasEnum(shadow))
                            .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.PointClamp));
                        entity.AddChild(entity2);
                    }
                }
			}
            currentPosition += new Vector2(0, yOffset);
			return currentPosition;
		}

		/// <summary>
		/// Detaches the logo and touch handlers attached in CreateScene before the base disposal
		/// runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
		    this.logoCreditRollBehavior.BeginToMove -= this.BeginMove;

		    this.touchGestures.TouchPressed -= this.TouchGestures_TouchPressed;
		    this.touchGestures.TouchReleased -= this.TouchGestures_TouchReleased;
		    this.touchGestures.TouchMoved -= this.TouchGestures_TouchMoved;

		    base.Dispose(disposing);
		}

		/// <summary>
		/// The fade-in starts only once the scene starts, after CreateScene has set the panel's
		/// opacity to 0.
		/// </summary>
		protected override void Start()
        {
			base.Start();
			this.fadeBehavior.CreateFadeInTask().Run();
		}
	}
}
