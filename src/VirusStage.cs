#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using System.Xml.Serialization;
#endregion

namespace Catch_A_Cold
{
    public partial class VirusStage : Microsoft.Xna.Framework.DrawableGameComponent
    {
        public event ToMainMenu MainMenu;

        #region Constants
        private const int DistanceBeforeDestroyed = 30000;
        private const int PowerAddedFromPowers = 30;
        private const int GameOverCounterMax = 25;
        private const int SwitchingTime = 60;
        private const float AminoAcidBoost = 9;
        private const float RedBloodCellBoost = 6;
        private const int TimeBeforeNextPlay = 150;
        private const int HintDuration = 157;
        #endregion

        #region Variables

        bool NewAwards;
        bool Saved;
        int SinglePlayerFrame;

        private float TargetSpeed
        {
            get
            {
                // Single player only. Any level other than I, II or III gives 0.
                if (Animations.SinglePlayerLevel == SinglePlayerLevel.I)
                    return 4000;
                else if (Animations.SinglePlayerLevel == SinglePlayerLevel.II)
                    return 8000;
                else if (Animations.SinglePlayerLevel == SinglePlayerLevel.III)
                    return 10000;
                else
                    return 0;
            }
        }
        private float TargetDistance
        {
            get { return 30000; }
        }
        private float TargetBlindDistance
        {
            get { return 25000; }
        }
        private int MaxBulletCounter
        {
            get { if (Animations.SinglePlayerLevel == SinglePlayerLevel.I) return 15; else if (Animations.SinglePlayerLevel == SinglePlayerLevel.II) return 20; else return 25; }
        }
        private int TargetWBCDestroy
        {
            get { if (Animations.SinglePlayerLevel == SinglePlayerLevel.I) return 8; else if (Animations.SinglePlayerLevel == SinglePlayerLevel.II) return 13; else return 13; }
        }
        private int DistanceToWin
        {
            get {
                // Single player has no win distance. Multiplayer uses a distance set by the mode,
                // and 500000 for any mode not listed.
                if (Animations.GameType == GameType.SinglePlayer)
                    return 0;
                else if (Animations.GameMode == Mode.Sprint) return 50000;
                else if (Animations.GameMode == Mode.Normal) return 100000;
                else if (Animations.GameMode == Mode.Speedy) return 50000;
                else if (Animations.GameMode == Mode.Powerful) return 50000;
                else return 500000;
            }
        }

        List<Bullet> Bullets;
        int BulletCounter;

        float PulsatingTime = 35F;
        float CurrentPulseTime;

        TimeSpan StartGameTime;
        TimeSpan EndGameTime;
        TimeSpan NetworkTime;

        bool Switching = false;
        float SwitchCount = 0;
        float CurrentRotation = 0;

        float rot;

        int GameOverStage = 0;
        int GameOverCounter = 0;

        int TotalTime;

        GeneratedVirus[] Player = new GeneratedVirus[4];
        DistanceMeter distanceMeter;

        public Player[] playerData;
        public delegate void ToMainMenu(Player[] player);

        bool isPaused;

        Effect effect;
        SpriteFont Kootenay;

        int Players = 2;

        int PlaqueLaunchingFrame = 0;

        Background background;

        List<WhiteBloodCell> StorageWBC;
        List<WhiteBloodCell> WBC;
        List<RedBloodCell> RBC;
        List<Trinity> Trinities;
        List<Vacuum> Vacuums;
        List<TimeStopper> TimeStoppers;
        List<FastTurn> FastTurns;
        List<StunRod> StunRods;
        List<FlashMine> FlashMines;
        List<SmallPlaqueBlob> SmallPlaqueBlobs;
        List<LargePlaqueBlob> LargePlaqueBlobs;
        List<AminoAcid> AminoAcids;
        List<Switcher> Switchers;
        List<SpeedDrop> SpeedDrops;

        int DefaultEndCounter = 120;
        int EndCounter = 120;

        int BlurDuration = 500;
        int FlashDuration = 120;

        int PowerfulDivisor = 3;

        bool PlaqueLaunching;
        bool TimeStopping;

        Random random;
        Viewport view;

        Thread LoadThread1;
        Thread LoadThread2;
        Thread LoadThread3;
        Thread LoadThread;

        SpriteBatch spriteBatch;

        Song[] ViralSong = new Song[2];
        bool IsPlayingSong;
        int StartTime = 0;
        int CurrentSong = 0;

        SoundEffect seGroundCollision;
        SoundEffect seEndGameText;
        SoundEffect seFinish;

        SpriteFont MessageFont;

        string NetworkData = "";
        int TotalReady;
        bool YouReady;

        AmoebaForm frmSessionEnded;

        bool AbleToUpdate;
        bool EndLoading = false;
        bool Loading = true;
        bool firstGo = true;

        string PreGameHint;
        int HintFrames;

        LoadingScreen loadScreen;
        int loadPercent;

        #region Chances
        private int StunDuration
        {
            // Stun length grows with difficulty: 91, 125, 200, then 250 for any harder setting.
            get { if (Animations.Difficulty == Difficulty.Beginner) return 91; else if (Animations.Difficulty == Difficulty.Easy) return 125; else if (Animations.Difficulty == Difficulty.Normal) return 200; else return 250; }
        }
        private float StartingWBCChance
        {
            get { if (Animations.Difficulty == Difficulty.Beginner) return 150; else if (Animations.Difficulty == Difficulty.Easy) return 150; else if (Animations.Difficulty == Difficulty.Normal) return 150; else return 150; }
        }
        private float NewWBCChance;
        private float NewAminoAcidChance
        {
            get
            {
                // Every chance below uses the highest upgrade stage among the current players, so
                // one upgraded player changes spawns for everyone.
                int VirusUpgrade = 0;
                for (int i = 0; i < Players; i++)
                    if (Player[i].VirusUpgradeStage > VirusUpgrade)
                        VirusUpgrade = Player[i].VirusUpgradeStage;
                int Value = 0;
                // Upgrade stage 2 or above uses 45, stage 1 uses 105, and stage 0 uses 400, the
                // same at every difficulty.
                if (VirusUpgrade >= 2)
                {
                    if (Animations.Difficulty == Difficulty.Beginner) Value = 45;
                    else if (Animations.Difficulty == Difficulty.Easy) Value = 45;
                    else if (Animations.Difficulty == Difficulty.Normal) Value = 45;
                    else Value = 45;
                }
                else if (VirusUpgrade >= 1)
                {
                    if (Animations.Difficulty == Difficulty.Beginner) Value = 105;
                    else if (Animations.Difficulty == Difficulty.Easy) Value = 105;
                    else if (Animations.Difficulty == Difficulty.Normal) Value = 105;
                    else Value = 105;
                }
                else
                    Value = 400;
                // Integer division in Powerful mode: 400 becomes 133, 105 becomes 35 and 45
                // becomes 15.
                if (Animations.GameMode == Mode.Powerful)
                    Value /= PowerfulDivisor;
                return Value;
            }
        }
        private float NewRBCChance = 45;
        private float TrinityChance
        {
            get {
                int VirusUpgrade = 0;
                for (int i = 0; i < Players; i++)
                    if (Player[i].VirusUpgradeStage > VirusUpgrade)
                        VirusUpgrade = Player[i].VirusUpgradeStage;
                int Value = 0;
                // Trinities need upgrade stage 2 or above. Below that the value is 0 in every
                // mode.
                if (VirusUpgrade >= 2)
                {
                    if (Animations.Difficulty == Difficulty.Beginner) Value = 90;
                    else if (Animations.Difficulty == Difficulty.Easy) Value = 110;
                    else if (Animations.Difficulty == Difficulty.Normal) Value = 140;
                    else Value = 140;
                }
                else
                    Value = 0;
                if (Animations.GameMode == Mode.Powerful)
                    Value /= PowerfulDivisor;
                return Value;
            }
        }
        private float VacuumChance
        {
            get {
                int VirusUpgrade = 0;
                for (int i = 0; i < Players; i++)
                    if (Player[i].VirusUpgradeStage > VirusUpgrade)
                        VirusUpgrade = Player[i].VirusUpgradeStage;
                int Value = 0;
                if (VirusUpgrade >= 2)
                {
                    if (Animations.Difficulty == Difficulty.Beginner) Value = 900;
                    else if (Animations.Difficulty == Difficulty.Easy) Value = 1100;
                    else if (Animations.Difficulty == Difficulty.Normal) Value = 1400;
                    else Value = 1400;
                }
                // Vacuums never appear in Powerful or Speedy mode, even fully upgraded.
                if (Animations.GameMode == Mode.Powerful)
                {
                    Value = 0;
                }
                if (Animations.GameMode == Mode.Speedy)
                    Value = 0;
                return Value;
            }
        }
        private float FastTurnChance
        {
            get {
                int VirusUpgrade = 0;
                for (int i = 0; i < Players; i++)
                    if (Player[i].VirusUpgradeStage > VirusUpgrade)
                        VirusUpgrade = Player[i].VirusUpgradeStage;
                int Value = 0;
                if (VirusUpgrade >= 2)
                {
                    if (Animations.Difficulty == Difficulty.Beginner) Value = 900;
                    else if (Animations.Difficulty == Difficulty.Easy) Value = 1100;
                    else if (Animations.Difficulty == Difficulty.Normal) Value = 1400;
                    else Value = 1400;
                }
                if (Animations.GameMode == Mode.Powerful)
                    Value /= PowerfulDivisor;
                return Value;
            }
        }
        private float TimeStopperChance
        {
            get
            {
                int VirusUpgrade = 0;
                for (int i = 0; i < Players; i++)
                    if (Player[i].VirusUpgradeStage > VirusUpgrade)
                        VirusUpgrade = Player[i].VirusUpgradeStage;
                int Value = 0;
                if (VirusUpgrade >= 2)
                {
                    if (Animations.Difficulty == Difficulty.Beginner) Value = 900;
                    else if (Animations.Difficulty == Difficulty.Easy) Value = 1100;
                    else if (Animations.Difficulty == Difficulty.Normal) Value = 1400;
                    else Value = 1400;
                }
                if (Animations.GameMode == Mode.Powerful)
                    Value /= PowerfulDivisor;
                return Value;
            }
        }
        private float SwitcherChance
        {
            get
            {
                int VirusUpgrade = 0;
                for (int i = 0; i < Players; i++)
                    if (Player[i].VirusUpgradeStage > VirusUpgrade)
                        VirusUpgrade = Player[i].VirusUpgradeStage;
                int Value = 0;
                // Switchers need only upgrade stage 1.
                if (VirusUpgrade >= 1)
                {
                    if (Animations.Difficulty == Difficulty.Beginner) Value = 600;
                    else if (Animations.Difficulty == Difficulty.Easy) Value = 600;
                    else if (Animations.Difficulty == Difficulty.Normal) Value = 600;
                    else Value = 600;
                }
                else
                    Value = 0;
                // Divided by twice the divisor: 600 / 6 = 100 in Powerful mode.
                if (Animations.GameMode == Mode.Powerful)
                    Value /= 2 * PowerfulDivisor;
                return Value;
            }
        }

        private float StunRodChance
        {
            get {
                int VirusUpgrade = 0;
                for (int i = 0; i < Players; i++)
                    if (Player[i].VirusUpgradeStage > VirusUpgrade)
                        VirusUpgrade = Player[i].VirusUpgradeStage;
                // Unlike the others, this value does not depend on the game mode. It only steps
                // down with difficulty: 400, 350, 300, 250.
                if (VirusUpgrade >= 2)
                {
                    if (Animations.Difficulty == Difficulty.Beginner) return 400F;
                    else if (Animations.Difficulty == Difficulty.Easy) return 350F;
                    else if (Animations.Difficulty == Difficulty.Normal) return 300F;
                    else return 250F;
                }
                else
                    return 0F;
            }
        }
        /// <summary>
        /// Steps down with difficulty: 400, 300, 200, 125.
        /// </summary>
        private float FlashMineChance
        {
            get { if (Animations.Difficulty == Difficulty.Beginner) return 400; else if (Animations.Difficulty == Difficulty.Easy) return 300; else if (Animations.Difficulty == Difficulty.Normal) return 200; else return 125; }
        }
        /// <summary>
        /// Steps down with difficulty: 5000, 4000, 2000, 1000.
        /// </summary>
        private float PlaqueLaunchChance
        {
            get { if (Animations.Difficulty == Difficulty.Beginner) return 5000; else if (Animations.Difficulty == Difficulty.Easy) return 4000; else if (Animations.Difficulty == Difficulty.Normal) return 2000; else return 1000; }
        }
        #endregion

        #endregion

        public VirusStage(Game game, Player[] player)
            : base(game)
        {
            playerData = player;
            // Copied once at construction, so it uses the difficulty set at that moment.
            NewWBCChance = StartingWBCChance;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            view = Game.GraphicsDevice.Viewport;
            random = new Random();
            MessageFont = Game.Content.Load<SpriteFont>("MessageFont");
            // Sets the global master volume, which affects every sound effect in the game.
            SoundEffect.MasterVolume = 0.6F;
            seGroundCollision = Game.Content.Load<SoundEffect>("SoundEffects\\Collide_Ground");
            seEndGameText = Game.Content.Load<SoundEffect>("SoundEffects\\EndGameText");
            seFinish = Game.Content.Load<SoundEffect>("SoundEffects\\Finish");
            loadScreen = new LoadingScreen(Game.GraphicsDevice, Game.Content);
            // Switched to the loading menu before the loader thread starts, so the loading screen
            // shows from the first frame.
            Animations.gameMenu = GameMenu.Loading;
            LoadThread = new Thread(new ThreadStart(LoadAllThroughThread));
            LoadThread.Start();
        }

        /// <summary>
        /// Background loader. loadPercent is a progress counter shared with the three helper
        /// threads. Each step adds its own weight, and the loading screen reads the total.
        /// </summary>
        private void LoadAllThroughThread()
        {
            // Xbox 360 thread affinity. Each loader runs on its own hardware thread (5 here, 3, 4
            // and 1 for the helpers) so they load in parallel.
#if XBOX
            Thread.CurrentThread.SetProcessorAffinity(new int[] { 5 });
#endif
            Animations.ScaleFactor = 1F;
            effect = Game.Content.Load<Effect>("Effects");
            Kootenay = Game.Content.Load<SpriteFont>("Kootenay");
            ViralSong[0] = Game.Content.Load<Song>("Lemmon1");
            ViralSong[1] = Game.Content.Load<Song>("Lemmon4");
            loadPercent += 4;
            // Float division, so 45 becomes 15 in Powerful mode. It runs once per load, on the
            // field value.
            if (Animations.GameMode == Mode.Powerful)
                NewRBCChance /= PowerfulDivisor;
            if (Animations.GameType == GameType.XboxLiveHost || Animations.GameType == GameType.XboxLiveJoin)
            {
                // Makes the local gamer's key appear only once in PlayerKeys. A later slot holding
                // the local key is cleared and takes slot 0's colour.
                string LocalKey = Animations.networkSession.LocalGamers[0].Tag as string;
                for (int i = 1; i < Animations.PlayerKeys.Length; i++)
                {
                    if (Animations.PlayerKeys[i] == LocalKey)
                    {
                        Animations.PlayerKeys[i] = null;
                        Animations.PlayerColor[i] = Animations.PlayerColor[0];
                    }
                }
                // When slot 0 is not the local gamer, the local key goes into every empty slot
                // after 0, including slots cleared just above.
                if (Animations.PlayerKeys[0] != LocalKey)
                {
                    for (int i = 1; i < Animations.PlayerKeys.Length; i++)
                        if (Animations.PlayerKeys[i] == null)
                            Animations.PlayerKeys[i] = LocalKey;
                }
                // In Xbox Live games the player count comes from the session, not from the game
                // type.
                Players = Animations.networkSession.AllGamers.Count;
            }
            else if (Animations.GameType == GameType.TwoPlayer)
                Players = 2;
            else if (Animations.GameType == GameType.SinglePlayer)
                Players = 1;

            for (int i = 0; i < Players; i++)
            {
                Player[i] = new GeneratedVirus(Game.GraphicsDevice, Animations.PlayerColor[i], Game.Content);
                // Sprint starts each player with 100 RBCs. Speedy and Powerful start each player
                // at upgrade stage 3.
                if (Animations.GameMode == Mode.Sprint)
                    Player[i].RBCCount = 100;
                if (Animations.GameMode == Mode.Speedy)
                    Player[i].VirusUpgradeStage = 3;
                if (Animations.GameMode == Mode.Powerful)
                    Player[i].VirusUpgradeStage = 3;
                // Only the first two players get a controller index from Animations.playerIndex.
                if (i < 2)
                    Player[i].PlayerIndex = Animations.playerIndex[i];
                // In Xbox Live games only slot 0 is local; every other slot is driven by network
                // data.
                if ((Animations.GameType == GameType.XboxLiveHost || Animations.GameType == GameType.XboxLiveJoin) && i > 0)
                {
                    Player[i].NotLocal = true;
                }
            }
            // Single player always starts fully upgraded, whatever the mode set above.
            if (Animations.GameType == GameType.SinglePlayer)
            {
                Player[0].VirusUpgradeStage = 3;
            }
            loadPercent += 2;
            // Player[i] must already exist here, because LoadBlurs and LoadLists read and fill
            // Player[i] on their own threads.
            LoadThreads();
            if (background == null)
                background = new Background(Game.GraphicsDevice, Game.Content);
            loadPercent++;
            // The loader threads are joined before LoadAll, which clears the lists created by
            // LoadLists and uses the meters it creates. Running LoadAll earlier could dereference
            // null.
            LoadThread1.Join();
            loadPercent++;
            LoadThread2.Join();
            loadPercent++;
            LoadThread3.Join();
            loadPercent++;
            LoadAll();
            loadPercent++;
            // Set last, so code that checks Loading only sees a stage that has finished every step
            // above.
            Loading = false;
        }

        private void LoadThreads()
        {
            // This runs on the LoadAllThroughThread thread, so it sets the same hardware thread
            // again.
#if XBOX
            Thread.CurrentThread.SetProcessorAffinity(new int[] { 5 });
#endif
            LoadThread1 = new Thread(new ThreadStart(LoadBlurs));
            LoadThread1.Start();
            LoadThread2 = new Thread(new ThreadStart(LoadFirsts));
            LoadThread2.Start();
            LoadThread3 = new Thread(new ThreadStart(LoadLists));
            LoadThread3.Start();
        }

        private void LoadBlurs()
        {
#if XBOX
            Thread.CurrentThread.SetProcessorAffinity(new int[] { 3 });
#endif
            // The disconnect message is built here once. Its close handler, SessionEnded, returns
            // to the main menu.
            frmSessionEnded = new AmoebaForm(Game.GraphicsDevice, "The Xbox Live session has been disconnected.", new Vector2(view.TitleSafeArea.Width / 2, 100), true, MessageFont);
            frmSessionEnded.AddTrigger(true, Animations.ButtonA, new Vector2(frmSessionEnded.Size.X - frmSessionEnded.borderWidth - Animations.ButtonA.Width, frmSessionEnded.Size.Y - frmSessionEnded.borderWidth - Animations.ButtonA.Height), new Trigger.Activate(Animations.Messages_Trigger_Close), Buttons.A, Keys.Enter);
            frmSessionEnded.OnClose += new AmoebaForm.Closed(SessionEnded);
            for (int i = 0; i < Players; i++)
            {
                // Per-player render targets. The two blur targets are a quarter of the viewport's
                // width and height.
                Player[i].PreBlurTarget = new RenderTarget2D(Game.GraphicsDevice, view.Width, view.Height);
                Player[i].BlurTarget1 = new RenderTarget2D(Game.GraphicsDevice, view.Width / 4, view.Height / 4);
                Player[i].BlurTarget2 = new RenderTarget2D(Game.GraphicsDevice, view.Width / 4, view.Height / 4);
                Player[i].RenderTarget = new RenderTarget2D(Game.GraphicsDevice, view.Width, view.Height);
                distanceMeter = new DistanceMeter(Game.GraphicsDevice, Color.White, Players, Animations.PlayerColor, Game.Content);
                distanceMeter.Position = new Vector2(view.TitleSafeArea.X, view.Height / 2);
            }
            loadPercent += 20;
            // The instance is thrown away. Constructing one fills the type's static texture, and
            // the null check loads it only once for all stages.
            if (RedBloodCell.Texture == null)
                new RedBloodCell(Game.GraphicsDevice, random.Next(), Game.Content);
            loadPercent++;
            if (FlashMine.Animation == null)
                new FlashMine(Game.GraphicsDevice, random.Next(), true, Game.Content);
            loadPercent += 3;
            if (SmallPlaqueBlob.Animation == null)
                new SmallPlaqueBlob(Game.GraphicsDevice, random.Next(), true, Game.Content);
            loadPercent += 3;
            if (LargePlaqueBlob.Animation == null)
                new LargePlaqueBlob(Game.GraphicsDevice, random.Next(), true, Game.Content);
            loadPercent += 3;
        }

        private void LoadFirsts()
        {
#if XBOX
            Thread.CurrentThread.SetProcessorAffinity(new int[] { 4 });
#endif
            // Six cell animations with 3 to 8 waves are generated in advance. LoadWBC reuses them
            // so it does not generate animations during play.
            StorageWBC = new List<WhiteBloodCell>();
            if (StorageWBC.Count < 6)
            {
                for (int i = 0; i < 6; i++)
                {
                    WhiteBloodCell cell = new WhiteBloodCell(Game.GraphicsDevice, random.Next(), i + 3, Game.Content);
                    // 64 is passed to GenerateWhiteBloodCell for every stored cell.
                    cell.Animation = cell.GenerateWhiteBloodCell(64);
                    StorageWBC.Add(cell);
                    loadPercent += 3;
                }
            }
        }

        private void LoadLists()
        {
#if XBOX
            Thread.CurrentThread.SetProcessorAffinity(new int[] { 1 });
#endif
            Bullets = new List<Bullet>();
            WBC = new List<WhiteBloodCell>();
            RBC = new List<RedBloodCell>();
            AminoAcids = new List<AminoAcid>();
            Trinities = new List<Trinity>();
            Vacuums = new List<Vacuum>();
            TimeStoppers = new List<TimeStopper>();
            Switchers = new List<Switcher>();
            SpeedDrops = new List<SpeedDrop>();
            FastTurns = new List<FastTurn>();
            loadPercent++;
            StunRods = new List<StunRod>();
            loadPercent++;
            FlashMines = new List<FlashMine>();
            loadPercent++;
            SmallPlaqueBlobs = new List<SmallPlaqueBlob>();
            loadPercent++;
            LargePlaqueBlobs = new List<LargePlaqueBlob>();
            loadPercent++;
            for (int i = 0; i < Players; i++)
            {
                if (Player[i].RBCMeter == null)
                {
                    Player[i].RBCMeter = new Meter(Game.GraphicsDevice, new Color(0.5F, 0F, 0F, 1F));
                    // Right edge of the title-safe area with a 10 pixel margin, vertically
                    // centred. The width is doubled by the meter's scale.
                    Player[i].RBCMeter.Position = new Vector2(view.X + view.TitleSafeArea.Width - 10 - Player[i].RBCMeter.Texture.Width * 2 * Player[i].RBCMeter.Scale, view.Height / 2 - Player[i].RBCMeter.Texture.Height / 2 * Player[i].RBCMeter.Scale);
                }
                if (Player[i].PowerMeter == null)
                {
                    Player[i].PowerMeter = new Meter(Game.GraphicsDevice, new Color(0F, 0.25F, 0.5F, 1F));
                    Player[i].PowerMeter.Position = new Vector2(view.X + view.TitleSafeArea.Width - 10 - Player[i].RBCMeter.Texture.Width * 2 * Player[i].RBCMeter.Scale - Player[i].RBCMeter.Texture.Width * 2 * Player[i].PowerMeter.Scale, view.Height / 2 - Player[i].RBCMeter.Texture.Height / 2 * Player[i].PowerMeter.Scale);
                }
            }
            loadPercent += 8;
            // Same pattern as the other power-up types: build an instance only to load the shared
            // static animation.
            if (AminoAcid.Animation == null)
                new AminoAcid(Game.GraphicsDevice, random.Next(), Game.Content);
            loadPercent += 3;
            if (Trinity.Texture == null)
                new Trinity(Game.GraphicsDevice, random.Next(), Game.Content);
            loadPercent++;
            if (Vacuum.Animation == null)
                new Vacuum(Game.GraphicsDevice, random.Next(), Game.Content);
            loadPercent += 3;
            if (TimeStopper.Animation == null)
                new TimeStopper(Game.GraphicsDevice, random.Next(), Game.Content);
            loadPercent += 3;
            if (FastTurn.Animation == null)
                new FastTurn(Game.GraphicsDevice, random.Next(), Game.Content);
            loadPercent += 3;
            if (StunRod.Animation == null)
                new StunRod(Game.GraphicsDevice, random.Next(), Game.Content);
            loadPercent += 3;
            loadPercent += 10;
        }

        private void SessionEnded(AmoebaForm form)
        {
            // Clears the global flag before leaving, so the next stage does not start already
            // ended. MainMenu has to be subscribed, or this call throws.
            Animations.SessionEnded = false;
            MainMenu(playerData);
        }

        private void LoadAll()
        {
            for (int i = 0; i < Players; i++)
            {
                // Sprint mode set RBCCount to 100 earlier, so the meter starts full in that mode.
                Player[i].RBCMeter.Count = Player[i].RBCCount;
                Player[i].PowerMeter.Count = 0;
                // Every player starts at the left edge of the title-safe area, vertically centred,
                // facing rotation 0.
                Player[i].Position = new Vector2(view.TitleSafeArea.X + Player[i].Width / 2F, view.TitleSafeArea.Y + view.TitleSafeArea.Height / 2 - Player[i].Height / 2F);
                Player[i].Rotation = 0;
            }
            loadPercent++;
            // Clears anything left from an earlier run, so restarting a stage starts with an empty
            // field.
            WBC.Clear();
            RBC.Clear();
            AminoAcids.Clear();
            Trinities.Clear();
            Vacuums.Clear();
            TimeStoppers.Clear();
            FastTurns.Clear();
            StunRods.Clear();
            FlashMines.Clear();
            SmallPlaqueBlobs.Clear();
            LargePlaqueBlobs.Clear();
            loadPercent++;
            // Resets the end and game-over state so a replay begins from stage 0.
            EndCounter = DefaultEndCounter;
            GameOverCounter = 0;
            GameOverStage = 0;
        }

        private void LoadWBC(GeneratedVirus You)
        {
            Viewport viewport = Game.GraphicsDevice.Viewport;
            WhiteBloodCell cell = new WhiteBloodCell(Game.GraphicsDevice, random.Next(), random.Next(3, 7), Game.Content);
            // Reuses a pregenerated animation instead of generating a new one. random.Next(3, 7)
            // gives 3 to 6 waves, and StorageWBC slot i was built with i + 3 waves, so Waves - 3
            // maps to slots 0 to 3 and matches the wave count.
            cell.Animation = StorageWBC[cell.Waves - 3].Animation;
            // Spawns the cell one and a half safe-area widths ahead of this player's offset, so it
            // appears off screen. The Y range keeps the whole collision rectangle between the top
            // and bottom walls of the background.
            cell.Position = new Vector2(You.Offset.X + viewport.TitleSafeArea.Width * 1.5F, random.Next(viewport.TitleSafeArea.Y + background.Top.Height + cell.CollideRect.Height, viewport.TitleSafeArea.Y + viewport.TitleSafeArea.Height - (background.Top.Height + cell.CollideRect.Height)));
            WBC.Add(cell);
            if (Animations.GameType == GameType.XboxLiveHost)
            {
                // Only the host generates cells and sends them to the other players. Each record
                // is "^WBC" followed by X, Y, Waves, velocity X, velocity Y and ID, separated by
                // '*'. The fields are appended in this order, so any reader of the data has to use
                // the same order.
                NetworkData += "^WBC*" + cell.Position.X.ToString() + "*" + cell.Position.Y.ToString() + "*" + cell.Waves.ToString() + "*" + cell.Velocity.X.ToString() + "*" + cell.Velocity.Y.ToString() + "*" + cell.ID.ToString();
            }
        }
    }
}
