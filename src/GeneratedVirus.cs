/*
 * Holds one player germ's state and moves, draws and builds art for it. Each Update(stage) call
 * runs CheckStage, which steers Speed toward a cap set by the stage and game mode. Update then
 * ticks the power-up and immunity timers and moves the germ while the world Offset scrolls, and
 * Draw(sb, lightning, offset) renders the current Frame. Setting GameOver to true starts a death:
 * stats and power-ups are cleared and a respawn countdown runs inside Update until the germ is put
 * back at the left of the title-safe area. Power-ups start through the write-only Vacuum,
 * TimeStopper and FastTurn properties, which all use MaxPowerCounter as their length, while the
 * 20-frame body, back, wave and lightning animations are static and built by the first instance.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using System.IO.IsolatedStorage;

namespace Catch_A_Cold
{
    internal class GeneratedVirus
    {
        //PLAYER
        public bool VacuumUsed = false;
        public bool WBCHit = false;
        public bool WallHit = false;
        public int SpeedDropCounter = 0;

        public bool TooFarBehind = false;

        //PowerStuff
        public float VacuumCounter = 0;
        public float TimeStopperCounter = 0;
        public float FastTurnCounter = 0;

        public bool Vacuuming = false;
        public bool TimeStopping = false;
        public bool FastTurning = false;

        public bool Winner = false;
        public bool Loser = false;

        public string LoseString = "";
        public int MaxSpeedDropCounter = 3;

        //VIRUS
        public float MaxPowerCounter = 34;

        bool gameOver = false;
        /// <summary>
        /// Immunity drops by one on each living Update. While it is above zero, Hits ignores writes
        /// and Update blinks the fill colour, and each death restarts it at DeathImmunity (120).
        /// </summary>
        public int Immunity = 0; const int DeathImmunity = 120;
        public int PositionFromLast = 0;
        const int DeathPenalty = 60;
        /// <summary>
        /// RespawnTime keeps the full delay chosen at death, while TimeTilRespawn is the value
        /// Update counts down; both start at DeathPenalty until the first death sets them from
        /// PositionFromLast.
        /// </summary>
        public int RespawnTime = DeathPenalty;
        public int TimeTilRespawn = 0;
        /// <summary>
        /// Each death picks one entry at random into LoseString; Next(0, Length) never returns
        /// Length, so every index is in range.
        /// </summary>
        string[] LoseStrings = new string[] {"Ouch!","Watch Out!","Ugh","Aaah!","Sayonara","Bye","R.I.P.","Try Harder","Keep Going",
            "You Can Do Better","Bleh","Maybe Next Time","Don't Do That!","Wow. Just Wow","Ah Ha Ha","What Was That?"};
        public int FlashFrame = 0;
        public int StunnedFrame = 0;
        public float Scale = 2f;
        /// <summary>
        /// The lose strings and the lightning walk share this generator; GenerateVirus replaces it
        /// with a fresh Random.
        /// </summary>
        Random random = new Random();

        public GamePadState gs, PrevGS;
        public KeyboardState ks, PrevKS;
        public PlayerIndex PlayerIndex;
        public RenderTarget2D RenderTarget;

        /// <summary>
        /// RBCCount raises this by one each time the count passes 100, and RequiredRBCs reads it;
        /// CheckStage works from its own stage parameter instead.
        /// </summary>
        public int VirusUpgradeStage = 0;

        public float RotationAmount = .01f;
        public float Speed = 12f;

        public Texture2D FlashTexture;
        public Meter PowerMeter;

        public bool Stunned = false;
        public bool Flashed = false;

        public RenderTarget2D PreBlurTarget;
        public RenderTarget2D BlurTarget1;
        public RenderTarget2D BlurTarget2;
        public int BlurFrame = 0;

        public bool GameOver
        {
            get { return gameOver; }
            set
            {
                // Only the change from alive to dead runs the reset. Setting true again while
                // dead, or setting false, just stores the value, and Deaths is not counted once
                // the menu shows Finished.
                if (value == true && gameOver == false)
                {
                    this.WBCKilled = 0;
                    this.CurrentSurvivalDistance = 0;
                    if (Animations.gameMenu != GameMenu.Finished)
                        this.Deaths++;
                    TopSpeedThisDeath = 0;
                    this.Immunity = DeathImmunity;
                    // Respawn delay grows with PositionFromLast: at 2 places from last the wait is
                    // 60 * 2 = 120 updates; at 0 it is zero, and the germ respawns on the next
                    // update.
                    this.RespawnTime = DeathPenalty * this.PositionFromLast;
                    this.TimeTilRespawn = DeathPenalty * this.PositionFromLast;
                    LoseString = LoseStrings[random.Next(0, LoseStrings.Length)];
                    CurrentSurvivalStreak = 0;

                    FastTurnCounter = 0;
                    FastTurning = false;

                    TimeStopperCounter = 0;
                    TimeStopping = false;

                    VacuumCounter = 0;
                    Vacuuming = false;
                }
                gameOver = value;
            }
        }
        /// <summary>
        /// Every write is clamped to 0..100, so adding 30 to 85 stores 100 and going below zero
        /// stores 0.
        /// </summary>
        public float Power { get { return power; } set { power = value; if (power > 100) power = 100; if (power < 0) power = 0; } }

        private int rbcs = 0;
        public Meter RBCMeter;
        /// <summary>
        /// Crossing 100 subtracts 100 once and raises VirusUpgradeStage by one: going from 95 to
        /// 103 leaves 3 and one stage up, while a single jump to 250 leaves 150 and still only one
        /// stage up.
        /// </summary>
        public int RBCCount { get { return rbcs; } set { rbcs = value; if (rbcs >= 100) { rbcs -= 100; VirusUpgradeStage++; } } }

        private float power = 0;
        /// <summary>
        /// Writing true runs the vacuum for MaxPowerCounter updates (34 by default) and counts a
        /// power-up only if none was running. It also cancels time stopping and zeroes the
        /// fast-turn counter but leaves FastTurning as it was. Writing false does nothing.
        /// </summary>
        public bool Vacuum { set { if (value) { this.VacuumUsed = true; if (!Vacuuming) PowerUpsUsed++; Vacuuming = true; VacuumCounter = MaxPowerCounter; TimeStopping = false; TimeStopperCounter = 0; FastTurnCounter = 0; } } }
        /// <summary>
        /// Has no effect while Vacuuming. Otherwise it restarts the time-stop countdown and zeroes
        /// the other two counters without touching their flags.
        /// </summary>
        public bool TimeStopper { set { if (value) { if (!Vacuuming) { if (!TimeStopping) PowerUpsUsed++; TimeStopping = true; TimeStopperCounter = MaxPowerCounter; FastTurnCounter = 0; VacuumCounter = 0; } } } }
        /// <summary>
        /// Always applies, even during a vacuum or time stop, and zeroes their counters but not
        /// their Vacuuming or TimeStopping flags.
        /// </summary>
        public bool FastTurn { set { if (value) { if (!FastTurning) PowerUpsUsed++; FastTurning = true; FastTurnCounter = MaxPowerCounter; VacuumCounter = 0; TimeStopperCounter = 0; } } }
        /// <summary>
        /// Looks up a count by upgrade stage and difficulty. Any difficulty other than Beginner,
        /// Easy or Normal gets the last figure, so stage 1 on such a difficulty needs 16, and stage
        /// 3 and above needs 70 on every difficulty.
        /// </summary>
        public float RequiredRBCs
        {
            get
            {
                if (VirusUpgradeStage == 0)
                {
                    if (Animations.Difficulty == Difficulty.Beginner)
                        return 3;
                    else if (Animations.Difficulty == Difficulty.Easy)
                        return 4;
                    else if (Animations.Difficulty == Difficulty.Normal)
                        return 6;
                    else
                        return 8;
                }
                else if (VirusUpgradeStage == 1)
                {
                    if (Animations.Difficulty == Difficulty.Beginner)
                        return 6;
                    else if (Animations.Difficulty == Difficulty.Easy)
                        return 8;
                    else if (Animations.Difficulty == Difficulty.Normal)
                        return 12;
                    else
                        return 16;
                }
                else if (VirusUpgradeStage == 2)
                {
                    if (Animations.Difficulty == Difficulty.Beginner)
                        return 15;
                    else if (Animations.Difficulty == Difficulty.Easy)
                        return 20;
                    else if (Animations.Difficulty == Difficulty.Normal)
                        return 30;
                    else
                        return 40;
                }
                else
                {
                    return 70;
                }
            }
        }

        //Multiplayer
        public bool NotLocal = false;
        /// <summary>
        /// Targets for a remote germ: when NotLocal is set, CheckStage eases Rotation and
        /// Position.X toward them a step at a time.
        /// </summary>
        public float EndRotation = 0;
        public float EndPosY = 0;
        public float EndPosX = 0;
        public float NetworkSpeed = 0;

        //Stats
        public int WBCKilled = 0;
        public int TotalRBCs = 0;
        public int Deaths = 0;
        public int SecondsStunned = 0;
        public int PowerUpsUsed = 0;
        public int TotalDNA = 0;
        public int CurrentSurvivalStreak = 0;
        public int LongestSurvivalStreak = 0;
        public float CurrentSurvivalDistance = 0;
        public float TopSpeed = 0;
        public float TopSpeedThisDeath = 0;

        /// <summary>
        /// These are static, so every instance shares the same frames. The first constructor fills
        /// them, later ones reuse them, and each instance tints them with its own FillColor when
        /// drawing.
        /// </summary>
        private static Texture2D[] Animation = null;
        private static Texture2D[] WaveAnimation = null;
        private static Texture2D[] BackAnimation = null;
        private static Texture2D[] LightningAnimation = null;
        private int frame = 0;
        public Color FillColor;
        public Vector2 Position, Offset;
        GraphicsDevice graphics;

        private int wavesCount;
        private float waveHeight;
        private int spikes;

        /// <summary>
        /// Treats Position as the top-left corner and scales by the current frame's size.
        /// </summary>
        public Rectangle Rect { get { return new Rectangle((int)Position.X, (int)Position.Y, (int)(Texture.Width * this.Scale), (int)(Texture.Height * this.Scale)); } }
        /// <summary>
        /// The modulo is only a guard; the Frame setter already wraps single steps back into 0..19.
        /// </summary>
        public float Width { get { return Animation[Frame % Animation.Length].Width * Scale; } }
        public float Height { get { return Animation[Frame % Animation.Length].Height * Scale; } }
        public Texture2D Texture { get { while (true)try { return Animation[Frame]; } catch { } } }
        /// <summary>
        /// Wraps by a single length, so -1 becomes 19 and 20 becomes 0; a value beyond ±20 would
        /// stay out of range. Whenever the index lands on 0 while waves is off, Whoosh plays, which
        /// is once per 20-frame cycle.
        /// </summary>
        private int Frame { get { return frame; } set { frame = value; if (frame < 0) frame += Animation.Length; if (frame >= Animation.Length) frame -= Animation.Length; if (!waves && frame == 0)Whoosh.Play(); } }
        /// <summary>
        /// Changing the mode also makes sure lightning frames exist, sizing them from the current
        /// body frame if none were made yet.
        /// </summary>
        public bool Waves { get { return waves; } set { waves = value; if (LightningAnimation == null) LightningAnimation = GenerateLightningCover(Animation[Frame].Width); } }
        bool waves;

        public float Rotation;
        int hits = 3;
        /// <summary>
        /// Writes are dropped while Immunity is above zero. A value of 0 or below starts a death
        /// through GameOver, and that setter sets Immunity, so later hits are ignored until it runs
        /// out again.
        /// </summary>
        public int Hits
        {
            get
            {
                return hits;
            }
            set
            {
                if (Immunity <= 0)
                {
                    hits = value;
                    if (hits <= 0)
                    {
                        GameOver = true;
                    }
                }
            }
        }

        SoundEffect Whoosh, sePowerUp;

        /// <summary>
        /// graphics must be stored before GenerateVirus and GenerateLightningCover, since both
        /// create textures on it. waves is false while the lightning frames are built, so they span
        /// the whole width.
        /// </summary>
        public GeneratedVirus(GraphicsDevice graphics, Color FillColor, ContentManager Content)
        {
            sePowerUp = Content.Load<SoundEffect>("SoundEffects\\PowerUp");
            Whoosh = Content.Load<SoundEffect>("SoundEffects\\Whoosh");

            this.graphics = graphics;
            this.FillColor = FillColor;
            // Both 20-frame sets load from numbered assets, Virus0..Virus19 and Back0..Back19, and
            // only on the first construction.
            if (Animation == null)
            {
                Animation = new Texture2D[20];
                for (int i = 0; i < Animation.Length; i++)
                {
                    Animation[i] = Content.Load<Texture2D>("Viral\\Virus\\Virus" + i);
                }
                BackAnimation = new Texture2D[20];
                for (int i = 0; i < BackAnimation.Length; i++)
                {
                    BackAnimation[i] = Content.Load<Texture2D>("Viral\\Virus\\Back" + i);
                }
            }
            if (WaveAnimation == null)
            {
                // Frames come out 128 by 21 pixels, since height is width / 6 with integer
                // division.
                WaveAnimation = GenerateVirus(128);
            }
            waves = false;
            if (LightningAnimation == null)
                LightningAnimation = GenerateLightningCover(128);
            // Half size; Width, Height, Rect and Draw all multiply by Scale.
            this.Scale = .5f;
            CheckStage(0);
        }
        /// <summary>
        /// Nudges Speed by 0.2 per call toward a target picked by stage and game mode, and steps a
        /// remote germ's pose toward its network targets. Stage 0 aims at 12: a dead germ above 12
        /// is snapped to 12 and then lowered to 11.8, which the next call raises back.
        /// </summary>
        public void CheckStage(int stage)
        {
            if (stage == 0)
            {
                if (Speed < 12)
                {

                    Speed += .2f;
                    if (Speed > 12)
                        Speed = 12;
                }
                if (Speed > 12)
                {
                    if (GameOver)
                        Speed = 12;
                    Speed -= .2f;
                }
            }
            else if (stage > 0)
            {
                if (!Waves)
                {
                    Waves = true;
                }
                // Below 20 the germ always speeds up first, whatever the mode; the caps below
                // apply only once Speed is at least 20.
                if (Speed < 20)
                {
                    Speed += .2f;
                    if (Speed > 20)
                        Speed = 20;
                }
                else if (Animations.GameType != GameType.SinglePlayer && Animations.GameMode == Mode.Speedy)
                {
                    // Speedy multiplayer lets Speed run up to 40 before trimming; a dead germ
                    // above 40 drops to 30 and then 29.8.
                    if (Speed > 40)
                    {
                        if (GameOver)
                            Speed = 30;
                        Speed -= .2f;
                    }
                }
                else if (Animations.GameType == GameType.SinglePlayer && (Animations.SinglePlayerGameType == SinglePlayerGameType.Shooter || Animations.SinglePlayerGameType == SinglePlayerGameType.SizeMatters))
                {
                    // Single-player Shooter and SizeMatters trim anything above 15. A speed of 20
                    // becomes 19.8 here, and the branch above lifts it back to 20 on the next
                    // call.
                    if (Speed > 15)
                    {
                        if (GameOver)
                            Speed = 15;
                        Speed -= .2f;
                    }
                }
                else if (Speed > 20)
                {
                    if (GameOver)
                        Speed = 20;
                    Speed -= .2f;
                }
            }
            // Past stage 2 the same cap runs a second time in the same call, so extra speed falls
            // twice as fast: at 25 in a race with neither special mode, one call gives 24.8 and
            // then 24.6.
            if (stage > 2)
            {
                if (Animations.GameType != GameType.SinglePlayer && Animations.GameMode == Mode.Speedy)
                {
                    if (Speed > 40)
                    {
                        if (GameOver)
                            Speed = 30;
                        Speed -= .2f;
                    }
                }
                else if (Animations.GameType == GameType.SinglePlayer && (Animations.SinglePlayerGameType == SinglePlayerGameType.Shooter || Animations.SinglePlayerGameType == SinglePlayerGameType.SizeMatters))
                {
                    if (Speed > 15)
                    {
                        if (GameOver)
                            Speed = 15;
                        Speed -= .2f;
                    }
                }
                else if (Speed > 20)
                {
                    if (GameOver)
                        Speed = 20;
                    Speed -= .2f;
                }
                // Raises RotationAmount from its starting 0.01; nothing here sets it back.
                this.RotationAmount = .015f;
            }
            // Outside single-player and when not vacuuming, speed above 70 loses 15% of the excess
            // per call: 90 becomes 70 + 20 × 0.85 = 87.
            if (Speed > 70 && !Vacuuming)
            {
                if (Animations.GameType != GameType.SinglePlayer)
                    Speed = 70 + (Speed - 70) * .85f;
            }

            // A remote germ closes on its target by at most 0.07 radians and 5 pixels per call: X
            // at 100 with EndPosX 112 goes to 105, then 110, then clamps to 112.
            if (NotLocal)
            {
                if (EndRotation > Rotation)
                {
                    Rotation += .07f;
                    if (EndRotation < Rotation)
                        Rotation = EndRotation;
                }
                else
                {
                    Rotation -= .07f;
                    if (EndRotation > Rotation)
                        Rotation = EndRotation;
                }
                if (EndPosX > Position.X)
                {
                    Position.X += 5;
                    if (EndPosX < Position.X)
                        Position.X = EndPosX;
                }
                else
                {
                    Position.X -= 5;
                    if (EndPosX > Position.X)
                        Position.X = EndPosX;
                }
                // Y is corrected only by a jump, and only when off by more than 300 pixels;
                // Update's local movement leaves smaller gaps alone.
                if (Math.Abs(Position.Y - EndPosY) > 300)
                {
                    Position.Y = EndPosY;
                }
            }

        }
        /// <summary>
        /// CheckStage runs first, so the movement below already uses this call's speed change.
        /// </summary>
        public void Update(int stage)
        {
            CheckStage(stage);
            if (!GameOver)
            {

                // The power-up counters and Immunity keep falling below zero. The power-up setters
                // reload the counters to MaxPowerCounter, and the GameOver setter reloads Immunity
                // to DeathImmunity.
                TimeStopperCounter--;
                VacuumCounter--;
                FastTurnCounter--;
                Immunity--;
                // Math.IEEERemainder gives 0 for every multiple of 6, so the alpha flips every
                // sixth update during immunity: from 120 it flips at 114, 108 and so on.
                if (Math.IEEERemainder(Immunity, 6) == 0)
                {
                    if (FillColor.A != 0)
                        FillColor = new Color(FillColor.R, FillColor.G, FillColor.B, (byte)0);
                    else
                        FillColor = new Color(FillColor.R, FillColor.G, FillColor.B, (byte)255);
                }
                // Leaves the germ fully opaque once immunity ends, even if the flip above has just
                // cleared the alpha on a multiple of 6.
                if (Immunity <= 0)
                    FillColor = new Color(FillColor.R, FillColor.G, FillColor.B, (byte)255);
            }
            else
            {
                // While dead the germ halves its speed each update down to a floor of 2, for
                // example 12, 6, 3, 2.
                Speed /= 2;
                if (Speed < 2)
                    Speed = 2;
                TimeTilRespawn--;
                // Setting GameOver to false here skips the setter's reset, which runs only on the
                // change to true, so the lines below clear the stun, flash and blur state
                // themselves.
                if (TimeTilRespawn <= 0)
                {
                    GameOver = false;
                    Power = 0;
                    Stunned = false;
                    Flashed = false;
                    FlashTexture = null;
                    StunnedFrame = 0;
                    FlashFrame = 0;
                    BlurFrame = 0;

                    // PowerMeter must be assigned before the first respawn, because it is written
                    // here without a check.
                    PowerMeter.Count = 0;

                    // X is half a sprite width inside the title-safe area's left edge, and Y is
                    // the area's middle less half a sprite height.
                    Position = new Vector2(graphics.Viewport.TitleSafeArea.X + Width / 2, graphics.Viewport.TitleSafeArea.Y + graphics.Viewport.TitleSafeArea.Height / 2 - Height / 2);
                    Rotation = 0;
                }
            }
            // TopSpeedThisDeath is written only when the all-time TopSpeed is beaten; otherwise it
            // keeps the 0 set by the last death.
            if (Speed > TopSpeed)
            { TopSpeed = Speed; TopSpeedThisDeath = Speed; }

            // The world scrolls by the forward component of the velocity; a living germ climbs or
            // dives by the sideways one, while a dead germ's screen X moves the other way so it
            // stays in place.
            CurrentSurvivalDistance += (float)(Math.Cos(Rotation) * Speed);
            Offset.X += (float)(Math.Cos(Rotation) * Speed);
            if (GameOver)
                Position.X -= (float)(Math.Cos(Rotation) * Speed);
            else
                Position.Y += (float)(Math.Sin(Rotation) * Speed);
            // Frame, and with it the Whoosh sound, moves on only while alive.
            if (!GameOver)
                Frame++;
            // Adds one per update spent stunned.
            if (Stunned)
                SecondsStunned++;

            SpeedDropCounter--;

            // The streak grows even while dead; only the GameOver setter resets it.
            CurrentSurvivalStreak++;
            if (CurrentSurvivalStreak > LongestSurvivalStreak)
                LongestSurvivalStreak = CurrentSurvivalStreak;
        }
        /// <summary>
        /// Draws at Position minus the passed offset, not the Offset field. Each texture's origin
        /// is its centre, so Rotation spins the germ about Position.
        /// </summary>
        public void Draw(SpriteBatch sb, bool lightning, Vector2 Offset)
        {
            // Without waves only the generated wave frame is drawn, sized to the loaded body
            // frame's scaled size rather than its own.
            if (!Waves)
                sb.Draw(WaveAnimation[Frame], new Rectangle((int)(Position.X - Offset.X), (int)Position.Y, (int)(Animation[Frame].Width * Scale), (int)(Animation[Frame].Height * Scale)), null, FillColor, Rotation, new Vector2(WaveAnimation[Frame].Width / 2, WaveAnimation[Frame].Height / 2), SpriteEffects.None, 0);
            else
            {
                // The back frame is drawn first so the body frame lands over it.
                sb.Draw(BackAnimation[Frame], new Rectangle((int)(Position.X - Offset.X), (int)Position.Y, (int)(BackAnimation[Frame].Width * Scale), (int)(BackAnimation[Frame].Height * Scale)), null, FillColor, Rotation, new Vector2(BackAnimation[Frame].Width / 2, BackAnimation[Frame].Height / 2), SpriteEffects.None, 0);
                sb.Draw(Animation[Frame], new Rectangle((int)(Position.X - Offset.X), (int)Position.Y, (int)(Animation[Frame].Width * Scale), (int)(Animation[Frame].Height * Scale)), null, FillColor, Rotation, new Vector2(Animation[Frame].Width / 2, Animation[Frame].Height / 2), SpriteEffects.None, 0);
            }
            if (lightning)
            {
                // Drawn in plain white, so the lightning ignores FillColor and its immunity blink.
                sb.Draw(LightningAnimation[Frame], new Rectangle((int)(Position.X - Offset.X), (int)Position.Y, (int)(Animation[Frame].Width * Scale), (int)(Animation[Frame].Height * Scale)), null, Color.White, Rotation, new Vector2(LightningAnimation[Frame].Width / 2, LightningAnimation[Frame].Height / 2), SpriteEffects.None, 0);
            }
        }
        /// <summary>
        /// Builds 20 frames of a white outline germ with a sine-wave tail, pixel by pixel; Draw
        /// supplies the tint. The shape grows and shrinks over the cycle through percent and eta,
        /// which rise and fall across the frames.
        /// </summary>
        public Texture2D[] GenerateVirus(int width)
        {
            // wavesCount is 2 or 3 sine cycles, and waveHeight is 0.5 to 0.799 of full amplitude
            // unless Waves is on.
            random = new Random();
            wavesCount = random.Next(2, 4);
            if (Waves)
                waveHeight = 1f;
            else
                waveHeight = (float)random.Next(500, 800) / 1000;
            spikes = random.Next(4, 6);
            Texture2D[] tex = new Texture2D[20];
            for (int i = 0; i < tex.Length; i++)
            {
                // Each frame starts fully transparent, and the default(Color) checks below treat
                // such pixels as empty.
                tex[i] = new Texture2D(graphics, width, width / 6);
                Color[] data = new Color[tex[i].Width * tex[i].Height];
                Color col = Color.White;
                float x = 0;
                float percent = 0;
                // percent forms a triangle over the frames and maps 0..1 onto 1/6..1: frame 0
                // gives 0.2/1.2 ≈ 0.167, frame 5 gives 0.7/1.2 ≈ 0.583, and frame 10 gives 1.
                percent = i / (float)tex.Length;
                if (percent > .5f)
                    percent = 1f - percent;
                percent /= .5f;
                percent += .2f;
                percent *= 1.0f / 1.2f;
                // eta = 2·percent², folded back above 1, so it peaks at 1 when percent ≈ 0.707 and
                // returns to 0 at frame 10; frame 5 gives 2 × 0.583² ≈ 0.68.
                float eta = (float)Math.Pow(percent, 2);
                eta *= 2;
                if (eta > 1)
                    eta = 2 - eta;

                data = new Color[tex[i].Width * tex[i].Height];

                // The tail runs in the left half. It starts between W/8 and W/4 depending on eta
                // (16 to 32 for width 128) and has wavesCount sine cycles across W/2, with
                // amplitude scaled by waveHeight and eta.
                if (!Waves)
                    for (x = tex[i].Width / 8 * eta + tex[i].Width / 8; x < tex[i].Width / 2; x++)
                    {
                        float y = (int)(waveHeight * eta * (Math.Sin((float)x / (tex[i].Width / 2) * 2 * Math.PI * wavesCount) * ((tex[i].Height - 3) / 2)) + tex[i].Height / 2 + 1);
                        // Each outline point is thickened into a plus shape, and a neighbour is
                        // filled only where still empty, so pixels already set keep their colour.
                        data[(int)x + (int)(y * tex[i].Width)] = col;
                        if (y >= 1)
                            if (data[(int)x + (int)(y - 1) * tex[i].Width] == default(Color))
                                data[(int)x + (int)(y - 1) * tex[i].Width] = col;
                        if (data[(int)x + (int)(y + 1) * tex[i].Width] == default(Color))
                            data[(int)x + (int)(y + 1) * tex[i].Width] = col;
                        if (data[(int)(x - 1 + y * tex[i].Width)] == default(Color))
                            data[(int)(x - 1 + y * tex[i].Width)] = col;
                        if (data[(int)(x + 1 + y * tex[i].Width)] == default(Color))
                            data[(int)(x + 1 + y * tex[i].Width)] = col;
                    }


                // The body starts at the centre column ellipseRad and reaches right to ellipseRadx
                // (96 plus up to 32 more as percent falls, for width 128); its half-height
                // ellipseRady grows with percent from 9 toward 18.5.
                float ellipseRady = ((tex[i].Height - 2) / 2) + (float)percent * (tex[i].Height - 2) / 2f;
                float ellipseRad = tex[i].Width / 2;

                float ellipseRadx = 2 * tex[i].Width / 8 + (tex[i].Width / 2) + (tex[i].Width / 4) * (1 - percent);

                // Horizontal radii of the two rounded ends: the left cap is ellipseRadx/14 and the
                // right cap ellipseRadx/3.5, both shrinking with percent.
                float innerEllipseRad = ellipseRadx / 14 * percent;
                float innerEllipseRadx = ellipseRadx / 3.5f * percent;

                // The cap height, 2·ellipseRady − (H − 2), is the span between ellipseRady and its
                // mirror about the middle row.
                float height = (ellipseRady - (tex[i].Height - 2 - ellipseRady));
                // info holds, per cap column, the upper (Low) and lower (High) outline rows,
                // giving the fill loop its bounds.
                OddsNEnds.DualAnswer[] info = new OddsNEnds.DualAnswer[(int)(ellipseRadx - innerEllipseRadx - 1)];

                // Stepping down the cap 0.01 rows at a time lets the steep ends of the ellipse
                // still reach each column.
                for (float q = 0; q < height; q += .01f)
                {
                    // The square-root term equals a·√(b² − (q − b)²)/b, with a the cap radius and
                    // b half the height, which is the ellipse's half-width at that row. The
                    // +0.0001 keeps the divisor above zero when height is 0, and subtracting the
                    // term draws a left-facing arc.
                    x = ellipseRad + innerEllipseRad - (int)(Math.Sqrt(Math.Pow(height / 2, 2) * Math.Pow(innerEllipseRad, 2) * (Math.Pow(height / 2, 2) - Math.Pow(q - height / 2, 2))) / (Math.Pow(height / 2 + .0001, 2)));
                    int y = (int)(tex[i].Height - 2 - ellipseRady + q);
                    // Rows below the middle row record High for that column and rows above record
                    // Low.
                    if (y > tex[i].Height / 2)
                        info[(int)x - (int)ellipseRad].High = y;

                    else
                        info[(int)x - (int)ellipseRad].Low = y;
                    data[(int)x + y * tex[i].Width] = col;
                    if (q >= 1)
                        if (data[(int)x + (y - 1) * tex[i].Width] == default(Color))
                            data[(int)x + (y - 1) * tex[i].Width] = col;
                    if (data[(int)x + (y + 1) * tex[i].Width] == default(Color))
                        data[(int)x + (y + 1) * tex[i].Width] = col;
                    if (data[(int)(x - 1 + y * tex[i].Width)] == default(Color))
                        data[(int)(x - 1 + y * tex[i].Width)] = col;
                    if (data[(int)(x + 1 + y * tex[i].Width)] == default(Color))
                        data[(int)(x + 1 + y * tex[i].Width)] = col;
                }

                // Fills the left cap column by column between its outline rows with alpha 1.5 ×
                // 0.6 × yPart × xPart, at most 0.9, fading toward the edges.
                for (x = ellipseRad; x < ellipseRad + innerEllipseRad; x++)
                {
                    float xPart = 1 - (float)Math.Abs((x - ellipseRad - (ellipseRadx - tex[i].Width / 2) / 2) / ((ellipseRadx) / 2));

                    for (int y = (int)info[(int)(x - ellipseRad)].Low + 1; y < (int)info[(int)(x - ellipseRad)].High; y++)
                    {
                        float yPart = 1 - (Math.Abs(y - (tex[i].Height - 2) / 2f) / ((tex[i].Height / 2) * percent));
                        yPart *= .6f;
                        // The channels pass through floats divided by 256, so white becomes about
                        // 0.996 before the alpha applies.
                        data[(int)x + y * tex[i].Width] = new Color((float)col.R / 256, (float)col.G / 256, (float)col.B / 256, (1.5f * yPart * xPart));
                    }
                }
                // The middle section reuses one info slot per column for its upper and lower
                // edges.
                info = new OddsNEnds.DualAnswer[1];
                for (x = ellipseRad + innerEllipseRad; x < ellipseRadx - innerEllipseRadx; x++)
                {
                    // Each edge dips by (1 − cos 2πt)·(ellipseRady/12)·percent as t runs 0..1
                    // across the section, so the waist is narrowest at its middle: with
                    // ellipseRady 18.5 and percent 1 the dip reaches about 3 rows.
                    int y = (int)((1 - Math.Cos((x - (ellipseRad + innerEllipseRad)) / ((ellipseRadx - innerEllipseRadx) - (ellipseRad + innerEllipseRad)) * 1 * 2 * Math.PI)) * (ellipseRady / 12) * percent);
                    y = (int)(ellipseRady - y);
                    info[0].High = y;
                    data[(int)x + y * tex[i].Width] = col;
                    if (y >= 1)
                        if (data[(int)x + (y - 1) * tex[i].Width] == default(Color))
                            data[(int)x + (y - 1) * tex[i].Width] = col;
                    if (data[(int)x + (y + 1) * tex[i].Width] == default(Color))
                        data[(int)x + (y + 1) * tex[i].Width] = col;
                    if (data[(int)(x - 1 + y * tex[i].Width)] == default(Color))
                        data[(int)(x - 1 + y * tex[i].Width)] = col;
                    if (data[(int)(x + 1 + y * tex[i].Width)] == default(Color))
                        data[(int)(x + 1 + y * tex[i].Width)] = col;
                    // Mirrors the lower edge about the body's middle row to get the upper edge.
                    y = tex[i].Height - 2 - y;
                    info[0].Low = y;
                    data[(int)x + y * tex[i].Width] = col;
                    if (y >= 1)
                        if (data[(int)x + (y - 1) * tex[i].Width] == default(Color))
                            data[(int)x + (y - 1) * tex[i].Width] = col;
                    if (data[(int)x + (y + 1) * tex[i].Width] == default(Color))
                        data[(int)x + (y + 1) * tex[i].Width] = col;
                    if (data[(int)(x - 1 + y * tex[i].Width)] == default(Color))
                        data[(int)(x - 1 + y * tex[i].Width)] = col;
                    if (data[(int)(x + 1 + y * tex[i].Width)] == default(Color))
                        data[(int)(x + 1 + y * tex[i].Width)] = col;
                    // Fills between the two edges with the same alpha gradient as the caps.
                    for (int y2 = (int)info[0].Low + 1; y2 < (int)info[0].High; y2++)
                    {
                        float xPart = 1 - (float)Math.Abs((x - ellipseRad - (ellipseRadx - tex[i].Width / 2) / 2) / ((ellipseRadx) / 2));

                        float yPart = 1 - (Math.Abs(y2 - (tex[i].Height - 2) / 2f) / ((tex[i].Height / 2) * percent));
                        yPart *= .6f;
                        data[(int)x + y2 * tex[i].Width] = new Color((float)col.R / 256, (float)col.G / 256, (float)col.B / 256, (1.5f * yPart * xPart));


                    }
                }
                // The right cap repeats the left cap's steps, adding the arc instead of
                // subtracting it and indexing info from the cap's first column.
                info = new OddsNEnds.DualAnswer[(int)(ellipseRadx - innerEllipseRadx - 1)];
                for (float q = 0; q < height; q += .01f)
                {
                    x = ellipseRadx - innerEllipseRadx - 1 + (int)(Math.Sqrt(Math.Pow(height / 2, 2) * Math.Pow(innerEllipseRadx, 2) * (Math.Pow(height / 2, 2) - Math.Pow(q - height / 2, 2))) / (Math.Pow(height / 2 + .0001, 2)));
                    int y = (int)(tex[i].Height - 2 - ellipseRady + q);
                    if (y > tex[i].Height / 2)
                        info[(int)x - (int)(ellipseRadx - 1 - innerEllipseRadx)].High = y;
                    else
                        info[(int)x - (int)(ellipseRadx - 1 - innerEllipseRadx)].Low = y;
                    data[(int)x + y * tex[i].Width] = col;
                    if (y >= 1)
                        if (data[(int)x + (y - 1) * tex[i].Width] == default(Color))
                            data[(int)x + (y - 1) * tex[i].Width] = col;
                    if (data[(int)x + (y + 1) * tex[i].Width] == default(Color))
                        data[(int)x + (y + 1) * tex[i].Width] = col;
                    if (data[(int)(x - 1 + y * tex[i].Width)] == default(Color))
                        data[(int)(x - 1 + y * tex[i].Width)] = col;
                    if (data[(int)(x + 1 + y * tex[i].Width)] == default(Color))
                        data[(int)(x + 1 + y * tex[i].Width)] = col;
                }

                for (x = ellipseRadx - 1 - innerEllipseRadx; x < ellipseRadx - 1; x++)
                {
                    float xPart = 1 - (float)Math.Abs((x - ellipseRad - (ellipseRadx - tex[i].Width / 2) / 2) / ((ellipseRadx) / 2));

                    for (int y = (int)info[(int)(x - (ellipseRadx - 1 - innerEllipseRadx))].Low + 1; y < info[(int)(x - (ellipseRadx - 1 - innerEllipseRadx))].High; y++)
                    {
                        float yPart = 1 - (Math.Abs(y - (tex[i].Height - 2) / 2f) / ((tex[i].Height * percent) / 2));
                        yPart *= .6f;
                        data[(int)x + y * tex[i].Width] = new Color((float)col.R / 256, (float)col.G / 256, (float)col.B / 256, (1.5f * yPart * xPart));
                    }
                }
                // Uploads the finished pixels into this frame's texture.
                tex[i].SetData(data);
            }
            return tex;
        }
        /// <summary>
        /// Builds 20 frames of a pale blue-and-white zigzag mirrored about the middle row, which
        /// Draw lays over the germ when its lightning flag is set.
        /// </summary>
        public Texture2D[] GenerateLightningCover(int size)
        {
            Color col = new Color(.6f, .6f, 1f, 1f);
            // width here is the frame height, size/6 (21 for size 128), and the zigzag stays
            // within about width/2 − 2 rows of the middle.
            int width = size / 6;
            Texture2D[] tex = new Texture2D[20];
            int[] prevY = new int[size];

            for (int z = 0; z < tex.Length; z++)
            {
                tex[z] = new Texture2D(graphics, size, size / 6);
                Color[] data = new Color[tex[z].Width * tex[z].Height];
                float speed = 1f;
                int dir = 1;
                // Only even frames draw a new random path. Each odd frame redraws the previous
                // frame's offsets with step 1, so frames come in pairs sharing one bolt, and
                // columns the even frame stepped over still hold 0 and land on the middle row.
                if (z % 2 == 0)
                    prevY = new int[size];
                // The start row is drawn from 0..size−1, but the clamp below pulls it within
                // ±(width/2 − 2): for size 128, 50 becomes 51 and then 8.
                int prev = random.Next(0, size);
                float start = 0;
                // With Waves on, the bolt starts at size/2 − size/8 (48 for size 128), leaving the
                // leftmost part bare.
                if (Waves)
                    start = size / 2 - size / 8;
                for (float x = start; x < size - 1; x += speed)
                {
                    if (z % 2 == 0)
                    {
                        // One step in ten reverses the direction and picks a new step of 0.5 to
                        // 1.49 columns.
                        if (random.Next(0, 10) == 0)
                        {
                            dir = -dir;
                            speed = (float)random.Next(50, 150) / 100;
                        }
                        prevY[(int)x] = prev + dir;
                        if (prevY[(int)x] >= width / 2 - 1)
                            prevY[(int)x] = width / 2 - 2;
                        else if (prevY[(int)x] <= -width / 2 + 1)
                            prevY[(int)x] = -width / 2 + 2;
                        prev = prevY[(int)x];
                    }
                    // Each point is white with four pale-blue neighbours, shifted by width/2 so
                    // that offset 0 is the middle row.
                    data[(int)x + (prevY[(int)x] + width / 2) * tex[z].Width] = Color.White;
                    data[(int)(x - 1) + (prevY[(int)x] + width / 2) * tex[z].Width] = col;
                    data[((int)x + 1) + (prevY[(int)x] + width / 2) * tex[z].Width] = col;
                    data[((int)x) + (prevY[(int)x] + 1 + width / 2) * tex[z].Width] = col;
                    data[((int)x) + (prevY[(int)x] - 1 + width / 2) * tex[z].Width] = col;
                    // Negating the stored offset draws the mirror point. It also leaves the
                    // negated value for the next odd frame, which draws the same pair in the
                    // opposite order.
                    prevY[(int)x] = -prevY[(int)x];
                    data[((int)x) + (prevY[(int)x] + width / 2) * tex[z].Width] = Color.White;
                    data[(int)(x - 1) + (prevY[(int)x] + width / 2) * tex[z].Width] = col;
                    data[((int)x + 1) + (prevY[(int)x] + width / 2) * tex[z].Width] = col;
                    data[((int)x) + (prevY[(int)x] + 1 + width / 2) * tex[z].Width] = col;
                    data[((int)x) + (prevY[(int)x] - 1 + width / 2) * tex[z].Width] = col;
                }

                tex[z].SetData(data);
            }
            return tex;
        }
    }
}
