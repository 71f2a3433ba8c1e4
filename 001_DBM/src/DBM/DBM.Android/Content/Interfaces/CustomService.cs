using WaveEngine.Common;
using WaveEngine.Common.Attributes;
using WaveEngine.Common.Media;
using WaveEngine.Framework.Configuration;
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
