/*
 * Builds the pass button shown in the build phase: a UI button with a progress bar child tied to
 * the BuildPhaseTimer, a pulse effect and a five-second timer set to loop. DoneButtonBehavior
 * receives both this button and the progress bar, so it has access to both; the property looks it
 * up on each access.
 */
namespace DBM.Scenes.GamePlay.Entities
{
    using System;
    using WaveEngine.Common.Math;
    using DBM.Common.Entities;
    using DBM.Common.Layers;
    using DBM.Common.Components;
    using DBM.Scenes.GamePlay.Components;
    using WaveEngine.Extensions.Components;
    using WaveEngine.Framework;
    using static DBM.Resources.Atlas;
    using DBM.Resources;

    public class DoneButtonEntity : UIButtonEntity
    {
        public DoneButtonBehavior DoneButtonBehavior
        {
            get { return this.entity.FindComponent<DoneButtonBehavior>(true); }
        }

        public DoneButtonEntity(Vector2 position)
            : base(position: position, 
                    layerType: CustomLayers.BackAlphaLayer, 
                    backgroundEnum: InGameGUI.pass_button,
                    buttonAtlasPressed: InGameGUI.pass_button_pressed,
                    fadeTime: 1f,
                    localDrawOrder: -0.01f,
                    stayPressed: false,
                    isScaled: false)
        {
            // Set after the base constructor has created the entity.
            this.entity.Name = "DoneButtonEntity";

            // Bar sits at local Y 13 under the button, 177 long, with no background sprite;
            // layerType is inherited from UIButtonEntity, since this constructor takes only a
            // position.
            var progressBarEntity = new ProgressBarEntity(new Vector2(0, 13),
                                            length: 177,
                                            timerId: Services.StopWatchService.TimerId.BuildPhaseTimer, 
                                            backgroundLayerType: layerType,
                                            foregroundLayerType: CustomLayers.AdventureTimeBarLayer,
                                            background: null,
                                            progress: NinePatchs.InGame.progress_yellow,
                                            localDraworder: -1.1f);
            // Turns off the slow-down clock for this bar only.
            progressBarEntity.ProgressBarBehavior.ShowSlowDownClock = false;

            // AddChild returns the button entity, so all three components are added to the button,
            // not to the progress bar.
            this.entity.AddChild(progressBarEntity.Entity)
                .AddComponent(new DoneButtonBehavior(this, progressBarEntity))
                .AddComponent(new PulseBehavior(InGameGUI.halt_button_pulse, 3))
                .AddComponent(new SimpleTimerBehavior(TimeSpan.FromSeconds(5)) { IsLoopEnable = true });
        }
    }
}
