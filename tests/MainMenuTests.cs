using Xunit;
using static Tests.Launch;

namespace Tests
{
    public class MainMenuTests
    {
        [Fact]
        public void PlayStartsReign()
        {
            Run(dataPath =>
            {
                Start(dataPath);
                Tap("Campaign");
                Wait(3);
                Assert.Equal(GameSession.States.Audience, GameSession.Current.State);
                string screen = Screen();
                foreach (string faction in new[] { "Nobles", "Clergy", "Sages", "People", "Rascals", "Army" })
                    Assert.Contains(faction, screen);
                NoErrors();
            });
        }
    }
}
