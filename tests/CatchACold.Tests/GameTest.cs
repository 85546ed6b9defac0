using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace Catch_A_Cold.Tests
{
    /// <summary>
    /// A Game1 of its own for each test, stepped frame by frame with the keyboard, with its saves
    /// in a folder of its own.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected Game1 game;
        string saveRoot;

        protected GameTest()
        {
            saveRoot = Path.Combine(Path.GetTempPath(), "catchacold-tests-" + Guid.NewGuid());
            Environment.SetEnvironmentVariable("CATCHACOLD_SAVE_ROOT", saveRoot);
            Guide.IsTrialMode = true;
            Animations.SessionEnded = false;
            Animations.playerIndex[0] = PlayerIndex.One;
            NewGame();
        }

        /// <summary>
        /// A game of its own for each test. Disposing a game closes OpenAL but leaves it marked
        /// open, so it is marked closed to be opened again.
        /// </summary>
        protected void NewGame()
        {
            typeof(SoundEffect).GetField("_systemState", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
            SoundEffect.Initialize();
            game = new Game1();
            game.IsFixedTimeStep = false;
        }

        public virtual void Dispose()
        {
            // A stage still loading has threads that would outlive the game.
            foreach (VirusStage stage in game.Components.OfType<VirusStage>())
                for (int i = 0; i < 3000 && Play.Field<bool>(stage, "Loading"); i++)
                    Play.Frames(game, 1);
            game.Dispose();
            Guide.IsTrialMode = true;
            if (Animations.networkSession != null)
                Animations.networkSession.Dispose();
            Animations.networkSession = null;
            if (Directory.Exists(saveRoot))
                Directory.Delete(saveRoot, true);
        }

        protected StartUpScreen Start
        {
            get { return game.Components.OfType<StartUpScreen>().Single(); }
        }

        protected VirusStage Stage
        {
            get { return game.Components.OfType<VirusStage>().Single(); }
        }

        protected bool Flag(string name)
        {
            return Play.Field<bool>(Start, name);
        }

        /// <summary>
        /// Splash, then Enter at the title: sign-in, storage and the carousel.
        /// </summary>
        protected void ToCarousel()
        {
            Play.Frames(game, 216);
            Play.Press(game, Keys.Enter);
            Play.Frames(game, 4);
        }

        protected void Choose(int rights)
        {
            for (int i = 0; i < rights; i++)
            {
                Play.Press(game, Keys.Right);
                Play.Frames(game, 16);
            }
            Play.Press(game, Keys.Enter);
        }

        protected static void SaveProfile(Player player)
        {
            StorageDevice device = StorageDevice.EndShowSelector(StorageDevice.BeginShowSelector(PlayerIndex.One, null, null));
            OddsNEnds.SaveData(device, typeof(Player), player, "Some Multiplayer Game");
        }

        protected void LoadAndStart()
        {
            while (Play.Field<bool>(Stage, "Loading"))
                Play.Frames(game, 1);
            Play.Frames(game, 2);
            Play.Press(game, Keys.Enter);
            Assert.Equal(GameMenu.Playing, Animations.gameMenu);
        }

        /// <summary>
        /// Each keyboard player reads the same Enter: the first press skips the results, the next
        /// leaves, so with two players one press does both.
        /// </summary>
        protected void ThroughResultsToMenu(int presses)
        {
            for (int i = 0; i < 200 && Animations.gameMenu != GameMenu.GameOver; i++)
                Play.Frames(game, 1);
            Assert.Equal(GameMenu.GameOver, Animations.gameMenu);
            for (int i = 0; i < presses; i++)
                Play.Press(game, Keys.Enter);
            Assert.Empty(game.Components.OfType<VirusStage>());
            Assert.True(Start.Enabled);
        }
    }
}
