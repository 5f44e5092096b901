using System.Reflection;
using Xunit;
using Xunit.Sdk;

// The library keeps static state (settings, cache), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
// After each test, its database files go.
[assembly: StandalonePOS.Tests.DeleteTestDatabases]

namespace StandalonePOS.Tests
{
    internal sealed class DeleteTestDatabases : BeforeAfterTestAttribute
    {
        public override void After(MethodInfo pMethodUnderTest) => TestDatabase.DeleteFiles();
    }
}
