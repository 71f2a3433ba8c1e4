/*
 * A card selector variant that turns face down every card the card manager reports as added. It
 * subscribes to CardAdded in ResolveDependencies and unsubscribes in DeleteDependencies.
 */
using DBM.Common.Entities;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;
using DBM.Common.Components;

namespace DBM.Scenes.GamePlay.Components
{
    public class BlindSelectorComponent : CardSelectorComponent
    {
        public BlindSelectorComponent(ButtonBaseEntity buttonEntity)
			:base(buttonEntity)
        {
        }

		public void cardManagerComponent_CardAdded(object sender, CardEntity e)
		{
			e.FlipBehavior.IsFaceUp = false;
		}

		protected override void ResolveDependencies()
		{
			base.ResolveDependencies();

			// Removing the handler first keeps a repeated resolve from subscribing it twice.
			this.cardManagerComponent.CardAdded -= this.cardManagerComponent_CardAdded;
			this.cardManagerComponent.CardAdded += this.cardManagerComponent_CardAdded;
		}

		protected override void DeleteDependencies()
		{
			// The handler is unhooked before the base teardown runs.
			this.cardManagerComponent.CardAdded -= this.cardManagerComponent_CardAdded;

			base.DeleteDependencies();
		}
    }
}
