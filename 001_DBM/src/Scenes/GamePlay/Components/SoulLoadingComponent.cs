/*
 * Builds a row of soul icons and animates their appearance in stages. For each slot, Initialize
 * creates three invisible entities at the same x offset: an empty, a filled and a glow sprite,
 * each on the side panel layer with its own FadeBehavior. CreateAnimationTask fades in all empty
 * icons together, then the filled icons one after another, then all glows together. The sequence
 * is wrapped as skippable, and FinishState runs after it ends to set every icon to full opacity.
 */
using System;
using System.Collections.Generic;
using DBM.Common.Layers;
using DBM.Resources;
using WaveEngine.Common.Math;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace DBM.Scenes.GamePlay.Components
{
    public class SoulLoadingComponent : Component
    {
        List<Entity> iconListOff;
        List<Entity> iconListOn;
        List<Entity> iconListGlow;
        /// <summary>
        /// Number of slots; each slot's three entities share index i across the three lists, which
        /// FinishState relies on.
        /// </summary>
        int iconCount;
        Type layer;

        /// <summary>
        /// Slot i sits at x = 50 * i in local units, so the fourth slot is at 150.
        /// </summary>
        readonly int SeparationBetweenIcons = 50;
        readonly TimeSpan FadeTime = TimeSpan.FromSeconds(0.2f);

        public SoulLoadingComponent(int soulCount)
        {
            this.iconListOff = new List<Entity>();
            this.iconListOn = new List<Entity>();
            this.iconListGlow = new List<Entity>();
            this.iconCount = soulCount;
            this.layer = CustomLayers.SidePanelLayer;
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Entities are created only on first initialization, so the slot count is fixed from
            // then on.
            if (!this.isInitialized)
            {
                //  BACKGROUNG
                for (int i = 0; i < this.iconCount; i++ )
                {
                    Entity icon = new Entity()
                        .AddComponent(new Transform2D() { Origin = Vector2.Center, LocalX = this.SeparationBetweenIcons * i, Opacity = 0f})
                        .AddComponent(new SpriteAtlasEnum(Atlas.TutorialGUI.soul_empty))
                        .AddComponent(new SpriteAtlasRenderer(layer))
                        .AddComponent(new FadeBehavior(this.FadeTime));
                    this.iconListOff.Add(icon);
                    this.Owner.AddChild(icon);

                    // Filled and glow icons use DrawOrder -10.01 while the empty icon keeps its
                    // default, which sets how they stack within the layer.
                    Entity icon2 = new Entity()
                        .AddComponent(new Transform2D() { Origin = Vector2.Center, LocalX = this.SeparationBetweenIcons * i, DrawOrder = -10.01f, Opacity = 0f })
                        .AddComponent(new SpriteAtlasEnum(Atlas.TutorialGUI.soul))
                        .AddComponent(new SpriteAtlasRenderer(layer))
                        .AddComponent(new FadeBehavior(this.FadeTime));
                    this.iconListOn.Add(icon2);
                    this.Owner.AddChild(icon2);

                    Entity icon3 = new Entity()
                        .AddComponent(new Transform2D() { Opacity = 0f, Origin = Vector2.Center, DrawOrder = -10.01f, LocalX = this.SeparationBetweenIcons * i })
                         .AddComponent(new SpriteAtlasEnum(Atlas.TutorialGUI.soul_glow))
                        .AddComponent(new SpriteAtlasRenderer(layer))
                        .AddComponent(new FadeBehavior(this.FadeTime));
                    this.iconListGlow.Add(icon3);
                    this.Owner.AddChild(icon3);
                }
            }
        }

        public ITask CreateAnimationTask()
        {
            // The chain is built only when this outer task runs, so the FadeBehavior lookups
            // happen then and not when this method is called.
            return TaskFactory.CreateTask(this.Owner.Scene, () =>
            {
                ITask task;
                List<ITask> listTask = new List<ITask>();
                foreach(Entity icon in this.iconListOff)
                {
                    listTask.Add(icon.FindComponent<FadeBehavior>().CreateFadeInTask());
                }

                // WaitAll holds the chain until every empty icon has faded in.
                task = TaskFactory.CreateParallelTasks(this.Owner.Scene, listTask).WaitAll();

                foreach (Entity icon in this.iconListOn)
                {
                    // Each continuation adds one more fade, so filled icons appear in list order,
                    // one FadeTime (0.2 s) apart; 3 slots take about 0.6 s. Each lambda captures
                    // its own icon because C# foreach variables are per iteration.
                    task = TaskFactory.ContinueWith(task, () =>
                    {
                        return icon.FindComponent<FadeBehavior>().CreateFadeInTask();
                    }); 
                }
                
                listTask = new List<ITask>();
                foreach(Entity icon in this.iconListGlow)
                {
                    listTask.Add(icon.FindComponent<FadeBehavior>().CreateFadeInTask());
                }
                // All glow icons start together only after the last filled icon has finished.
                task = TaskFactory.ContinueWith(task, listTask).WaitAll();
                // The skippable wrapper lets the sequence be cut short, and the continuation then
                // forces the end state.
                return TaskFactory.ContinueWith(
                    TaskFactory.AsSkippableTask(
                        TaskFactory.CreateTask(this.Owner.Scene, () => task)),
                        () =>
                        {
                            this.FinishState();
                        });
            });
            
        }

        private void FinishState()
        {
            // Indexing all three lists up to iconCount matches the lists built in Initialize.
            for(int i = 0; i < this.iconCount; i++)
            {
                this.iconListOff[i].FindComponent<Transform2D>().Opacity = 1f;
                this.iconListOn[i].FindComponent<Transform2D>().Opacity = 1f;
                this.iconListGlow[i].FindComponent<Transform2D>().Opacity = 1f;
            }
        }
    }
}
