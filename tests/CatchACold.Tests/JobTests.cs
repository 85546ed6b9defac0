using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace Catch_A_Cold.Tests
{
    /// <summary>
    /// One test a job of JOBS.md, each played through Game1 with the keyboard, frame by frame.
    /// </summary>
    public class JobTests : GameTest
    {
        [Fact]
        public void StartShowsTheSplashThenTheTitle()
        {
            Play.Frames(game, 1);
            Assert.Single(game.Components.OfType<Awakening>());
            Assert.Empty(game.Components.OfType<StartUpScreen>());
            // 1 + 215 = 216 frames bring up the press-start prompt, the same count
            // BackAtTheTitleRemovesTheMenuAndExits waits.
            Play.Frames(game, 215);
            Assert.True(Flag("ShowPressStart"));
        }

        [Fact]
        public void EnterAtTheTitleSignsInAndLoadsTheSavedProfile()
        {
            Player saved = new Player(new Random(), null);
            saved.Wins = 7;
            saved.ShooterUnlocked = 2;
            saved.Awards[3].Achieved = true;
            // The profile is saved before reaching the menu so that signing in at the title reads
            // it back.
            SaveProfile(saved);

            ToCarousel();

            Assert.NotNull(Gamer.SignedInGamers[PlayerIndex.One]);
            Assert.NotNull(Animations.Storage[0]);
            Assert.True(Flag("ShowPlayers"));
            Player loaded = Start.playerData[0];
            Assert.Equal(7, loaded.Wins);
            Assert.Equal(2, loaded.ShooterUnlocked);
            Assert.True(loaded.Awards[3].Achieved);
            // Exactly one achieved award shows the loaded profile is the saved one, with nothing
            // granted on the way to the menu.
            Assert.Equal(1, loaded.Awards.Count(a => a.Achieved));
        }

        [Fact]
        public void HelpShowsItsFourPagesThenTheMenu()
        {
            ToCarousel();
            Choose(0);
            // Each Enter turns one page; the fourth press leaves help for the menu.
            for (int page = 0; page < 4; page++)
            {
                Assert.True(Flag("ShowHelp"));
                Assert.Equal(page, Play.Field<int>(Start, "HelpScreen"));
                Play.Press(game, Keys.Enter);
            }
            Assert.False(Flag("ShowHelp"));
            Assert.True(Flag("ShowPlayers"));
        }

        [Fact]
        public void CreditsScrollAndGoBack()
        {
            ToCarousel();
            Choose(1);
            Assert.True(Flag("Credits"));
            Play.Frames(game, 10);
            // After ten frames the credits have scrolled up past their start, so the offset is
            // below zero.
            Assert.True(Play.Field<int>(Start, "CreditScroll") < 0);
            Play.Press(game, Keys.Escape);
            Assert.False(Flag("Credits"));
            Assert.True(Flag("ShowPlayers"));
        }

        [Fact]
        public void AwardsListsTheTwentyNineAwardsWithTheAchievedOnes()
        {
            Player saved = new Player(new Random(), null);
            // Only award 0 is set, so award 1 must still read as not achieved after loading.
            saved.Awards[0].Achieved = true;
            SaveProfile(saved);
            ToCarousel();
            Choose(5);
            Assert.True(Flag("ShowAwards"));
            List<Award> list = Play.Field<List<Award>>(Start, "ListAwards");
            Assert.Equal(29, list.Count);
            Assert.Equal("Top Speed", list[0].Title);
            Assert.True(Start.playerData[0].Awards[0].Achieved);
            Assert.False(Start.playerData[0].Awards[1].Achieved);
            Play.Frames(game, 3);
            Play.Press(game, Keys.Escape);
            Assert.True(Flag("ShowPlayers"));
        }

        [Fact]
        public void OnePlayerSizeMattersIsWonUnlocksTheNextLevelAndReturnsToTheMenu()
        {
            ToCarousel();
            Choose(2);
            Assert.True(Flag("ShowSinglePlayer"));
            Choose(1);
            Assert.Equal(SinglePlayerGameType.SizeMatters, Animations.SinglePlayerGameType);
            Choose(0);
            Assert.Equal(SinglePlayerLevel.I, Animations.SinglePlayerLevel);
            Assert.Equal(GameMenu.Loading, Animations.gameMenu);
            LoadAndStart();

            // Forcing the survival distance gives the win without playing the level through.
            Play.Field<GeneratedVirus[]>(Stage, "Player")[0].CurrentSurvivalDistance = 30000;
            Play.Frames(game, 2);
            Assert.Equal(GameMenu.Finished, Animations.gameMenu);
            Assert.True(Play.Field<GeneratedVirus[]>(Stage, "Player")[0].Winner);
            ThroughResultsToMenu(2);
            Assert.Equal(1, Start.playerData[0].SizeMattersUnlocked);
        }

        [Fact]
        public void TwoPlayersJoinPickColoursAndRaceToAWinner()
        {
            ToCarousel();
            Choose(3);
            Assert.True(Flag("ShowColors"));
            // The first Enter confirms player one's colour; the second joins player two, who then
            // needs a few frames before picking.
            Play.Press(game, Keys.Enter);
            Assert.True(Flag("Player2PressStart"));
            Play.Press(game, Keys.Enter);
            Play.Frames(game, 4);
            Assert.True(Flag("ShowColors"));
            Play.Press(game, Keys.Enter);
            Assert.True(Flag("ShowDifficulty"));
            Play.Press(game, Keys.Enter);
            Assert.True(Flag("ShowDistance"));
            Play.Press(game, Keys.Enter);
            Assert.Equal(GameType.TwoPlayer, Animations.GameType);
            Assert.Equal(Mode.Speedy, Animations.GameMode);
            LoadAndStart();

            GeneratedVirus[] players = Play.Field<GeneratedVirus[]>(Stage, "Player");
            // A race of over a minute and a half adds its whole length to the seconds played.
            FieldInfo started = typeof(VirusStage).GetField("StartGameTime", BindingFlags.NonPublic | BindingFlags.Instance);
            // Moving the start time back 90 seconds makes the race about 90 seconds long without
            // waiting for it.
            started.SetValue(Stage, (TimeSpan)started.GetValue(Stage) - TimeSpan.FromSeconds(90));
            // Pushing player two far ahead decides the race for them on the next frames.
            players[1].Offset.X = 50001;
            Play.Frames(game, 2);
            Assert.True(players[1].Winner);
            Assert.True(players[0].Loser);
            ThroughResultsToMenu(1);
            Assert.True(Start.playerData[0].Awards.Single(a => a.Title == "Lonely").Achieved);
            // The range leaves room above 90 for the frames spent loading and finishing.
            Assert.InRange(Start.playerData[0].SecondsPlayed, 90, 150);
            Assert.Equal(1, Start.playerData[1].Wins);
            Assert.True(Start.playerData[1].Awards.Single(a => a.Title == "Victor").Achieved);
        }

        [Fact]
        public void XboxLiveHostsALobbyThatASecondConsoleJoinsAndStartsTheMatch()
        {
            // The trial locks Xbox Live, so it is switched off first.
            Guide.IsTrialMode = false;
            ToCarousel();
            Choose(4);
            Assert.True(Flag("ShowOnline"));
            Choose(1);
            Assert.Equal(GameType.XboxLiveHost, Animations.GameType);
            Play.Press(game, Keys.Enter);
            Play.Press(game, Keys.Enter);
            Play.Press(game, Keys.Enter);
            Assert.True(Flag("ShowCreate"));
            Assert.Equal("Waiting for players to join", Play.Field<string>(Start, "NetworkStatus"));

            // Find and Join here play the second console, reaching the host over loopback.
            using (AvailableNetworkSessionCollection found = NetworkSession.Find(NetworkSessionType.PlayerMatch, 1, null))
            using (NetworkSession other = NetworkSession.Join(found[0]))
            {
                // The joiner shows up only after the host's Update has pumped its link, which can
                // take several frames; 100 frames bound the wait.
                for (int i = 0; i < 100 && Animations.networkSession.AllGamers.Count < 2; i++)
                    Play.Frames(game, 1);
                // One more frame lets the lobby text catch up with the gamer count.
                Play.Frames(game, 1);
                Assert.Equal("2 Gamers total. Press A, to start", Play.Field<string>(Start, "NetworkStatus"));
                Play.Press(game, Keys.Enter);
                Assert.Single(game.Components.OfType<VirusStage>());
                Assert.False(Start.Enabled);
                while (Play.Field<bool>(Stage, "Loading"))
                    Play.Frames(game, 1);
                Assert.Equal(2, Play.Field<int>(Stage, "Players"));
            }
        }

        [Fact]
        public void XboxLiveHostWhoseSessionCannotBeCreatedSaysSoInTheLobby()
        {
            Guide.IsTrialMode = false;
            TcpListener taken = new TcpListener(IPAddress.Loopback, 39390);
            taken.Start();
            try
            {
                ToCarousel();
                Choose(4);
                Choose(1);
                Play.Press(game, Keys.Enter);
                Play.Press(game, Keys.Enter);
                Play.Press(game, Keys.Enter);
                Assert.True(Flag("ShowCreate"));
                Assert.Null(Animations.networkSession);
                Assert.Equal("No network session could be created.", Play.Field<string>(Start, "NetworkStatus"));
            }
            finally
            {
                taken.Stop();
            }
        }

        [Fact]
        public void XboxLiveWithNoProfileOnThePlayersPadAsksForOne()
        {
            Guide.IsTrialMode = false;
            ToCarousel();
            // Pad three has no signed-in profile, so choosing Xbox Live shows the profile form
            // instead of the online menu.
            Animations.playerIndex[0] = PlayerIndex.Three;
            Choose(4);
            Assert.True(Play.Field<AmoebaForm>(Start, "frmOnline").Visible);
            Assert.False(Flag("ShowOnline"));
        }

        [Fact]
        public void TrialLocksExpertAndXboxLiveBehindTheMarketplace()
        {
            Player saved = new Player(new Random(), null);
            // Unlocking level 2 makes the expert level selectable, so choosing it reaches the
            // trial offer instead of a locked entry.
            saved.SizeMattersUnlocked = 2;
            SaveProfile(saved);
            ToCarousel();
            Choose(2);
            Choose(1);
            Choose(2);
            AmoebaForm trial = Play.Field<AmoebaForm>(Start, "frmTrial");
            Assert.True(trial.Visible);
            Assert.Empty(game.Components.OfType<VirusStage>());
            Play.Frames(game, 10);
            Play.Press(game, Keys.Enter);
            Play.Frames(game, 12);
            Assert.False(trial.Visible);
            // Closing the offer leaves the game in trial mode.
            Assert.True(Guide.IsTrialMode);

            Play.Press(game, Keys.Escape);
            Play.Press(game, Keys.Escape);
            Choose(2);
            Assert.True(trial.Visible);
            Assert.False(Flag("ShowOnline"));
        }

        [Fact]
        public void EscapePausesEnterResumesAndEscapeQuitsToTheMenu()
        {
            ToCarousel();
            Choose(2);
            Choose(0);
            Choose(0);
            LoadAndStart();
            Play.Press(game, Keys.Escape);
            Assert.Equal(GameMenu.Paused, Animations.gameMenu);
            Play.Press(game, Keys.Enter);
            Assert.Equal(GameMenu.Playing, Animations.gameMenu);
            // The first Escape pauses again and the second quits to the menu.
            Play.Press(game, Keys.Escape);
            Play.Press(game, Keys.Escape);
            Assert.Empty(game.Components.OfType<VirusStage>());
            Assert.True(Start.Enabled);
        }

        [Fact]
        public void TheProfileSavedAfterAGameComesBackOnTheNextStart()
        {
            ToCarousel();
            Player player = Start.playerData[0];
            player.Wins = 4;
            player.BlindUnlocked = 1;
            Game1.Save(player, 0);
            // Disposing the game and starting a new one makes the profile come back from disk, not
            // from memory.
            game.Dispose();

            NewGame();
            ToCarousel();
            Assert.Equal(4, Start.playerData[0].Wins);
            Assert.Equal(1, Start.playerData[0].BlindUnlocked);
        }

        [Fact]
        public void BackAtTheTitleRemovesTheMenuAndExits()
        {
            Play.Frames(game, 216);
            StartUpScreen start = Start;
            Play.Press(game, Keys.Escape);
            Assert.DoesNotContain(start, game.Components);
            Assert.False(start.Enabled);
        }
    }
}
