using System.Linq;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Catch_A_Cold.Tests
{
    public class JobTests
    {
        [Fact]
        public void StartShowsTheSplashThenTheTitle()
        {
            using (Game1 game = new Game1())
            {
                game.IsFixedTimeStep = false;
                Play.Frames(game, 1);
                Assert.Single(game.Components.OfType<Awakening>());
                Assert.Empty(game.Components.OfType<StartUpScreen>());
                Play.Frames(game, 215);
                StartUpScreen start = game.Components.OfType<StartUpScreen>().Single();
                Assert.True(Play.Field<bool>(start, "ShowPressStart"));
            }
        }
    }
}
