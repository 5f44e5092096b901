using StandalonePOS.Base;
using Xunit;

namespace StandalonePOS.Tests
{
    public class VersionsTests
    {
        [Fact]
        public void GetPOSServerVersion_GivesTheLibraryAssemblyVersion()
        {
            var lExpected = typeof(Versions).Assembly.GetName().Version;

            var lVersion = Versions.GetPOSServerVersion();

            Assert.Equal(lExpected.Major, lVersion._Major);
            Assert.Equal(lExpected.Minor, lVersion._Minor);
            Assert.Equal(lExpected.Build, lVersion._Build);
            Assert.Equal(lExpected.Revision, lVersion._Revision);
        }
    }
}
