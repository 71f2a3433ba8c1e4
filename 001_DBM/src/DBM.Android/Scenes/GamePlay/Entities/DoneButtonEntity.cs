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
            get { return this.entity.FindComponent<DoneButtonBehavior>(recursive: true); }
        }

        public DoneButtonEntity(Vector2 position)
            : base(position: position, 
                    layer: CustomLayers.BackAlphaLayer, 
                    asset: InGameGUI.pass_button,
                    pressedAsset: InGameGUI.pass_button_pressed,
                    fadeSpeed: 1f,
                    drawOrder: -0.01f,
                    mask: true,
                    isToggle: false,
                    initialOpacity: 0.3f,
                    usePublicTaskTimer: false)
        {
            this.entity.Name = "DoneButtonEntity";

            var progressBarEntity = new ProgressBarEntity(new Vector2(0, 13),
                                            progressBarSize: 177,
                                            timerId: Services.StopWatchService.TimerId.BuildPhaseTimer, 
                                            maskLayerType: layerType,
                                            itemLayerType: CustomLayers.AdventureTimeBarLayer,
                                            monitorVariables: null,
                                            progressBarBackground: NinePatchs.InGame.progress_yellow,
                                            backGroundDrawOrder: -1.1f);
            progressBarEntity.ProgressBarBehavior.ShowSlowDownClock = false;

            this.entity.AddChild(progressBarEntity.Entity)
                .AddComponent(new DoneButtonBehavior(this, progressBarEntity))
                .AddComponent(new PulseBehavior(InGameGUI.halt_button_pulse, 3))
                .AddComponent(new SimpleTimerBehavior(TimeSpan.FromSeconds(5)) { IsLoopEnable = true });
        }
    }
}
