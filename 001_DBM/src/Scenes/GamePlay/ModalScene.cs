/*
 * Base for overlay scenes: it adds a dimming black panel unless NoBlackPannel is set, and it
 * closes by popping itself with a cross-fade.
 */
namespace DBM.Scenes.GamePlay
{
    using DBM.Common;
    using DBM.Factories;
    using DBM.Scenes.GamePlay;
    using DBM.Services.Log;
    using WaveEngine.Components.Transitions;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Services;

    public abstract class ModalScene : DBMBaseScene
    {
        protected Entity blackPanel;
        public bool PauseBaseScene;
        public bool NoBlackPannel;

        public ModalScene()
        {
        }

        protected override void CreateScene()
        {
            base.CreateScene();

            // Creación del panel de fondo
            if (!this.NoBlackPannel)
            {
                // NoBlackPannel only has an effect if it is set before CreateScene runs.
                this.blackPanel = ControlsFactory.CreateBlackBack(0.7f, 5f);
                this.EntityManager.Add(this.blackPanel);
            }
        }

        public void CloseScene()
        {
            // Pops only when this is the modal scene found in the current context, so a late call
            // cannot pop some other scene.
            if (this == WaveServices.ScreenContextManager.CurrentContext.FindScene<ModalScene>())
            {
                WaveServices.ScreenContextManager.Pop(new CrossFadeTransition(DBMBaseScene.ModalTransitionsTime), true);
            }
        }

        public override void NavigatedBack()
        {
            base.NavigatedBack();
            this.CloseScene();
        }
    }
}
