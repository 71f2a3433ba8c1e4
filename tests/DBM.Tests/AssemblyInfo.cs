using System;
using System.Reflection;
using Xunit;
using Xunit.Sdk;

// The engine's services are process-wide: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// No test reaches the outside addresses the code names: the settings point them at this machine.
[assembly: DBM.Tests.LoopbackSettings]

namespace DBM.Tests
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class LoopbackSettingsAttribute : BeforeAfterTestAttribute
    {
        public override void Before(MethodInfo methodUnderTest)
        {
            Default("DBM_PING_HOST", "127.0.0.1");
            Default("INSIGHTS_API_URL", "http://127.0.0.1:9/api");
            Default("DBM_ACTIVATION_URL", "http://127.0.0.1:9/DBM/ValidateCodeWithPlatform/");
        }

        private static void Default(string name, string value)
        {
            if (Environment.GetEnvironmentVariable(name) == null)
            {
                Environment.SetEnvironmentVariable(name, value);
            }
        }
    }
}
