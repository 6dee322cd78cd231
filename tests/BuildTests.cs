using Xunit;

namespace Tests
{
    public class BuildTests
    {
        [Fact]
        public void MainMenuShows()
        {
            Host.Game.Start(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "mm-" + System.Guid.NewGuid()));
            UnityEngine.EngineHost.RunSeconds(3);
            Assert.Contains("Campaign", Host.Game.Screen());
        }
    }
}
