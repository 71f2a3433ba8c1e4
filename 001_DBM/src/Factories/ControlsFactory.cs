using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Adapter;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components;
using WaveEngine.Extensions;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Sound;
using WaveEngine.Framework.Services;
using WaveEngine.Framework.UI;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Components.UI;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using WaveEngine.Framework.Managers;

using DBM.Services;
using DBM.Common.Layers;
using DBM.Common.Entities;
using DBM.Common.Components;
using DBM.Scenes;
using DBM.Resources;

using static DBM.Resources.Atlas;
using DBMGameProject.Storage;
using System.Xml.Serialization;
using DBM;
using StopWatchService = DBM.Services.StopWatchService;
using DBM.Scenes.GamePlay.Entities;
using DBMGameModel.Logic;
using DBMGameModel.Info;
using DBM.Scenes.MainMenu.Components;

namespace DBM.Factories
{
    /// <summary>
    /// Class that does all the job of creating the different entities that are used in the application.
    /// </summary>
    public static class ControlsFactory
    {
        /// <summary>
        /// Shared by every panel from CreateColorPanel: a 1×1 texture built and uploaded once in
        /// the static constructor, then stretched and tinted per panel so no per-panel texture is
        /// ever allocated.
        /// </summary>
        static Texture2D whitePixel;
        static AudioService audioService;

        /// <summary>
        /// Runs once, on the first access to any ControlsFactory member, so that first access must
        /// come after the AudioService and the graphics device are available in WaveServices;
        /// otherwise the service lookup or the texture upload happens too early.
        /// </summary>
        static ControlsFactory()
        {
            audioService = WaveServices.GetService<AudioService>();

            // Builds one mip level holding a single four-byte texel; CreateColorPanel later
            // colours it through the sprite's TintColor rather than through this data.
            whitePixel = new Texture2D
            {
                Width = 1,
                Height = 1,
                Levels = 1,
                Data = new byte[][][]
                {
                    new byte[][]
                    {
                        new byte[] { 255, 255, 255, 255 }
                    }
                }
            };

            // The texture has to be on the graphics device before any Sprite renders it, which is
            // why the upload happens here, before any panel can be created.
            WaveServices.GraphicsDevice.Textures.UploadTexture(whitePixel);
        }

        /// <summary>
        /// Creates a new TextBlock following Arcadepix font.
        /// </summary>
        /// <param name="x">X coordinate.</param>
        /// <param name="y">Y coordinate.</param>
        /// <param name="layerType">Layer for the TextBlock.</param>    
        /// <param name="scale">Scale for the TextBlock. Default: 1.</param>
        /// <param name="localDrawOrder">Default: -0.01f</param>
        /// <returns>The created TextBlock.</returns>
        public static TextDrawableBlock CreateArcadepixTB(float x, float y, Type layerType,
            float scale = 1, float localDrawOrder = -0.01f, bool isGoldColor = false)
        {
            // The gold flag only picks between two fixed colours; every other setting is passed
            // straight on to CreateTB.
            Color color = isGoldColor ? CustomColors.GoldColor : CustomColors.White;
            return CreateTB(x, y, layerType, Fonts.arcadepix, color, scale, localDrawOrder);
        }

        /// <summary>
        /// Arcadepix Text Block for the HasPlayedText
        /// </summary>
        public static TextDrawableBlock CreateArcadepixTBForHasPlayedText(float x, float y, BubbleEntity.BubbleTypes bubbleType)
        {
            // Uses the Type-layer overload with a 0.8 scale; the x given here can be replaced
            // later by SetHasPlayedText, which moves the block for item bubbles.
            var hasPlayedText = CreateArcadepixTB(x, y, CustomLayers.SidePanelLayer, scale: 0.8f, localDrawOrder: -0.1f);
            hasPlayedText.TextAlignment = WaveEngine.Components.UI.TextAlignment.Center;
            hasPlayedText.Width = 230;
            hasPlayedText.Height = 126;
            // Together with the fixed 230×126 box, wrapping keeps the sentence inside the side
            // panel area instead of running on as one line.
            hasPlayedText.TextWrapping = true;
            // Must run after the block is created, because it can overwrite the LocalX set by
            // CreateArcadepixTB as well as set the text.
            SetHasPlayedText(hasPlayedText, bubbleType);
            return hasPlayedText;
        }

        /// <summary>
        /// Arcadepix Text Block for the TextType
        /// </summary>
        public static TextDrawableBlock CreateArcadepixTBForTextType(float x, float y, BubbleEntity.BubbleTypes bubbleType)
        {
            // Same box as the played-text block but at full scale and in gold, so the type word
            // stands out under the sentence.
            var textType = CreateArcadepixTB(x, y, CustomLayers.SidePanelLayer, localDrawOrder: -0.1f, isGoldColor: true);
            textType.TextAlignment = WaveEngine.Components.UI.TextAlignment.Center;
            textType.Width = 230;
            textType.Height = 126;
            textType.TextWrapping = true;
            // An unrecognised or non-playing bubble type gets an empty string here, so the block
            // exists but shows nothing.
            textType.Text = GetTextType(bubbleType);
            return textType;
        }

        /// <summary>
        /// Creates a new TextBlock following FourTwelveFourBlock font.
        /// </summary>
        /// <param name="x">X coordinate.</param>
        /// <param name="y">Y coordinate.</param>
        /// <param name="layerType">Layer for the TextBlock.</param>    
        /// <param name="scale">Scale for the TextBlock. Default: 1.</param>
        /// <param name="localDrawOrder">Default: 0.49f</param>
        /// <returns>The created TextBlock.</returns>
        public static TextDrawableBlock Create04b03TB(float x, float y, Type layerType,
            float scale = 1, float localDrawOrder = 0.49f, bool isGoldColor = false)
        {
            Color color = isGoldColor ? CustomColors.GoldColor : CustomColors.White;
            return CreateTB(x, y, layerType, Fonts.f04b03, color, scale, localDrawOrder);
        }

        /// <summary>
        /// Creates a new TextBlock following Bookman_Old_Style font.
        /// </summary>
        /// <param name="x">X coordinate.</param>
        /// <param name="y">Y coordinate.</param>
        /// <param name="layerType">Layer for the TextBlock.</param>    
        /// <param name="scale">Scale for the TextBlock. Default: 1.</param>
        /// <param name="localDrawOrder">Default: -0.01f</param>
        /// <returns>The created TextBlock.</returns>
        public static TextDrawableBlock CreateBookmanOldStyleTB(float x, float y, Type layerType,
            float scale = 1, float localDrawOrder = -0.01f, bool isGoldColor = false)
        {
            Color color = isGoldColor ? CustomColors.GoldColor : CustomColors.White;
            return CreateTB(x, y, layerType, Fonts.bookman_old_style, color, scale, localDrawOrder);
        }

        /// <summary>
        /// Creates a new TextBlock following Arcadepix font.
        /// </summary>
        /// <param name="x">X coordinate.</param>
        /// <param name="y">Y coordinate.</param>
        /// <param name="color">font color.</param>
        /// <param name="layerType">Layer for the TextBlock.</param>    
        /// <param name="scale">Scale for the TextBlock. Default: 1.</param>
        /// <param name="localDrawOrder">Default: -0.1f.</param>
        /// <param name="withShadow">Default: false.</param>
        /// <returns>The created TextBlock.</returns>
        public static TextDrawableBlock CreateArcadepixTB(float x, float y, Color color, Type layerType = null,
            float scale = 1, float localDrawOrder = -0.1f, bool withShadow = false)
        {
            // A null layer falls back to BackAlphaLayer, which lets callers pass only a position
            // and a colour.
            if (layerType == null)
            {
                layerType = CustomLayers.BackAlphaLayer;
            }

            var uiText = CreateTB(x, y, layerType, Fonts.arcadepix, color, scale, localDrawOrder);

            // The shadow is a second black copy of the block with no text set here; callers have
            // to set the shadow's text themselves.
            if (withShadow)
            {
                // The shadow is made a child below, so (0, 2) is an offset from the main text
                // rather than from the screen, and its draw order is 0.1 away from the text so the
                // two never share a draw order.
                var uiTextShadow = CreateTB(0, 2, layerType, Fonts.arcadepix, Color.Black, scale, localDrawOrder + 0.1f);

                // Parenting the shadow makes it follow every move, scale and removal of the main
                // text entity.
                uiText.Entity.AddChild(uiTextShadow.Entity);
            }

            return uiText;
        }

        /// <summary>
        /// Creates a new TextBlock following Arcadepix2 font.
        /// </summary>
        /// <param name="x">X coordinate.</param>
        /// <param name="y">Y coordinate.</param>
        /// <param name="color">font color.</param>    
        /// <param name="scale">Scale for the TextBlock. Default: 1.</param>
        /// <param name="localDrawOrder">Default: -0.1f.</param>
        /// <returns>The created TextBlock.</returns>
        public static TextDrawableBlock CreateArcadepix2TB(float x, float y, Color color,
            float scale = 1, float localDrawOrder = -0.1f)
        {
            return CreateTB(x, y, CustomLayers.BackAlphaLayer, Fonts.arcadepix2, color, scale, localDrawOrder);
        }

        /// <summary>
        /// Every text factory in this class ends here: it builds the block, then sets the font,
        /// colour and all transform values in one place.
        /// </summary>
        public static TextDrawableBlock CreateTB(float x, float y, Type layerType, Fonts fontType, Color foreground, float scale = 1, float localDrawOrder = -0.01f)
        {
            // A new GUID is appended to the name on each call, so no two blocks created here share
            // a name, even with identical settings.
            var uiText = new TextDrawableBlock(
                name: "TextBlock_" + Guid.NewGuid(),
                layerType: layerType)
            {
                FontPath = WaveEngine.Extensions.Resources.ResourceManager.GetResourcePath(fontType),
                Foreground = foreground
            };

            // The Transform2D is read back from the block's entity after it is built, then its
            // local position, uniform scale and draw order are set.
            var transform = uiText.Entity.FindComponent<Transform2D>();
            transform.LocalX = x;
            transform.LocalY = y;
            transform.LocalScale = new Vector2(scale, scale);
            transform.LocalDrawOrder = localDrawOrder;

            return uiText;
        }

        /// <summary>
        /// Creates a color panel with the given color and opacity.
        /// </summary>
        /// <param name="localX">X coordiante.</param>
        /// <param name="localY">Y coordinate.</param>
        /// <param name="width">Sprite's width.</param>
        /// <param name="height">Sprite's height.</param>
        /// <param name="color">Sprite's color.</param>
        /// <param name="layerType">Sprite's layer.</param>
        /// <param name="opacity">Sprite's opacity.</param>
        /// <param name="localDrawOrder">Sprite's draw order.</param>
        /// <returns>An entity containing a sprite with the given settings.</returns>
        public static Entity CreateColorPanel(float localX, float localY, float width, float height, Color color, Type layerType, float opacity = 1.0f, float localDrawOrder = 0.0f)
        {
            // Both entities share this width×height rectangle, so the parent reports the panel's
            // size while the child draws it.
            var rect = new RectangleF(0, 0, width, height);
            // Only R, G and B come from the given colour, rescaled from 0–255 to 0–1; its alpha is
            // dropped and replaced by opacity, so Color.Black with opacity 0.7 gives a black panel
            // at 70 %.
            var panelColor = new Color(color.R / 255f, color.G / 255f, color.B / 255f, opacity);
            // The parent holds only the position and draw order. Callers move or layer this outer
            // entity without touching the stretched child below.
            Entity result = new Entity()
                .AddComponent(new Transform2D
                {
                    LocalX = localX,
                    LocalY = localY,
                    LocalDrawOrder = localDrawOrder,
                    Rectangle = rect
                });

            // The child scales the 1×1 texture by width and height. For example, width 200 and
            // height 50 give LocalXScale 200 and LocalYScale 50, so the single texel covers a
            // 200×50 area.
            Entity child = new Entity()
                .AddComponent(new Transform2D()
                {
                    LocalXScale = width,
                    LocalYScale = height,
                    Rectangle = rect
                })
                .AddComponent(new Sprite(whitePixel)
                {
                    TintColor = panelColor
                })
                .AddComponent(new SpriteRenderer(layerType, WaveEngine.Common.Graphics.AddressMode.LinearClamp));

            // AddChild returns the parent, so the caller receives the outer entity with the sprite
            // already attached beneath it.
            return result.AddChild(child);
        }

        /// <summary>
        /// Creates a widescreen back gradient panel with a given opacity.
        /// </summary>
        /// <param name="layerType">Sprite's layer.</param>
        /// <param name="opacity">Sprite's opacity.</param>
        /// <param name="localDrawOrder">Sprite's draw order.</param>
        /// <returns>An entity containing a sprite with the given settings.</returns>
        public static Entity CreateBlackBack(Type layerType, float opacity = 0.7f, float localDrawOrder = 5.0f)
        {
            // Starts as a 1×1 panel at the origin; its final extent depends on the StretchBehavior
            // added to the root next.
            var result = CreateColorPanel(0, 0, 1, 1, Color.Black, layerType, opacity, localDrawOrder);
            result.AddComponent(new StretchBehavior());
            return result;
        }

        /// <summary>
        /// Creates a widescreen back gradient panel with a given opacity.
        /// </summary>
        /// <param name="opacity">Sprite's opacity.</param>
        /// <param name="localDrawOrder">Sprite's draw order.</param>
        /// <returns>An entity containing a sprite with the given settings.</returns>
        public static Entity CreateBlackBack(float opacity = 0.7f, float localDrawOrder = 5.0f)
        {
            // Convenience overload that only fixes the layer to BackAlphaLayer; opacity and draw
            // order pass through unchanged.
            var result = CreateBlackBack(CustomLayers.BackAlphaLayer, opacity, localDrawOrder);
            return result;
        }

        /// <summary>
        /// Creates an winner back panel entity
        /// </summary>
        public static Entity CreateWinnerBackPanel()
        {
            // Centred horizontally and placed at 20 % of the virtual height. For example, a
            // virtual height of 1000 puts its centre at Y = 200. Only the X axis is scaled, by
            // 1.82.
            return new Entity()
                .AddComponent(new Transform2D()
                {
                    Origin = Vector2.Center,
                    LocalX = WaveServices.ViewportManager.VirtualWidth * 0.5f,
                    LocalY = WaveServices.ViewportManager.VirtualHeight * 0.2f,
                    LocalXScale = 1.82f,
                    LocalDrawOrder = 3f
                })
                .AddComponent(new SpriteAtlasEnum(Gradients.winner_bg))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, WaveEngine.Common.Graphics.AddressMode.LinearClamp));
        }

        /// <summary>
        /// Creates a Back panel entity
        /// </summary>
        public static Entity CreateBackPanel()
        {
            // Same sprite, scale and layer as CreateWinnerBackPanel; the only difference is the
            // vertical centre, at 45 % of the virtual height instead of 20 %.
            return new Entity()
                .AddComponent(new Transform2D()
                {
                    Origin = Vector2.Center,
                    LocalX = WaveServices.ViewportManager.VirtualWidth * 0.5f,
                    LocalY = WaveServices.ViewportManager.VirtualHeight * 0.45f,
                    LocalXScale = 1.82f,
                    LocalDrawOrder = 3f
                })
                .AddComponent(new SpriteAtlasEnum(Gradients.winner_bg))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, WaveEngine.Common.Graphics.AddressMode.LinearClamp));
        }

        /// <summary>
        /// Its position comes only from the EdgeAlignmentComponent, which anchors it to the top
        /// centre; the Transform2D sets just the draw order.
        /// </summary>
        public static Entity CreateInGameTopBar()
        {
            var topBar = new Entity()
                .AddComponent(new Transform2D() { DrawOrder = -0.01f })
                .AddComponent(new SpriteAtlasEnum(InGameGUI.bg_top))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, WaveEngine.Common.Graphics.AddressMode.LinearClamp));

            // Added after the entity is built, but before the caller gets it, so the bar arrives
            // already aligned.
            topBar.AddComponent(new EdgeAlignmentComponent()
            {
                VerticalAlignment = VerticalAlignment.Top,              
                HorizontalAlignment = HorizontalAlignment.Center
            });

            return topBar;
        }

        /// <summary>
        /// Mirrors the top bar but is anchored to the bottom centre and drawn on BackgroundLayer
        /// instead of BackAlphaLayer.
        /// </summary>
        public static Entity CreateInGameBottomBar()
        {
            var bottomBar = new Entity()
                .AddComponent(new Transform2D() { DrawOrder = -0.01f })
                .AddComponent(new SpriteAtlasEnum(InGameGUI.bg_bottom))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackgroundLayer, WaveEngine.Common.Graphics.AddressMode.LinearClamp));

            bottomBar.AddComponent(new EdgeAlignmentComponent()
            {
                VerticalAlignment = VerticalAlignment.Bottom,
                HorizontalAlignment = HorizontalAlignment.Center,
            });

            return bottomBar;
        }

        /// <summary>
        /// create a vertical line in the game to be used as a border in the corners
        /// </summary>
        /// <param name="alignment">the margin applies with HorizontalAlignment.Left or HorizontalAlignment.Right</param>
        public static Entity CreateInGameVerticalLine(HorizontalAlignment alignment, Type layerType = null,
            float margin = 0, float localDrawOrder = 0.0005f)
        {
            // A null layer falls back to BackAlphaLayer, the same default as the Color overload of
            // CreateArcadepixTB.
            layerType = (layerType == null) ? CustomLayers.BackAlphaLayer : layerType;
            // The margin goes only on the side matching the alignment. For example, Right with
            // margin 12 gives Thickness(0, 0, 12, 0). Any other alignment, such as Stretch from
            // CreateInGameHorizontalLine, gives a zero margin.
            var verticalMargin = new Thickness(
                (alignment == HorizontalAlignment.Left) ? margin : 0,
                0,
                (alignment == HorizontalAlignment.Right) ? margin : 0,
                0
            );
            var verticalLine = new Entity()
                .AddComponent(new Transform2D() { LocalDrawOrder = localDrawOrder })
                .AddComponent(new SpriteAtlasEnum(InGameGUI.vertical_line))
                .AddComponent(new SpriteAtlasRenderer(layerType, WaveEngine.Common.Graphics.AddressMode.LinearClamp));

            // No vertical alignment is set here; CreateInGameHorizontalLine sets one on this same
            // component after the line is built.
            verticalLine.AddComponent(new EdgeAlignmentComponent()
            {
                HorizontalAlignment = alignment,
                Margin = verticalMargin
            });

            return verticalLine;
        }

        /// <summary>
        /// create a horizontal line using the vertical line as a base
        /// </summary>
        /// <param name="alignment">must be VerticalAlignment.Top or VerticalAlignment.Bottom</param>
        public static Entity CreateInGameHorizontalLine(VerticalAlignment alignment, Type layerType = null,
            float margin = 0, float localDrawOrder = 0.4f, float lineThickness = 1f)
        {
            // Like the vertical case, the margin lands only on the edge that matches the
            // alignment: Top fills the top slot and Bottom the bottom slot. Any other alignment
            // leaves all four sides at zero.
            var horizontalMargin = new Thickness(
                0,
                (alignment == VerticalAlignment.Top) ? margin : 0,
                0,
                (alignment == VerticalAlignment.Bottom) ? margin : 0
            );
            // Reuses the vertical sprite with Stretch alignment and the default margin; the margin
            // passed to this method is applied later, through horizontalMargin.
            var horizontalLine = CreateInGameVerticalLine(HorizontalAlignment.Stretch, layerType);

            var transform2D = horizontalLine.FindComponent<Transform2D>();
            var edgeAlignment = horizontalLine.FindComponent<EdgeAlignmentComponent>();

            // A quarter turn clockwise-negative lays the vertical sprite on its side. From then on
            // its local Y scale controls the line's length and its local X scale controls its
            // thickness.
            transform2D.LocalRotation = WaveEngine.Common.Math.MathHelper.PiOver2 * -1;
            transform2D.LocalDrawOrder = localDrawOrder; //bg under vertical lines
            // Lengthens the rotated line by a factor of 1.777, while the lineThickness argument
            // (default 1) sets how thick it is drawn.
            transform2D.LocalYScale = 1.777f;
            transform2D.LocalXScale = lineThickness;

            // The rotated line is re-aligned to the top or bottom edge here, replacing the
            // settings copied from the vertical line.
            edgeAlignment.VerticalAlignment = alignment;
            edgeAlignment.Margin = horizontalMargin;

            return horizontalLine;
        }

        public static ButtonBaseEntity CreateInGameOptionsButton()
        {
            // Its position of (0, 43) is taken together with the right alignment and margin below.
            // StayPressed false lets the button return to its released image after a tap.
            var pauseButton = new ButtonBaseEntity(new Vector2(0, 43), CustomLayers.SidePanelLayer,
                InGameGUI.bt_options, InGameGUI.bt_options_pressed,
                    localDrawOrder: -0.0007f, hideAtStartaup: false)
            {
                StayPressed = false
            };

            // Anchors the button to the right edge, keeping a 105-unit gap from it.
            pauseButton.Entity.AddComponent(new EdgeAlignmentComponent()
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 0, 105, 0),
            });

            return pauseButton;
        }

        public static Entity CreateTutorialTopBar()
        {
            Entity topBar = new Entity()
                .AddComponent(new Transform2D())
                .AddComponent(new SpriteAtlasEnum(TutorialGUI.top))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, WaveEngine.Common.Graphics.AddressMode.LinearClamp));

            topBar.AddComponent(new EdgeAlignmentComponent()
            {
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Center
            });

            return topBar;
        }

        /// <summary>
        /// Unlike CreateEmptyBackButton, this button arrives with its tap handler already attached:
        /// each tap pops the current screen context.
        /// </summary>
        public static ButtonBaseEntity CreateBackButton(float x = 80, float y = 70)
        {
            // With three float arguments, this call resolves to the float overload, which places
            // the button on BackAlphaLayer.
            ButtonBaseEntity backButton = CreateEmptyBackButton(x, y, -0.1f);
            backButton.StayPressed = false;
            backButton.ButtonTap += (o, e) =>
            {
                // Any extra handler a caller adds runs alongside this pop, so it shouldn't also
                // pop the screen.
                WaveServices.ScreenContextManager.Pop(true);
            };
            return backButton;
        }

        /// <summary>
        /// No tap handler is attached here, so callers must add their own ButtonTap. The x and y
        /// values become top and left margins from the top-left corner.
        /// </summary>
        public static ButtonBaseEntity CreateEmptyBackButton(Type layerType, float x = 80, float y = 70, float localDrawOrder = -0.1f)
        {
            var backButton = CreatePressedButton(layerType, Atlas.Common.back_bt, Atlas.Common.back_bt_pressed, Audio.Sfx.ui_button_goback, false);
            // Replaces the −0.01 draw order that CreatePressedButton sets, so the parameter value
            // is the one that takes effect.
            backButton.Transform2D.LocalDrawOrder = localDrawOrder;
            backButton.Entity.AddComponent(new EdgeAlignmentComponent()
            {
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(x, y, 0, 0)
            });

            return backButton;
        }

        public static ButtonBaseEntity CreateEmptyBackButton(float x = 80, float y = 70, float localDrawOrder = -0.1f)
        {
            // Fills in BackAlphaLayer as the layer and passes the other arguments through
            // unchanged.
            return CreateEmptyBackButton(CustomLayers.BackAlphaLayer, x, y, localDrawOrder);
        }

        /// <summary>
        /// The button is right-aligned, and leftMargin fills the right slot of the Thickness below.
        /// It therefore sets the distance from the right edge, alongside bottomMargin from the
        /// bottom.
        /// </summary>
        public static ButtonBaseEntity CreateOkButton(float leftMargin = 150, float bottomMargin = 120, bool isHidden = false)
        {
            // isHidden is passed on as hideAtStartup, so the button can be created invisible and
            // shown later by the caller.
            var okButton = CreatePressedButton(CustomLayers.BackAlphaLayer, Atlas.Common.ok_bt, Atlas.Common.ok_bt_pressed, Audio.Sfx.ui_button_select, isHidden);
            okButton.Entity.AddComponent(new EdgeAlignmentComponent()
            {
                VerticalAlignment = VerticalAlignment.Bottom,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 0, leftMargin, bottomMargin)
            });

            return okButton;
        }

        /// <summary>
        /// Shared by the back and OK buttons: each gets a zero position, a press sound and
        /// StayPressed false. Position then comes from the caller's EdgeAlignmentComponent.
        /// </summary>
        private static ButtonBaseEntity CreatePressedButton(Type layerType, System.Enum released, System.Enum pressed, Audio.Sfx sound,
            bool hideAtStartup = false)
        {
            var pressedButton = new ButtonBaseEntity(new Vector2(0, 0), layerType,
                    released, pressed, localDrawOrder: -0.01f,
                            hideAtStartaup: hideAtStartup)
            {
                PressedSfx = sound,
                StayPressed = false
            };

            return pressedButton;
        }

        /// <summary>
        /// Centred on the virtual viewport plus the offsets. For example, a 1000×800 virtual size
        /// with offsetX 20 gives X = 520, Y = 400.
        /// </summary>
        public static Entity CreateBackground(System.Enum backgroundAtlas, float offsetX = 0f, float offsetY = 0f)
        {
            var result = new Entity()
                .AddComponent(new Transform2D()
                {
                    Origin = Vector2.Center,
                    X = WaveServices.ViewportManager.VirtualWidth * 0.5f + offsetX,
                    Y = WaveServices.ViewportManager.VirtualHeight * 0.5f + offsetY,
                    DrawOrder = 0.95f
                })
                .AddComponent(new SpriteEnum(backgroundAtlas))
                .AddComponent(new SpriteRenderer(CustomLayers.BackgroundLayer, WaveEngine.Common.Graphics.AddressMode.PointClamp));

            return result;
        }

        public static Entity CreateLogo(bool isBigLogo)
        {
            var stats = Catalog.GetItem<GameStats>();
            System.Enum logoAtlas;
            Thickness offset;

            var settings = Catalog.GetItem<GameSettings>();
            // The legendary art appears only when both flags are true: the stats say IsBacker and
            // the settings have LegendaryEnabled; otherwise the normal logo is used.
            bool showLegendary = stats.IsBacker && settings.LegendaryEnabled;

            // The big logo comes from Atlas.Common and sits 80 units from the top. The small one
            // comes from Gradients and sits 10 units from the top.
            if (isBigLogo)
            {
                logoAtlas = showLegendary ? Atlas.Common.logo_legendary : Atlas.Common.logo;
                offset = new Thickness(0, 80, 0, 0);
            }
            else
            {
                logoAtlas = showLegendary ? Gradients.MenuLogoLegendary : Gradients.MenuLogo;
                offset = new Thickness(0, 10, 0, 0);
            }

            // Origin (0.5, 0) anchors the sprite at its top centre. X is therefore half the
            // virtual width, and Y reduces to offset.Top, since the height term is multiplied by
            // 0.
            var result = new Entity()
                .AddComponent(new Transform2D()
                {
                    Origin = new Vector2(0.5f, 0),
                    X = WaveServices.ViewportManager.VirtualWidth * 0.5f + offset.Left,
                    Y = WaveServices.ViewportManager.VirtualHeight * 0f + offset.Top,
                    DrawOrder = 0.9f
                })
                .AddComponent(new SpriteAtlasEnum(logoAtlas))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, WaveEngine.Common.Graphics.AddressMode.LinearClamp));

            return result;
        }

        public static Entity CreateCardGaleryLogo()
        {
            var stats = Catalog.GetItem<GameStats>();
            var settings = Catalog.GetItem<GameSettings>();

            // Uses the same backer-and-setting rule as CreateLogo, but always picks from the
            // smaller Gradients logos.
            Gradients logoAtlas = (stats.IsBacker && settings.LegendaryEnabled) ? Gradients.MenuLogoLegendary : Gradients.MenuLogo;

            // Fixed absolute position at half scale, so it does not follow the viewport size the
            // way CreateLogo does.
            var result = new Entity()
                .AddComponent(new Transform2D()
                {                    
                    Position = new Vector2(1110, 30),                    
                    Scale = new Vector2(0.5f),
                    DrawOrder = -1
                })
                .AddComponent(new SpriteAtlasEnum(logoAtlas))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, WaveEngine.Common.Graphics.AddressMode.LinearClamp));

            return result;
        }

        public static Entity CreateTorch(bool isLefTorch)
        {
            // Both torches sit at Y = 820. Any value other than true selects the second torch at X
            // = 865 instead of 583.
            var torchPos = new Vector2(583, 820);
            if (!isLefTorch)
            {
                torchPos = new Vector2(865, 820);
            }

            var torch = new Entity()
                .AddComponent(new Transform2D()
                {
                    Origin = Vector2.Center,
                    X = torchPos.X,
                    Y = torchPos.Y,
                    LocalDrawOrder = 10f
                })
                .AddComponent(new SpriteAtlasEnum(Atlas.Gradients.torch))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, WaveEngine.Common.Graphics.AddressMode.LinearClamp));

            return torch;
        }

        public static Entity CreateInfoLabel(float height, float whiteOffset = 0, string whiteText = "", float goldOffset = 0, string goldText = "")
        {
            // Centred horizontally on the virtual width at the given height; the optional texts
            // below are added as children, so their offsets are relative to the label's centre.
            var infoLabel = new Entity()
                 .AddComponent(new Transform2D()
                {
                    Origin = Vector2.Center,
                    Y = height,
                    X = WaveServices.ViewportManager.VirtualWidth * 0.5f
                })
                .AddComponent(new SpriteAtlasEnum(Gradients.bg_txt))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackgroundLayer, WaveEngine.Common.Graphics.AddressMode.LinearClamp));

            // Each text is added only when it is non-empty, so calling with the defaults gives a
            // bare background label.
            if (whiteText != String.Empty)
            {
                // Both texts use 1.5 scale and are upper-cased with the invariant culture. White
                // sits 17 units above the centre and gold 20; each one's horizontal shift comes
                // from its own offset.
                var white = ControlsFactory.CreateArcadepixTB(whiteOffset, -17, CustomLayers.BackAlphaLayer, scale: 1.5f);
                white.Text = whiteText.ToUpperInvariant();
                infoLabel.AddChild(white.Entity);
            }

            if (goldText != String.Empty)
            {
                var gold = ControlsFactory.CreateArcadepixTB(goldOffset, -20, CustomLayers.BackAlphaLayer, scale: 1.5f, isGoldColor: true);
                gold.Text = goldText.ToUpperInvariant();
                infoLabel.AddChild(gold.Entity);
            }

            return infoLabel;
        }

        public static Entity CreateCandle(int x, int y)
        {
            // Origin at the centre means x and y mark the middle of the candle sprite.
            return new Entity()
                .AddComponent(new Transform2D()
                {
                    Origin = Vector2.Center,
                    X = x,
                    Y = y,
                })
                .AddComponent(new SpriteAtlasEnum(Atlas.Gradients.candle))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, WaveEngine.Common.Graphics.AddressMode.LinearClamp));
        }

        /// <summary>
        /// Builds a row of detail cards for fixed boss codes; number picks how many. 2 gives two
        /// cards, 3 gives three, and any other value, including 0 or negatives, gives four.
        /// </summary>
        public static Entity BossCardsDeck(int number)
        {
            var cards = new List<BossInfo>();
            var cardInfoService = WaveServices.GetService<CardInfoService>();
            // Each code is made by formatting an integer to three digits. For example,
            // String.Format(baseCode, 6) yields "BMA006".
            string baseCode = "BMA{0:000}";

            switch (number)
            {
                case 2:
                    // Each lookup is cast with as, which gives null when the result isn't a
                    // BossInfo.
                    cards.Add(cardInfoService.GetCardInfo(String.Format(baseCode, 6)) as BossInfo);
                    cards.Add(cardInfoService.GetCardInfo(String.Format(baseCode, 2)) as BossInfo);
                    break;
                case 3:
                    cards.Add(cardInfoService.GetCardInfo(String.Format(baseCode, 7)) as BossInfo);
                    cards.Add(cardInfoService.GetCardInfo(String.Format(baseCode, 4)) as BossInfo);
                    cards.Add(cardInfoService.GetCardInfo(String.Format(baseCode, 5)) as BossInfo);
                    break;
                default:
                    cards.Add(cardInfoService.GetCardInfo(String.Format(baseCode, 7)) as BossInfo);
                    cards.Add(cardInfoService.GetCardInfo(String.Format(baseCode, 2)) as BossInfo);
                    cards.Add(cardInfoService.GetCardInfo(String.Format(baseCode, 1)) as BossInfo);
                    cards.Add(cardInfoService.GetCardInfo(String.Format(baseCode, 6)) as BossInfo);
                    break;
            }

            // Each BossInfo is wrapped in a new Boss with −1 as its second argument, then turned
            // into a detail card. The list keeps the order set in the switch above.
            List<CardEntity> cardEntities = cards.Select(bossInfo => CardsFactory.CreateDetailCard(new Boss(bossInfo, -1))).ToList();

            // The root starts at 0.7 scale, matching MinScale of the ScaleEffectBehavior. The
            // expand behaviour receives the same card list that becomes its children below.
            var result = new Entity()
                .AddComponent(new Transform2D()
                {
                    Origin = Vector2.Center,
                    LocalXScale = 0.7f,
                    LocalYScale = 0.7f
                })
                .AddComponent(new OpponentsExpandBehavior(cardEntities, TimeSpan.FromSeconds(0.3f))
                {
                    EasingFunction = new WaveEngine.Framework.Animation.BackEase { EasingMode = WaveEngine.Framework.Animation.EasingMode.EaseOut, Amplitude=0.6f }
                })
                .AddComponent(new DummyRenderer2D())
                .AddComponent(new ScaleEffectBehavior(TimeSpan.FromSeconds(0.3f)) { EasingFunction = new WaveEngine.Framework.Animation.CubicEase(), MinScale = new Vector2(0.7f), MaxScale = new Vector2(1)});
            
            // Cards are attached after the behaviours are added, in list order, so the root owns
            // every card entity.
            foreach(var childCardEntity in cardEntities)
            {
                result.AddChild(childCardEntity.Entity);
            }
     
            return result;
        }

        public static ProgressBarEntity CreateAdventureProgressBar()
        {
            // Driven by the adventure phase timer and drawn across two layers, with a green
            // nine-patch fill over the time bar background.
            var progressBarEntity = new ProgressBarEntity(Vector2.Zero, 141, StopWatchService.TimerId.AdventurePhaseTimer,
               CustomLayers.DungeonTopScissorLayer , CustomLayers.AdventureTimeBarLayer, InGameGUI.timebar_bg, NinePatchs.InGame.progress_green, -0.1f);

            return progressBarEntity;
        }

        public static ProgressBarEntity CreateSpellBattleProgressBar(bool activateTimeOuts)
        {
            // Uses SpellBattleTimerSP by default, or SpellBattleTimerMO when activateTimeOuts is
            // true. The layers and images match the adventure bar except for the layer choice.
            var timer = StopWatchService.TimerId.SpellBattleTimerSP;
            if (activateTimeOuts)
            {
                timer = StopWatchService.TimerId.SpellBattleTimerMO;
            }
         
            var progressBarEntity = new ProgressBarEntity(Vector2.Zero, 141, timer,
                CustomLayers.SpellBattleLayer, CustomLayers.SpellBattlerTimeBarLayer, InGameGUI.timebar_bg, NinePatchs.InGame.progress_green, -0.1f);

            return progressBarEntity;
        }

        private static void SetHasPlayedText(TextDrawableBlock textEntity, BubbleEntity.BubbleTypes type)
        {
            // Every bubble type gets "HAS PLAYED A" except PlayItem, which gets "HAS PLAYED AN".
            string hasPlayText = "HAS PLAYED A";
            if (type == BubbleEntity.BubbleTypes.PlayItem)
            {
                hasPlayText = "HAS PLAYED AN";
                // For item bubbles the block is also moved to LocalX −200, replacing the x the
                // caller passed to CreateArcadepixTBForHasPlayedText.
                var transform = textEntity.Entity.FindComponent<Transform2D>();
                transform.LocalX = -200;
            }

            textEntity.Text = hasPlayText;
        }

        private static string GetTextType(BubbleEntity.BubbleTypes bubbleType)
        {
            string result = String.Empty;
            // Only PlaySpell, PlayRoomAbility and PlayItem produce a word; Invalid, IsPlaying and
            // any other value return the empty string set above.
            switch(bubbleType)
            {
                case BubbleEntity.BubbleTypes.PlaySpell:
                    result = "SPELL";
                break;
                case BubbleEntity.BubbleTypes.PlayRoomAbility:
                    result = "ROOM ABILITY";
                break;
                case BubbleEntity.BubbleTypes.PlayItem:
                    result = "ITEM";
                break;
                case BubbleEntity.BubbleTypes.Invalid:
                break;
                case BubbleEntity.BubbleTypes.IsPlaying:
                break;
            }

            return result;
        }
    }
}
