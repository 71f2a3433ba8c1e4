/*
 * A service base whose full-screen flag and soft-key hiding are virtual, with Initialize and
 * Terminate left empty, so a subclass overrides only what it needs.
 */
using WaveEngine.Common;
using WaveEngine.Framework.Services;

namespace DBM.Interfaces
{
    /// <summary>
    /// Custom Services.
    /// </summary>
    public class CustomService : WaveEngine.Common.Service
    {
		public virtual bool IsFullScreenActive { get; set; }

        public virtual void HideSoftKeys() { }
		
        protected override void Initialize()
        {
        }

        protected override void Terminate()
        {
        }
    }
}
