/*
 * Draws an integer as a row of icons, or as one icon followed by an "x{value}" label when the row
 * can't hold it. The constructor builds one fill-icon entity per slot, Math.Max(1, Maximum) slots
 * in all. It also builds optional back icons behind the slots and a text block, all as children of
 * one root entity. UpdateValue does all layout and visibility work: it runs once when the root
 * entity is initialized, again on each change of Value, and on each set of ElementsMargin after
 * initialization. Every visual change is a fade task, and each update starts its fades together in
 * the entity's scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Common.Graphics;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using DBM.Common.Entities;
using DBM.Resources;
using DBM.Common;
using DBM.Common.Layers;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Extensions.ITasks;

namespace DBM.Scenes.GamePlay.Entities
{
    public class IconCounterControlEntity : BaseDecorator
    {
        /// <summary>
        /// Shared by all instances; each call of a constructor that takes no name increments it, so
        /// the generated name strings are numbered 0, 1, 2 in construction order.
        /// </summary>
        private static int instances = 0;

        /// <summary>
        /// Looked up on the root entity at every access rather than cached.
        /// </summary>
        public Transform2D Transform2D
        {
            get
            {
                return this.entity.FindComponent<Transform2D>();
            }
        }

        /// <summary>
        /// Fill icons, one per slot and indexed by slot; it holds at least one entry even when
        /// Maximum is zero or negative, because text mode uses slot 0.
        /// </summary>
        private List<Entity> iconImages;

        /// <summary>
        /// Back icons drawn behind the fill icons. There are none, or only slot 0 (zero icon
        /// without empty icon), or one per slot, so index i is slot i in each case and the Count
        /// checks in UpdateValue pair them correctly.
        /// </summary>
        private List<Entity> backIconImages;
        
        /// <summary>
        /// Shows "x{value}" in text mode; in icon mode it is hidden and its width is set to zero.
        /// </summary>
        private UpdatableTextBlock textBlockCounter;

        private const int DefaultWidth = 100;

        private const int DefaultHeight = 40;

        private int value;

        /// <summary>
        /// Sprite for filled slots, and for slot 0 in text mode.
        /// </summary>
        private Enum fillIconValue;

        /// <summary>
        /// When not null, drawn behind every slot except slot 0 when zeroIconValue is also set.
        /// </summary>
        private Enum emptyIconValue;
        
        /// <summary>
        /// Drawn behind slot 0 only; it becomes visible at a count of zero because slot 0's fill
        /// icon is faded out then.
        /// </summary>
        private Enum zeroIconValue;

        private float elementsMargin;

        public Enum EmptyIconValue
        {
            get { return emptyIconValue; }
        }

        public Enum ZeroIconValue
        {
            get { return zeroIconValue; }
        }

        public float ElementsMargin
        {
            get
            {
                return this.elementsMargin;
            }
            set
            {
                this.elementsMargin = value;
                // Before initialization the margin is only stored; the EntityInitialized handler
                // does the first layout with it.
                if (this.entity.IsInitialized)
                {
                    this.UpdateValue();
                }
            }
        }

        public Enum FillIconValue
        {
            get { return fillIconValue; }
        }

        public int Value
        {
            get 
            { 
                return this.value; 
            }
            set
            {
                // Identical values are skipped, so reassigning the same count does not restart the
                // fades.
                if (this.value != value)
                {
                    this.value = value;
                    this.UpdateValue();
                }
            }
        }

        public int Maximum 
        { 
            get; 
            private set; 
        }

        /// <summary>
        /// When true, icon mode is used even if Value exceeds Maximum: every slot up to Maximum is
        /// shown filled and the excess is not displayed.
        /// </summary>
        public bool MaximumAbsoulte
        {
            get;
            set;
        }

        /// <summary>
        /// Fill icon only, so no back icons are created.
        /// </summary>
        public IconCounterControlEntity(Enum fillIconValue, int maximum, float localDrawOrder)
            : this(fillIconValue, null, null, maximum, localDrawOrder)
        {
        }

        /// <summary>
        /// Fill and empty icons; with no zero icon, slot 0 also gets the empty icon behind it.
        /// </summary>
        public IconCounterControlEntity(Enum fillIconValue, Enum emptyIconValue, int maximum, float localDrawOrder)
            : this(fillIconValue, emptyIconValue, null, maximum, localDrawOrder)
        {

        }

        /// <summary>
        /// Builds a name from the shared instance counter before delegating.
        /// </summary>
        public IconCounterControlEntity(Enum fillIconValue, Enum emptyIconValue, Enum zeroIconValue, int maximum, float localDrawOrder)
            : this("IconCounterControlEntity" + instances++, fillIconValue, emptyIconValue, zeroIconValue, maximum, localDrawOrder)
        {

        }

        /// <summary>
        /// Does all the construction; the shorter constructors pass null for the icons they omit.
        /// </summary>
        public IconCounterControlEntity(string name, Enum fillIconValue, Enum emptyIconValue, Enum zeroIconValue, int maximum, float localDrawOrder)
        {
            this.fillIconValue = fillIconValue;

            this.emptyIconValue = emptyIconValue;

            this.zeroIconValue = zeroIconValue;

            this.Maximum = maximum;

            this.entity = new Entity()
                .AddComponent(new Transform2D
                {
                    LocalDrawOrder = localDrawOrder,
                });

            // Created at 50x20 and added up front; UpdateValue later hides it or places it next to
            // slot 0.
            this.textBlockCounter = new UpdatableTextBlock(0, 0, CustomLayers.SidePanelLayer, 0, 0.8f, false, Fonts.arcadepix);
            this.textBlockCounter.TextBlock.Width = 50;
            this.textBlockCounter.TextBlock.Height = 20;

            this.entity.AddChild(this.textBlockCounter.Entity);

            // The icon lists must be filled before the first UpdateValue, which indexes them
            // directly.
            this.CreateIconEntites();

            // UpdateValue runs its tasks in entity.Scene, so the first layout waits for this
            // event.
            this.entity.EntityInitialized += Entity_EntityInitialized;
        }

        void Entity_EntityInitialized(object sender, EventArgs e)
        {
            this.UpdateValue();
        }

        private void CreateIconEntites()
        {
            this.iconImages = new List<Entity>();
            this.backIconImages = new List<Entity>();
            for (var i = 0; i < Math.Max(1, this.Maximum); ++i)
            {
                // Fill icons start fully transparent and only UpdateValue fades them in. Their
                // draw order is offset from the back icon's default, so the two icons sharing a
                // slot are drawn in a fixed order.
                var iconImage = new Entity("Icon" + i)
                    .AddComponent(new Transform2D { LocalDrawOrder = -0.0000001f, Opacity = 0 })
                    .AddComponent(new FadeBehavior(TimeSpan.FromSeconds(0.5)))
                    .AddComponent(new RectangleCollider2D())
                    .AddComponent(new SpriteAtlasEnum(this.fillIconValue))
                    .AddComponent(new SpriteAtlasRenderer(CustomLayers.SidePanelLayer, AddressMode.LinearClamp));

                this.entity.AddChild(iconImage);
                this.iconImages.Add(iconImage);

                // Slot 0 prefers the zero icon, and every slot falls back to the empty icon; with
                // neither, the slot gets no back icon.
                Enum valueToRepresent = null;
                if (i == 0 && this.zeroIconValue != null)
                {
                    valueToRepresent = this.zeroIconValue;
                }
                else if (this.emptyIconValue != null)
                {
                    valueToRepresent = this.emptyIconValue;
                }

                if (valueToRepresent != null)
                {
                    var backIconImage = new Entity("BackIcon" + i)
                        .AddComponent(new Transform2D { })
                        .AddComponent(new FadeBehavior(TimeSpan.FromSeconds(0.5)))
                        .AddComponent(new RectangleCollider2D())
                        .AddComponent(new SpriteAtlasEnum(valueToRepresent))
                        .AddComponent(new SpriteAtlasRenderer(CustomLayers.SidePanelLayer, AddressMode.LinearClamp));

                    this.entity.AddChild(backIconImage);
                    this.backIconImages.Add(backIconImage);
                }
            }
        }

        /// <summary>
        /// Chooses between icon mode and text mode, collects one fade task per affected icon and
        /// runs them all at once. Fill icons that fade out keep their previous LocalX.
        /// </summary>
        private void UpdateValue()
        {
            List<ITask> taskList = new List<ITask>();

            // Example: with Maximum 3, Value 2 gives icon mode, and Value 5 gives text mode unless
            // MaximumAbsoulte is true. With Maximum 0, text mode is always used unless
            // MaximumAbsoulte is set, in which case the loop below draws nothing.
            if ((this.value <= this.Maximum && this.Maximum > 0) || MaximumAbsoulte)
            {
                this.textBlockCounter.IsVisible = false;
                this.textBlockCounter.TextBlock.Width = 0;

                for (var i = 0; i < this.Maximum; ++i)
                {
                    var iconImage = this.iconImages[i];

                    var fade = iconImage.FindComponent<FadeBehavior>();
                    bool isIconVisible = true;
                    // Slots below the value are filled: with Value 2 and Maximum 3, slots 0 and 1
                    // fade in and slot 2 fades out.
                    if (i < this.value)
                    {
                        taskList.Add(fade.CreateFadeInTask());
                    }
                    else
                    {
                        isIconVisible = false;
                        taskList.Add(fade.CreateFadeOutTask());
                    }

                    if (isIconVisible)
                    {
                        var iconImageTransform2d = iconImage.FindComponent<Transform2D>();
                        // Slots run left to right: with 30-pixel-wide icons and a margin of 4,
                        // slot 2 sits at 2 * (30 + 4) = 68.
                        iconImageTransform2d.LocalX = i * (iconImageTransform2d.Rectangle.Width + this.elementsMargin);
                    }

                    // Back icons are repositioned and faded in for every slot that has one, so an
                    // empty slot shows its empty or zero sprite behind the faded-out fill icon.
                    if (i < this.backIconImages.Count)
                    {
                        var backIconImageTransform2D = this.backIconImages[i].FindComponent<Transform2D>();
                        backIconImageTransform2D.LocalX = i * (backIconImageTransform2D.Rectangle.Width + this.elementsMargin);
                        taskList.Add(this.backIconImages[i].FindComponent<FadeBehavior>().CreateFadeInTask());
                    }
                }

                // With a zero icon and Value 0, slot 0's fill icon is faded out so only the zero
                // back icon shows.
                if (this.value == 0 && this.zeroIconValue != null)
                {
                    var renderer = this.iconImages[0].FindComponent<SpriteAtlasEnum>();

                    var fade = this.iconImages[0].FindComponent<FadeBehavior>();
                    taskList.Add(fade.CreateFadeOutTask());
                }
            }
            else
            {
                // Text mode: with Maximum 3 and Value 5 the label reads "x5" next to a single fill
                // icon.
                string text = string.Format("x{0}", this.value);

                // The callback restores the 40-pixel width that icon mode set to zero.
                taskList.Add(this.textBlockCounter.CreateUpdateTask(text, true, tb =>
                {
                    tb.Width = 40;
                }));

                for (var i = 0; i < Math.Max(1, this.Maximum); ++i)
                {
                    var iconImage = this.iconImages[i];
                    var fade = iconImage.FindComponent<FadeBehavior>();

                    if (i == 0)
                    {
                        // Slot 0 is set back to the fill sprite before it fades in.
                        iconImage.FindComponent<SpriteAtlasEnum>().TextureValue = this.fillIconValue;

                        taskList.Add(fade.CreateFadeInTask());

                        var iconTransform = iconImage.FindComponent<Transform2D>();
                        var textTransform = this.textBlockCounter.Entity.FindComponent<Transform2D>();
                        // The label starts 3 pixels right of slot 0's icon and is centred on it
                        // vertically: a 40-pixel-high icon with the 20-pixel label gives LocalY
                        // (40 - 20) / 2 = 10.
                        textTransform.LocalX = iconTransform.Rectangle.Width + 3;
                        textTransform.LocalY = (iconTransform.Rectangle.Height - this.textBlockCounter.TextBlock.Height) / 2;
                    }
                    else
                    {
                        // Every other slot fades out together with its back icon; slot 0's back
                        // icon is left as it was.
                        taskList.Add(fade.CreateFadeOutTask());

                        if (i < this.backIconImages.Count)
                        {
                            var backIconImage = this.backIconImages[i];
                            var backIconFade = backIconImage.FindComponent<FadeBehavior>();
                            taskList.Add(backIconFade.CreateFadeOutTask());
                        }
                    }
                }
            }

            // All fades start together; WaitAll makes the combined task end with the last fade,
            // and Run starts it without waiting here.
            TaskFactory.CreateParallelTasks(entity.Scene, taskList).WaitAll().Run();
        }
    }
}
