/*
 * Tests the rules beneath the game screens: OddsNEnds geometry, collision, word wrap and storage
 * helpers, the AmoebaForm panel, player slot IDs, Meter easing, loading-screen balls, awards, and
 * the win rules of the single-player modes. The mode tests go through StartSinglePlayer, which
 * sets the static settings on Animations and calls the start screen's private play handler. After
 * that they change one value on the live GeneratedVirus and advance a frame. The class inherits
 * game, Start, Stage and LoadAndStart from GameTest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace Catch_A_Cold.Tests
{
    /// <summary>
    /// The rules under the jobs: OddsNEnds, AmoebaForm, Animations, the meters and VirusStage.
    /// </summary>
    public class RuleTests : GameTest
    {
        GraphicsDevice Device
        {
            get { return game.GraphicsDevice; }
        }

        /// <summary>
        /// Builds a size by size white texture in which every pixel has the given alpha. Alpha 0 or
        /// 255 decides what the per-pixel collision test sees.
        /// </summary>
        Texture2D Solid(int size, byte alpha)
        {
            Texture2D texture = new Texture2D(Device, size, size);
            texture.SetData(Enumerable.Repeat(new Color((byte)255, (byte)255, (byte)255, alpha), size * size).ToArray());
            return texture;
        }

        /// <summary>
        /// Starts a single-player game the way the level menu does, through Game1's play handler.
        /// </summary>
        GeneratedVirus StartSinglePlayer(SinglePlayerGameType type, SinglePlayerLevel level, Player profile)
        {
            Play.Frames(game, 216);
            Animations.GameType = GameType.SinglePlayer;
            Animations.SinglePlayerGameType = type;
            Animations.SinglePlayerLevel = level;
            Animations.Difficulty = Difficulty.Beginner;
            Animations.GameMode = Mode.Sprint;
            Animations.Stage = 1;
            Start.playerData[0] = profile;
            // Calls the private delegate behind the play handler with the start screen's player
            // data, the way the level menu does.
            Play.Field<StartUpScreen.Play>(Start, "play")(Start.playerData);
            LoadAndStart();
            // Returns the first player's virus from the stage's private Player array, so tests can
            // change it directly.
            return Play.Field<GeneratedVirus[]>(Stage, "Player")[0];
        }

        [Fact]
        public void ATanTurnsClockwiseFromUpInEveryQuadrant()
        {
            // Angles run clockwise from straight up, where y grows downward. (-1,-1) points up and
            // left, three quarters of a turn, which is 7π/4.
            Assert.Equal(0f, OddsNEnds.ATan(new Vector2(0, -1)), 4);
            Assert.Equal(MathHelper.PiOver2, OddsNEnds.ATan(new Vector2(1, 0)), 4);
            Assert.Equal(MathHelper.Pi, OddsNEnds.ATan(new Vector2(0, 1)), 4);
            Assert.Equal(3 * MathHelper.PiOver2, OddsNEnds.ATan(new Vector2(-1, 0)), 4);
            Assert.Equal(7 * MathHelper.PiOver4, OddsNEnds.ATan(new Vector2(-1, -1)), 4);
        }

        [Fact]
        public void NormalizeWithoutNAKeepsZeroAndSignOfHorizontalVectors()
        {
            // A zero vector comes back as zero, not NaN.
            Assert.Equal(Vector2.Zero, OddsNEnds.NormalizeWithoutNA(Vector2.Zero));
            Assert.Equal(new Vector2(-1, 0), OddsNEnds.NormalizeWithoutNA(new Vector2(-5, 0)));
            // (3,4) has length 5, so it normalizes to (0.6, 0.8).
            Vector2 v = OddsNEnds.NormalizeWithoutNA(new Vector2(3, 4));
            Assert.Equal(0.6f, v.X, 4);
            Assert.Equal(0.8f, v.Y, 4);
        }

        [Fact]
        public void CollisionsUseBoxesOrOpaquePixels()
        {
            Play.Frames(game, 1);
            Texture2D opaque = Solid(16, 255), clear = Solid(16, 0);
            // a covers x 100 to 116 and near covers 108 to 124, so they overlap by 8 pixels. far
            // starts at 300 and touches neither.
            Rectangle a = new Rectangle(100, 100, 16, 16), near = new Rectangle(108, 100, 16, 16), far = new Rectangle(300, 100, 16, 16);

            // With the last flag true, two fully clear textures still collide, so only the boxes
            // are compared.
            Assert.True(OddsNEnds.IsCollidingPerPixel(clear, a, 0, clear, near, 0, true));
            // With the flag false, a transparent sprite hits nothing even where the boxes overlap.
            Assert.False(OddsNEnds.IsCollidingPerPixel(clear, a, 0, opaque, near, 0, false));
            // Rotating one opaque square by π/4 still leaves opaque pixels in the overlap.
            Assert.True(OddsNEnds.IsCollidingPerPixel(opaque, a, 0, opaque, near, MathHelper.PiOver4, false));
            Assert.False(OddsNEnds.IsCollidingPerPixel(opaque, a, 0, opaque, far, 0, true));
        }

        [Fact]
        public void WordWrapBreaksAtSpacesAndNewLines()
        {
            Play.Frames(game, 1);
            SpriteFont font = game.Content.Load<SpriteFont>("Kootenay");
            SpriteBatch batch = new SpriteBatch(Device);
            // Wide enough for "alpha beta " plus 2 pixels, so "gamma" must go to a second line.
            int width = (int)font.MeasureString("alpha beta ").X + 2;
            batch.Begin();
            Assert.Equal(1, OddsNEnds.WordWrap(font, batch, "alpha", new Rectangle(0, 0, 500, 100), 0, 0, Color.White, null));
            Assert.Equal(2, OddsNEnds.WordWrap(font, batch, "alpha beta gamma", new Rectangle(0, 0, width, 100), 0, 0, Color.White, null));
            // A break character passed as the last argument forces a new line as '\n' does.
            Assert.Equal(2, OddsNEnds.WordWrap(font, batch, "alpha|beta", new Rectangle(0, 0, 500, 100), 0, 0, Color.White, '|'));
            // A word wider than the rectangle is cut over several lines instead of re-read forever.
            Task<int> longWord = Task.Run(() => OddsNEnds.WordWrap(font, batch, "abcdefghijklmnopqrstuvwxyz", new Rectangle(0, 0, (int)font.MeasureString("abcdef").X, 100), 0, 0, Color.White, null));
            // Running on a task with a 5-second limit turns an endless loop into a failure rather
            // than a hung test run.
            Assert.True(longWord.Wait(5000));
            Assert.True(longWord.Result > 1);
            batch.End();

            // Lines keep their trailing space. Joining the cut lines back must rebuild the input,
            // so no character is lost. Empty text gives no lines.
            Assert.Equal(new List<string> { "alpha beta ", "gamma" }, AmoebaForm.WordWrap(font, "alpha beta gamma", width));
            List<string> cut = AmoebaForm.WordWrap(font, "abcdefghijklmnopqrstuvwxyz", (int)font.MeasureString("abcdef").X);
            Assert.True(cut.Count > 1);
            Assert.Equal("abcdefghijklmnopqrstuvwxyz", string.Concat(cut));
            Assert.Empty(AmoebaForm.WordWrap(font, "", 100));
        }

        [Fact]
        public void APanelShownAgainOnceOpenStaysAtFullSize()
        {
            Play.Frames(game, 1);
            AmoebaForm form = new AmoebaForm(Device, "Paused", new Vector2(200, 100), false, game.Content.Load<SpriteFont>("Kootenay"));
            form.Show();
            // Eight updates bring the panel to its open size, which is kept as the reference.
            for (int i = 0; i < 8; i++)
                form.Update(new GamePadState(), new KeyboardState());
            Rectangle open = form.Rect;
            // Calling Show again on an open panel must not restart its opening, or the panel would
            // shrink back and regrow.
            form.Show();
            form.Update(new GamePadState(), new KeyboardState());
            Assert.False(Play.Field<bool>(form, "Opening"));
            Assert.Equal(open, form.Rect);
        }

        [Fact]
        public void FindPlayerIDKeepsSlotsHandsOutFreeOnesAndAnswersZeroWhenFull()
        {
            // Four slots, but slot 0 is never handed out, so only IDs 1 to 3 exist. A key already
            // seated gets its old slot back, and a fourth distinct key gets 0.
            Animations.PlayerKeys = new string[4];
            Assert.Equal(1, Animations.FindPlayerID("a"));
            Assert.Equal(2, Animations.FindPlayerID("b"));
            Assert.Equal(1, Animations.FindPlayerID("a"));
            Assert.Equal(3, Animations.FindPlayerID("c"));
            Assert.Equal(0, Animations.FindPlayerID("d"));
            Assert.Null(Animations.PlayerKeys[0]);
        }

        [Fact]
        public void MeterEasesTowardItsCountWithoutPassingIt()
        {
            Play.Frames(game, 1);
            Meter meter = new Meter(Device, Color.Red);
            SpriteBatch batch = new SpriteBatch(Device);
            // One Draw moves displayCount to 5 and disposes the texture that was current before
            // it, so Draw replaces the texture as it eases. After 200 more draws it sits at
            // exactly 100, with no overshoot.
            meter.Count = 100;
            Texture2D first = meter.Texture;
            batch.Begin();
            meter.Draw(batch);
            Assert.Equal(5f, Play.Field<float>(meter, "displayCount"), 3);
            Assert.True(first.IsDisposed);
            for (int i = 0; i < 200; i++)
                meter.Draw(batch);
            batch.End();
            Assert.Equal(100f, Play.Field<float>(meter, "displayCount"), 3);
        }

        [Fact]
        public void ALoadingScreenBallStartsOnItsCircle()
        {
            Play.Frames(game, 1);
            Ball ball = new Ball(0.8f, 0f, 5f, Color.White, Solid(4, 255), game.Content.Load<Effect>("Particle"));
            // The new ball sits at (-BallSize, 0.8 - BallSize).
            Assert.Equal(0.8f - ball.BallSize, ball.Position.Y, 4);
            Assert.Equal(-ball.BallSize, ball.Position.X, 4);
        }

        [Fact]
        public void LoadDataAnswersNullWhenNothingWasSaved()
        {
            // LoadData fills device through ref even when nothing is stored under the name.
            IAsyncResult selected = StorageDevice.BeginShowSelector(PlayerIndex.One, null, null);
            StorageDevice device = null;
            Assert.Null(OddsNEnds.LoadData(selected, ref device, typeof(Player), "Nothing Saved Here"));
            Assert.NotNull(device);
            OddsNEnds.SaveData(null, typeof(Player), new Player(new Random(), null), "Nothing Saved Here");
            Assert.Null(OddsNEnds.LoadData(StorageDevice.BeginShowSelector(PlayerIndex.One, null, null), ref device, typeof(Player), "Nothing Saved Here"));
        }

        [Fact]
        public void AwardedMarksAnAwardOnceAndAddsOneTheProfileLacks()
        {
            Player profile = new Player(new Random(), null);
            // The Meter award is removed so that Awarded has to add it back.
            profile.Awards.RemoveAll(a => a.Title == "Meter");
            VirusStage stage = new VirusStage(game, new Player[] { profile });

            profile = stage.Awarded(profile, "Meter");
            Assert.True(profile.Awards.Single(a => a.Title == "Meter").Achieved);
            Assert.True(Play.Field<bool>(stage, "NewAwards"));

            // NewAwards is cleared by reflection so the second call can be checked for not setting
            // it again.
            typeof(VirusStage).GetField("NewAwards", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(stage, false);
            profile = stage.Awarded(profile, "Meter");
            Assert.False(Play.Field<bool>(stage, "NewAwards"));
            // The award count is checked after the repeat call, which catches a second Meter
            // entry.
            Assert.Equal(29, profile.Awards.Count);
        }

        [Theory]
        [InlineData(1, 2)]
        [InlineData(3, 3)]
        public void TopSpeedWinUnlocksTheNextLevelButNeverLowersOne(int unlockedBefore, int unlockedAfter)
        {
            Player profile = new Player(new Random(), null);
            profile.TopSpeedUnlocked = unlockedBefore;
            GeneratedVirus virus = StartSinglePlayer(SinglePlayerGameType.TopSpeed, SinglePlayerLevel.II, profile);
            Play.Frames(game, 2);
            Assert.Equal(GameMenu.Playing, Animations.gameMenu);

            // 8000 / 30 + 1 = 266 + 1 = 267 in integer math, just over the speed this test sets
            // for level II. One frame then finishes the match as a win. An unlocked level of 1
            // rises to 2, and 3 stays at 3.
            virus.TopSpeedThisDeath = 8000 / 30 + 1;
            Play.Frames(game, 1);
            Assert.Equal(GameMenu.Finished, Animations.gameMenu);
            Assert.True(virus.Winner);
            Assert.Equal(unlockedAfter, Stage.playerData[0].TopSpeedUnlocked);
        }

        [Fact]
        public void TopSpeedLevelThreeMustHoldTheTargetSpeed()
        {
            GeneratedVirus virus = StartSinglePlayer(SinglePlayerGameType.TopSpeed, SinglePlayerLevel.III, new Player(new Random(), null));
            // 10000 / 30 + 10 = 343. One frame at that speed lowers CurrentTime by one. Dropping
            // to speed 1 resets it to TopSpeedTime, and the match keeps going.
            virus.Speed = 10000 / 30 + 10;
            Play.Frames(game, 1);
            Assert.Equal(TopSpeed.TopSpeedTime - 1, TopSpeed.CurrentTime);
            virus.Speed = 1;
            Play.Frames(game, 1);
            Assert.Equal(TopSpeed.TopSpeedTime, TopSpeed.CurrentTime);
            Assert.Equal(GameMenu.Playing, Animations.gameMenu);
        }

        [Fact]
        public void ShooterIsWonByTheLevelsNumberOfKills()
        {
            GeneratedVirus virus = StartSinglePlayer(SinglePlayerGameType.Shooter, SinglePlayerLevel.I, new Player(new Random(), null));
            virus.WBCKilled = 7;
            Play.Frames(game, 1);
            Assert.Equal(GameMenu.Playing, Animations.gameMenu);
            virus.WBCKilled = 8;
            Play.Frames(game, 1);
            Assert.Equal(GameMenu.Finished, Animations.gameMenu);
            Assert.Equal(1, Stage.playerData[0].ShooterUnlocked);
        }

        [Fact]
        public void BlindIsWonBySurvivingItsDistance()
        {
            GeneratedVirus virus = StartSinglePlayer(SinglePlayerGameType.Blind, SinglePlayerLevel.I, new Player(new Random(), null));
            virus.CurrentSurvivalDistance = 25000;
            Play.Frames(game, 1);
            Assert.Equal(GameMenu.Finished, Animations.gameMenu);
            Assert.Equal(1, Stage.playerData[0].BlindUnlocked);
        }

        [Fact]
        public void APowerUpTakenOnTheOtherConsoleIsAppliedToItsPlayer()
        {
            GeneratedVirus virus = StartSinglePlayer(SinglePlayerGameType.SizeMatters, SinglePlayerLevel.I, new Player(new Random(), null));
            // A message naming the Vacuum power-up for player index 0 starts that virus vacuuming
            // and marks the vacuum as used.
            Stage.ReadNetworkData("^P*Vacuum*0", 0);
            Assert.True(virus.Vacuuming);
            Assert.True(virus.VacuumUsed);
        }

        [Fact]
        public void LeavingTheVesselEndsTheLifeAndCountsAsAWallHit()
        {
            GeneratedVirus virus = StartSinglePlayer(SinglePlayerGameType.SizeMatters, SinglePlayerLevel.I, new Player(new Random(), null));
            // Moving the virus above the screen top ends its life within one frame and counts a
            // wall hit. The game does not go to Finished.
            virus.Position.Y = -200;
            Play.Frames(game, 1);
            Assert.True(virus.GameOver);
            Assert.True(virus.WallHit);
            Assert.Equal(GameMenu.Playing, Animations.gameMenu);
        }

        [Fact]
        public void ALivingVirusClimbsByItsTiltAndKeepsItsPlaceOnTheScreenWhileADeadOneFallsBehind()
        {
            GeneratedVirus virus = StartSinglePlayer(SinglePlayerGameType.SizeMatters, SinglePlayerLevel.I, new Player(new Random(), null));
            Vector2 start = virus.Position;
            // A negative rotation tilts the virus upward. A living virus keeps its X and rises,
            // and once GameOver is set, Update moves it left.
            virus.Rotation = -0.3f;
            virus.Update(virus.VirusUpgradeStage);
            Assert.Equal(start.X, virus.Position.X);
            Assert.True(virus.Position.Y < start.Y);

            virus.GameOver = true;
            virus.Update(virus.VirusUpgradeStage);
            Assert.True(virus.Position.X < start.X);
        }

        [Fact]
        public void TheStageFillsTheWindowAndShowsTheVirusAndBothWalls()
        {
            GeneratedVirus virus = StartSinglePlayer(SinglePlayerGameType.SizeMatters, SinglePlayerLevel.I, new Player(new Random(), null));
            Stage.Draw(new GameTime());
            // Pixels 3 columns in from the right edge are read: the middle row, row 5 and the
            // fifth row from the bottom. The middle must differ from black and from the top row,
            // and the top and bottom rows must match as the two walls. The pixel at the virus's
            // position must differ from the empty middle.
            int width = Device.PresentationParameters.BackBufferWidth, height = Device.PresentationParameters.BackBufferHeight;
            Color[] screen = new Color[width * height];
            Device.GetBackBufferData(screen);
            Color inside = screen[height / 2 * width + width - 3];
            Assert.NotEqual(Color.Black, inside);
            Assert.NotEqual(inside, screen[5 * width + width - 3]);
            Assert.Equal(screen[5 * width + width - 3], screen[(height - 5) * width + width - 3]);
            Assert.NotEqual(inside, screen[(int)virus.Position.Y * width + (int)virus.Position.X]);
        }
    }
}
