/*
 * Runs the title menu as one game component. Each frame, Update picks the first screen whose Show
 * flag is set and reads pad and keyboard presses by comparing against the PrevGP and PrevKS
 * snapshots taken at its own end. It moves between screens by clearing one flag and setting the
 * next. Draw tests the same flags to paint the matching carousel or page over a shader-warped
 * title image, then draws two modal message forms on top. Choices go straight into the static
 * Animations settings (pads, gamers, colors, difficulty, mode, session), and a finished setup is
 * handed on by raising the play event with playerData. Online play uses Animations.networkSession,
 * whose events and packets are handled here; packets are strings of '^'-separated records with
 * '*'-separated fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Reflection;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;

namespace Catch_A_Cold
{
    /// <summary>
    /// Update and Draw do their work only inside if (Enabled). Disabling the component therefore
    /// freezes both input handling and painting while every screen flag keeps its value, so
    /// re-enabling it resumes on the same screen unless Reload runs first.
    /// </summary>
    public class StartUpScreen : DrawableGameComponent
    {
        const int TrialModeChoices = 3;
        /// <summary>
        /// Raised with playerData when a game is to start: after a single-player level is
        /// confirmed, and after an offline distance is confirmed. It is also raised on every Update
        /// frame while both Online and OnlineReady hold, so in the online case a handler receives
        /// repeated calls until one of those flags or Enabled changes.
        /// </summary>
        public delegate void Play(Player[] player);
        public event Play play;
        /// <summary>
        /// Raised from the press-start screen by a fresh Back on any pad or a fresh Escape on the
        /// keyboard; no other screen raises it.
        /// </summary>
        public delegate void ExitGame();
        public event ExitGame exit;
        /// <summary>
        /// Shared with the caller by reference. LoadContent writes slots 0 and 1, so the array
        /// passed in must hold at least two entries. Later steps replace those entries either with
        /// new default players or with data loaded from storage.
        /// </summary>
        public Player[] playerData;
        /// <summary>
        /// Indexed by the color carousel cursor. Positions 1 to 6 carry the same names as
        /// ColorStrings; position 0 of ColorStrings means a random color and is not looked up here.
        /// </summary>
        Color[] Colors = { Color.Black, Color.Red, Color.Blue, Color.Green, Color.Yellow, Color.Purple, Color.Orange, Color.Brown };
        /// <summary>
        /// Pad states from the end of the previous Update, indexed by (int)PlayerIndex, with slots
        /// 0 to 3 filled. A button counts as newly pressed when it is down now and up in the
        /// matching slot, so holding a button does not repeat an action.
        /// </summary>
        GamePadState[] PrevGP = new GamePadState[5];
        /// <summary>
        /// Keyboard state from the end of the previous Update, used the same way for edge checks on
        /// Enter and Escape.
        /// </summary>
        KeyboardState PrevKS = new KeyboardState();
        /// <summary>
        /// Frame counter raised by one at the end of each enabled Draw. It feeds the shader's
        /// Timer, the fade-out of the background warp and the pulsing alpha of the press-start
        /// prompts.
        /// </summary>
        float Fade = 0;
        /// <summary>
        /// The starting screen, and the only screen flag that begins true.
        /// </summary>
        bool ShowPressStart = true;

        SpriteBatch spriteBatch;
        Viewport view;
        SpriteFont MessageFont;
        Texture2D StartupTex;
        Texture2D Button;
        /// <summary>
        /// Screen flags. Update and Draw test them in fixed else-if chains, so if several are true
        /// only the first in each chain acts. Transitions normally clear the current flag in the
        /// same step that sets the next.
        /// </summary>
        bool ShowHelp = false;
        bool ShowPlayers = false;
        bool ShowOnline = false;
        bool ShowSinglePlayer = false;
        bool ShowSinglePlayerLevel = false;
        bool ShowJoin = false;
        bool ShowCreate = false;
        bool ShowProfileSelect = false;
        bool ShowStorageSelect = false;
        bool ShowDifficulty = false;
        bool ShowDistance = false;
        bool ShowColors = false;
        /// <summary>
        /// Second-player steps of the two-player setup: waiting for Start, checking sign-in and
        /// choosing storage. SecondColors marks that the color screen is choosing for player two,
        /// which changes where confirming and backing out lead.
        /// </summary>
        bool Player2PressStart = false;
        bool Player2ProfileSelect = false;
        bool Player2StorageSelect = false;
        bool SecondColors = false;
        /// <summary>
        /// Menu labels. Update picks the main-menu and distance actions by comparing these exact
        /// texts, so changing a label also changes which branch runs. The other lists are used by
        /// position and cast straight to enum values.
        /// </summary>
        string[] buttonStrings;
        string[] DifficultyStrings;
        string[] DistanceStrings;
        string[] ColorStrings;
        string[] OnlineStrings;
        string[] SinglePlayerStrings;
        string[] SinglePlayerGameTypeStrings;
        /// <summary>
        /// OnlineReady is set when the host starts or a Ready record arrives; together with Online
        /// it makes Update raise play. OnlineJoin and OnlineCreate remember which online option was
        /// picked, so the color screen knows whether to join a session or go on to the host's
        /// settings.
        /// </summary>
        bool OnlineReady = false;
        bool Online = false;
        bool OnlineJoin = false;
        bool OnlineCreate = false;
        /// <summary>
        /// Lobby text painted by DrawButtonDescriptions while ShowCreate or ShowJoin is set.
        /// </summary>
        string NetworkStatus = "";
        /// <summary>
        /// Gamertag of the joined session's host, captured in JoinSession and shown in the joiner's
        /// waiting text.
        /// </summary>
        string HostName;
        /// <summary>
        /// Slot, 0 or 1, used to index Animations.playerIndex, gamer, PlayerColor and Storage, and
        /// to pick whose pad drives most screens. StorageDeviceCallback also reads it, so it must
        /// already hold the right slot when the storage selector is started.
        /// </summary>
        int CurrentPlayer;
        /// <summary>
        /// Carousel cursor shared by every sub-menu. Each confirm or back step resets it to 0, so
        /// the next screen opens on its first entry.
        /// </summary>
        int CurrentChoice = 0;
        Effect effect;
        /// <summary>
        /// Main-menu cursor into buttonStrings. It is not reset when a sub-menu opens, so sub-menus
        /// draw the chosen main entry as a header and going back lands on the same entry.
        /// </summary>
        int currentButton = 0;
        bool MovingLeft = false;
        bool MovingRight = false;
        bool MovingUp = false;
        bool MovingDown = false;
        /// <summary>
        /// Becomes true when storage selection has finished: set by the callback, by a failed
        /// BeginShowSelector, or at once when no gamer is signed in. Update waits for it before
        /// leaving a storage step and then clears it again.
        /// </summary>
        bool StorageDeviceShown = false;
        /// <summary>
        /// Slide offset of the current carousel. Draw places entry i at the center minus MovingPos
        /// plus 300 times (i minus the cursor). When the offset reaches plus or minus 300 the
        /// neighbour sits exactly at the center; the cursor then changes and the offset returns to
        /// 0 with no visible jump.
        /// </summary>
        float MovingPos = 0;
        /// <summary>
        /// Created in LoadContent and shared by the default players and the random color pick.
        /// </summary>
        Random random;
        /// <summary>
        /// Credits marks the scrolling credits page. CreditScroll is its vertical offset, starting
        /// at 0 and falling as it scrolls. HelpScreen is the current help page, from 0 to 3.
        /// </summary>
        bool Credits = false;
        int CreditScroll = 0;
        int HelpScreen = 0;
        /// <summary>
        /// Modal message boxes. frmTrial blocks full-version choices in trial mode and opens the
        /// marketplace when closed; frmOnline reports a missing sign-in or online privilege.
        /// </summary>
        AmoebaForm frmTrial;
        AmoebaForm frmOnline;
        Texture2D ButtonGray;
        /// <summary>
        /// Counts host settings accepted on the join screen: one for each valid Difficulty,
        /// GameMode or PlayerColor record.
        /// </summary>
        int ReceivedData = 0;
        /// <summary>
        /// Slot put back into CurrentPlayer when the second player's color step ends or is backed
        /// out of. Only the keyboard path of the 2 Players choice stores it; otherwise it keeps its
        /// last value, 0 by default.
        /// </summary>
        int PrevCurrentPlayer;

        /// <summary>
        /// Resets the shared difficulty to Normal and keeps the caller's array. Textures, sounds
        /// and the default players are created later, in LoadContent.
        /// </summary>
        public StartUpScreen(Game game, Player[] player) : 
            base (game)
        {
            Animations.Difficulty = Difficulty.Normal;
            playerData = player;
        }

        /// <summary>
        /// Holds the same Award objects as Awards, in file order. The awards page and the player's
        /// achievement flags are both indexed by position in this list.
        /// </summary>
        List<Award> ListAwards = new List<Award>();
        /// <summary>
        /// Rebuilds both award lists from the embedded resource. Each non-empty line is split on
        /// ';' into a title and a description, so "Speed;Win fast" becomes Title "Speed" and
        /// Description "Win fast". Extra fields are ignored, and a line with no ';' throws
        /// IndexOutOfRangeException at text[1]. Both lists are cleared first, so Reload does not
        /// add duplicates.
        /// </summary>
        public void LoadAwards()
        {
            // If the manifest resource name does not match, GetManifestResourceStream returns null
            // and the StreamReader constructor throws ArgumentNullException.
            System.IO.StreamReader sr = new System.IO.StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("CatchACold.Awards.txt"));
            Awards.Clear();
            ListAwards.Clear();
            string temp;
            // ReadLine returns null at the end of the stream, which ends the loop. Blank lines,
            // such as a trailing newline, are skipped.
            while ((temp = sr.ReadLine()) != null)
            {
                if (temp != "")
                {
                    string[] text = temp.Split(';');
                    Award award = new Award();
                    award.Title = text[0];
                    award.Description = text[1];
                    Awards.Add(award);
                    ListAwards.Add(award);
                }
            }
            sr.Close();
        }

        /// <summary>
        /// Filled alongside ListAwards by LoadAwards.
        /// </summary>
        List<Award> Awards = new List<Award>();
        /// <summary>
        /// AwardsTopBorder hides rows that scroll up past the awards column headings.
        /// SelectedAwards is the highlighted award row and keeps its value between visits to the
        /// page.
        /// </summary>
        Texture2D AwardsTopBorder;
        SoundEffect MenuSound;
        bool ShowAwards = false;
        int SelectedAwards = 0;
        /// <summary>
        /// Creates everything that needs the graphics device or the content manager. The order
        /// matters: random must exist before the default players, and MessageFont and view must be
        /// loaded before the two forms, which are sized from the title-safe width and measure their
        /// text with that font.
        /// </summary>
        protected override void LoadContent()
        {
            random = new Random();
            // Creates two fresh default players. This writes playerData[0] and playerData[1], so a
            // shorter array throws IndexOutOfRangeException here.
            for (int i = 0; i < 2; i++)playerData[i] = new Player(random, this.Game.GraphicsDevice);
            MenuSound = Game.Content.Load<SoundEffect>("Menu");
            // Default game type until a main-menu choice changes it.
            Animations.GameType = GameType.TwoPlayer;
            spriteBatch = new SpriteBatch(Game.GraphicsDevice);
            // The viewport is a struct, so this stores a copy taken once. Every later layout reads
            // this copy, so a resolution change after loading is not picked up.
            view = Game.GraphicsDevice.Viewport;
            AwardsTopBorder = Game.Content.Load<Texture2D>(@"Viral\Background\AwardsTopBorder");
            ButtonGray = Game.Content.Load<Texture2D>("ButtonGray");
            MessageFont = Game.Content.Load<SpriteFont>("MessageFont");
            StartupTex = Game.Content.Load<Texture2D>("Catch A Cold");
            Button = Game.Content.Load<Texture2D>("Button");
            // Shader with a Jello technique and Timer and Potency parameters. Draw uses it to
            // wobble the background and the centered carousel entry.
            effect = Game.Content.Load<Effect>("SoftSolid");
            // Main-menu entries. currentButton indexes this array and Update matches the texts, so
            // the order sets each entry's carousel position and the text sets its action.
            buttonStrings = new string[] { "Help", "Credits", "1 Player", "2 Players", "Xbox Live", "Awards" };
            // The position is cast to SinglePlayerGameType on confirm, so the order must follow
            // that enum.
            SinglePlayerStrings = new string[] { "Top Speed", "Size Matters", "Shooter", "Blind" };
            // Level labels for the single-player level screen. The cursor position is cast to
            // SinglePlayerLevel and checked against the player's unlocked count.
            SinglePlayerGameTypeStrings = new string[]{"Normal", "Hard", "Expert", "Endless"};
            // The position is cast to Difficulty on confirm, so the order must follow that enum.
            DifficultyStrings = new string[] { "Normal", "Hard", "Expert", "Impossible" };
            // Matched by text in Update. Sprint and Speedy are the two entries allowed in trial
            // mode.
            DistanceStrings = new string[] { "Speedy", "Sprint", "Powerful", "Normal", "Marathon" };
            // Entry 0 asks for a random color; entries 1 to 6 map to the same positions in Colors.
            ColorStrings = new string[] { "Random Color", "Red", "Blue", "Green", "Yellow", "Purple", "Orange" };
            // Position 0 joins a session and any other position creates one.
            OnlineStrings = new string[] { "Join Game", "Create Game" };

            // Trial notice built from the title-safe width and MessageFont. Its A or Enter trigger
            // is placed at the form's Size minus the border and the button texture size, which is
            // the bottom-right corner inside the border. Closing the form runs GoToMarket.
            frmTrial = new AmoebaForm(Game.GraphicsDevice, "This is only available in the full version. Press A to go to the marketplace.", new Vector2(view.TitleSafeArea.Width / 2, 100), true, MessageFont);
            frmTrial.AddTrigger(true, Animations.ButtonA, new Vector2(frmTrial.Size.X - frmTrial.borderWidth - Animations.ButtonA.Width, frmTrial.Size.Y - frmTrial.borderWidth - Animations.ButtonA.Height), Animations.Messages_Trigger_Close, Buttons.A, Keys.Enter);
            frmTrial.OnClose += new AmoebaForm.Closed(GoToMarket);

            // Same layout for the sign-in notice. Closing it runs only CloseForm.
            frmOnline = new AmoebaForm(Game.GraphicsDevice, "You must be connected to Xbox Live to play online.", new Vector2(view.TitleSafeArea.Width / 2, 100), true, MessageFont);
            frmOnline.AddTrigger(true, Animations.ButtonA, new Vector2(frmOnline.Size.X - frmOnline.borderWidth - Animations.ButtonA.Width, frmOnline.Size.Y - frmOnline.borderWidth - Animations.ButtonA.Height), Animations.Messages_Trigger_Close, Buttons.A, Keys.Enter);
            frmOnline.OnClose += new AmoebaForm.Closed(CloseForm);

            // Seeds the previous pad states, so the first Update compares against real readings
            // rather than default, disconnected states.
            for (int i = 0; i < 4; i++)PrevGP[i] = GamePad.GetState((PlayerIndex)i);

            LoadAwards();
        }

        /// <summary>
        /// Prepares the menu for another visit after a game. It resets the stage, rereads the
        /// awards and refreshes both input snapshots, so a button still held from play is not read
        /// as a new press. A lobby left open goes back to the online choice screen with OnlineReady
        /// cleared, so play is not raised again on the next frame.
        /// </summary>
        public void Reload()
        {
            Animations.Stage = 1;
            LoadAwards();

            for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++)
            {
                PrevGP[(int)index] = GamePad.GetState(index);
            }
            // PrevKS is refreshed as well, because keys may have changed while the game ran.
            PrevKS = Keyboard.GetState();
            if (ShowCreate)
            {
                ShowCreate = false;
                ShowOnline = true;
                OnlineReady = false;
            }
            if (ShowJoin)
            {
                ShowJoin = false;
                ShowOnline = true;
                OnlineReady = false;
            }
        }

        /// <summary>
        /// Close handler for the sign-in notice. If the game is paused, it switches the shared menu
        /// state back to playing; otherwise it does nothing.
        /// </summary>
        private void CloseForm(AmoebaForm form)
        {
            if (Animations.gameMenu == GameMenu.Paused) Animations.gameMenu = GameMenu.Playing;
        }

        /// <summary>
        /// Does the same resume step as CloseForm, then opens the marketplace for the pad in the
        /// current player slot.
        /// </summary>
        private void GoToMarket(AmoebaForm form)
        {
            if (Animations.gameMenu == GameMenu.Paused) Animations.gameMenu = GameMenu.Playing;
            Guide.ShowMarketplace(Animations.playerIndex[CurrentPlayer]);
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Handles one frame in this order: the online pump, the two forms, at most one screen
        /// branch, and finally storing this frame's input as the next frame's previous state. The
        /// final snapshot runs even when a form or the guide blocks the screens, so a press made
        /// while an overlay is up is not replayed after it closes.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            GamePadState PrevGamePadState;
            if (Enabled)
            {
                // While Online is set, the session is pumped every frame so its events and packets
                // are processed. Once OnlineReady is also set, play is raised on this frame and on
                // every following one.
                if (Online)
                {
                    if (Animations.networkSession != null && !Animations.networkSession.IsDisposed)
                        Animations.networkSession.Update();
                    if (OnlineReady && Online)
                    {
                        if (play != null)
                        {
                            play(playerData);
                        }
                    }
                }
                // Both forms read only player one's pad and the keyboard, whichever player opened
                // them.
                frmOnline.Update(GamePad.GetState(Animations.playerIndex[0]), Keyboard.GetState());
                frmTrial.Update(GamePad.GetState(Animations.playerIndex[0]), Keyboard.GetState());
                // While the system guide or the online notice is showing, no screen branch runs.
                // The trial form is not part of this test, so the screen behind it still takes
                // input.
                if (Guide.IsVisible || frmOnline.Visible)
                { }
                else if (ShowPressStart)
                {
                    // Cleared here so a later color step counts as player one's pick, unless
                    // player two's flow sets it again.
                    SecondColors = false;
                    // Any of the four pads may press Start or Back on this screen.
                    for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++)
                    {
                        GamePadState gp = GamePad.GetState(index);
                        // The test for a new press reads the previous state of the pad in
                        // Animations.playerIndex[CurrentPlayer], not of the pad being polled. It
                        // also passes when that pad was disconnected last frame.
                        if (gp.IsButtonDown(Buttons.Start) && (PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsButtonUp(Buttons.Start) || !PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsConnected))
                        {
                            MenuSound.Play();
                            Animations.Controller = true;
                            // The pad that pressed Start becomes player one's pad. Setting
                            // Controller to true switches off the keyboard blocks of later
                            // screens.
                            Animations.playerIndex[0] = index;
                            ShowPressStart = false;
                            ShowProfileSelect = true;
                            // If nobody is signed in on that pad, the one-pane sign-in guide
                            // opens. Any exception is swallowed, and the profile step then
                            // continues with default data.
                            if (Gamer.SignedInGamers[index] == null)
                            {
                                try
                                {
                                    CurrentPlayer = 0;
                                    Animations.playerIndex[CurrentPlayer] = index;
                                    Guide.ShowSignIn(1, false);
                                }
                                catch
                                {
                                }
                            }
                        }
                        else if (gp.IsButtonDown(Buttons.Back) && (PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsButtonUp(Buttons.Back) || !PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsConnected))
                        {
                            if (exit != null) exit();
                        }
                        if (gp.IsConnected) PrevGamePadState = gp;
                    }

                    KeyboardState ks = Keyboard.GetState();
                    // Keyboard start: Controller is set to false, which turns on the keyboard
                    // blocks of later screens. Player two's data is reset, and the sign-in check
                    // looks at the gamer on PlayerIndex.One.
                    if (ks.IsKeyDown(Keys.Enter) && PrevKS.IsKeyUp(Keys.Enter))
                    {
                        MenuSound.Play();
                        Animations.Controller = false;

                        ShowPressStart = false;
                        ShowProfileSelect = true;
                        playerData[1] = new Player(new Random(), this.Game.GraphicsDevice);
                        if (Gamer.SignedInGamers[PlayerIndex.One] == null)
                        {
                            try
                            {
                                Guide.ShowSignIn(1, false);
                            }
                            catch
                            {
                            }
                        }
                    }
                    else if (ks.IsKeyDown(Keys.Escape) && PrevKS.IsKeyUp(Keys.Escape))
                    {
                        if (exit != null) exit();
                    }
                }
                else if (Player2PressStart)
                {
                    // Any pad other than player one's can claim slot 1 with Start, and player
                    // one's own pad goes back with B to the color screen. Both tests for a new
                    // press read the previous state of the current player's pad and require that
                    // pad to have been connected.
                    for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++)
                    {
                        GamePadState gp = GamePad.GetState(index);
                        if (index != Animations.playerIndex[0])
                        {
                            if (gp.IsButtonDown(Buttons.Start) && PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsButtonUp(Buttons.Start) && PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsConnected)
                            {
                                MenuSound.Play();
                                Animations.Controller = true;
                                // The claiming pad becomes player two. Its sign-in and storage
                                // follow in the Player2ProfileSelect and Player2StorageSelect
                                // steps.
                                Animations.playerIndex[1] = index;
                                Player2PressStart = false;
                                Player2ProfileSelect = true;
                                if (Gamer.SignedInGamers[index] == null)
                                {
                                    try
                                    {
                                        Guide.ShowSignIn(1, false);
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                        else if (gp.IsButtonDown(Buttons.B) && PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsButtonUp(Buttons.B) && PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsConnected)
                        {
                            ShowColors = true;
                            Player2PressStart = false;
                        }
                    }

                    KeyboardState ks = Keyboard.GetState();
                    if (ks.IsKeyDown(Keys.Enter) && PrevKS.IsKeyUp(Keys.Enter))
                    {
                        MenuSound.Play();
                        Animations.Controller = false;

                        // A keyboard second player is given PlayerIndex.Four as its pad slot,
                        // while the sign-in check looks at PlayerIndex.One.
                        Animations.playerIndex[1] = PlayerIndex.Four;
                        Player2PressStart = false;
                        Player2ProfileSelect = true;
                        
                        if (Gamer.SignedInGamers[PlayerIndex.One] == null)
                        {
                            try
                            {
                                Guide.ShowSignIn(1, false);
                            }
                            catch
                            {
                            }
                        }
                    }
                    else if (ks.IsKeyDown(Keys.Escape) && PrevKS.IsKeyUp(Keys.Escape))
                    {
                        // Escape from this step returns to the color screen with SecondColors
                        // still false, so player one picks a color again.
                        ShowColors = true;
                        Player2PressStart = false;
                    }
                }
                else if (ShowProfileSelect)
                {
                    // Player one's data is reset to defaults each time this step runs; the storage
                    // callback may then replace it with saved data.
                    playerData[0] = new Player(random, this.Game.GraphicsDevice);
                    // With a signed-in gamer, the gamer is stored for slot 0 and the storage
                    // selector opens asynchronously; its callback sets StorageDeviceShown. If the
                    // selector throws, the flag is set at once, so the menu continues with default
                    // data.
                    if (Gamer.SignedInGamers[Animations.playerIndex[0]] != null)
                    {
                        Animations.gamer[0] = Gamer.SignedInGamers[Animations.playerIndex[0]];
                        ShowProfileSelect = false;
                        ShowStorageSelect = true;
                        try
                        {
                            CurrentPlayer = 0;
                            StorageDevice.BeginShowSelector(Animations.playerIndex[0], new AsyncCallback(StorageDeviceCallback), null);
                        }
                        catch { StorageDeviceShown = true; }
                    }
                    else
                    {
                        // Without a gamer there is no storage step. The flag is set so the next
                        // frame moves straight on to the main menu.
                        ShowProfileSelect = false;
                        ShowStorageSelect = true;
                        StorageDeviceShown = true;
                    }
                }
                else if (Player2ProfileSelect)
                {
                    // Set before the selector starts because StorageDeviceCallback uses
                    // CurrentPlayer to choose the Animations.Storage slot. Player2StorageSelect
                    // then sends the loaded data into playerData[1].
                    CurrentPlayer = 1;
                    if (Gamer.SignedInGamers[Animations.playerIndex[1]] != null)
                    {
                        Animations.gamer[1] = Gamer.SignedInGamers[Animations.playerIndex[1]];
                        Player2ProfileSelect = false;
                        Player2StorageSelect = true;
                        try
                        {
                            StorageDevice.BeginShowSelector(Animations.playerIndex[1], new AsyncCallback(StorageDeviceCallback), null);
                        }
                        catch { StorageDeviceShown = true; }
                    }
                    else
                    {
                        Player2ProfileSelect = false;
                        Player2StorageSelect = true;
                        StorageDeviceShown = true;
                    }
                }
                else if (ShowStorageSelect && StorageDeviceShown)
                {
                    // Until the callback or a fallback sets StorageDeviceShown, no branch of this
                    // chain matches and the menu waits. This frame uses up the flag and opens the
                    // main menu.
                    StorageDeviceShown = false;
                    ShowStorageSelect = false;
                    ShowPlayers = true;
                }
                else if (Player2StorageSelect && StorageDeviceShown)
                {
                    // Player two's storage is done, so the color screen opens for slot 1 with
                    // SecondColors set.
                    StorageDeviceShown = false;
                    Player2StorageSelect = false;
                    SecondColors = true;
                    ShowColors = true;
                }
                else if (ShowPlayers)
                {
                    // Slide step for the main carousel. Moving left drives the offset down to
                    // -300, then the cursor drops by one and the offset resets to 0. For example,
                    // from entry 2 the entry at index 1 slides into the center over the following
                    // frames, and only then does the cursor read 1.
                    if (MovingLeft)
                    {
                        MovingPos -= 20;
                        if (MovingPos == 0)
                        {
                            MovingLeft = false;
                            MovingRight = false;     
                        }
                        if (MovingPos <= -300)
                        {
                            MovingPos = 0;
                            MovingLeft = false;
                            currentButton--;
                        }
                    }
                    else if (MovingRight)
                    {
                        MovingPos += 20;
                        if (MovingPos == 0)
                        {
                            MovingLeft = false;
                            MovingRight = false;   
                        }
                        if(MovingPos >= 300)
                        {
                            MovingPos = 0;
                            MovingRight = false;
                            currentButton++;
                        }
                    }

                    // Input for this screen comes from the current player's pad. index is captured
                    // here, before CurrentPlayer is reset when a choice is confirmed below.
                    GamePadState gp = GamePad.GetState(Animations.playerIndex[CurrentPlayer]);
                    PlayerIndex index = Animations.playerIndex[CurrentPlayer];
                    // A stick push past 0.15 starts a slide unless the cursor is already at that
                    // end. Holding the stick arms the slide again every frame, so the carousel
                    // keeps scrolling one entry after another while the stick is held.
                    if (gp.ThumbSticks.Left.X < -.15f)
                    {
                        if(currentButton > 0)MovingLeft = true;
                    }
                    else if (gp.ThumbSticks.Left.X > .15f)
                    {
                        if(currentButton < buttonStrings.Length - 1)MovingRight = true;
                    }
                    // Confirm is refused while a slide is running, so the chosen action matches
                    // the entry shown at the center.
                    if (gp.IsButtonDown(Buttons.A) && PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsButtonUp(Buttons.A) && PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsConnected && !MovingRight && !MovingLeft)
                    {
                        MenuSound.Play();
                        // The pad that was driving the menu is stored as slot 0's pad and
                        // CurrentPlayer returns to 0. If CurrentPlayer was 1, player two's pad
                        // takes over slot 0 at this point.
                        CurrentPlayer = 0;
                        Animations.playerIndex[CurrentPlayer] = index;
                        Animations.Stage = 1;
                        if (buttonStrings[currentButton] == "Credits")
                        {
                            ShowPlayers = false;
                            Credits = true;
                            CreditScroll = 0;
                        }
                        else if (buttonStrings[currentButton] == "Help")
                        {
                            ShowPlayers = false;
                            ShowHelp = true;
                        }
                        else if (buttonStrings[currentButton] == "1 Player")
                        {
                            // Single player starts from Beginner difficulty and Sprint mode; only
                            // the challenge type and the level are chosen after this.
                            ShowPlayers = false;
                            ShowSinglePlayer = true;
                            Animations.GameType = GameType.SinglePlayer;
                            Animations.Difficulty = Difficulty.Beginner;
                            Animations.GameMode = Mode.Sprint;
                        }
                        else if (buttonStrings[currentButton] == "2 Players")
                        {
                            // Two players go first to the color screen for slot 0; confirming that
                            // pick moves on to Player2PressStart.
                            ShowPlayers = false;
                            ShowColors =  true;
                            Animations.GameType = GameType.TwoPlayer;
                        }
                        else if (buttonStrings[currentButton] == "Xbox Live")
                        {
                            // Online play needs a signed-in gamer on this pad with the
                            // online-sessions privilege, and then the full version. If either
                            // check fails, a form is shown and the main menu stays open.
                            if (Gamer.SignedInGamers[index] == null || !Gamer.SignedInGamers[index].Privileges.AllowOnlineSessions)
                            {
                                frmOnline.Show();
                            }
                            else if (Guide.IsTrialMode)
                            {
                                frmTrial.Show();
                            }
                            else
                            {
                                ShowOnline = true;
                                ShowPlayers = false;
                            }
                        }
                        else if (buttonStrings[currentButton] == "Awards")
                        {
                            ShowAwards = true;
                            ShowPlayers = false;
                        }
                    }
                    else if (gp.IsButtonDown(Buttons.B) && PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsButtonUp(Buttons.B) && PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsConnected)
                    {
                        // Going back clears any slide, so the carousel is centered when the
                        // press-start screen hands control back here.
                        MovingRight = false;
                        MovingLeft = false;
                        MovingPos = 0;
                        ShowPlayers = false;
                        ShowPressStart = true;
                    }
                    // The keyboard is read only when the menu was started from it. Arrow keys are
                    // checked for being held, like the stick, while Enter and Escape are checked
                    // for new presses against PrevKS.
                    if (!Animations.Controller)
                    {
                        KeyboardState ks = Keyboard.GetState();
                        if (ks.IsKeyDown(Keys.Left))
                        {
                            if (currentButton > 0) MovingLeft = true;
                        }
                        else if (ks.IsKeyDown(Keys.Right))
                        {
                            if (currentButton < buttonStrings.Length - 1) MovingRight = true;
                        }
                        if (ks.IsKeyDown(Keys.Enter) && PrevKS.IsKeyUp(Keys.Enter) && !MovingRight && !MovingLeft)
                        {
                            MenuSound.Play();
                            // Like the pad path, the keyboard confirm resets CurrentPlayer to 0,
                            // but it leaves Animations.playerIndex[0] unchanged.
                            CurrentPlayer = 0;
                            Animations.Stage = 1;
                            if (buttonStrings[currentButton] == "Credits")
                            {
                                ShowPlayers = false;
                                Credits = true;
                                CreditScroll = 0;
                            }
                            else if (buttonStrings[currentButton] == "Help")
                            {
                                ShowPlayers = false;
                                ShowHelp = true;
                            }
                            else if (buttonStrings[currentButton] == "1 Player")
                            {
                                ShowPlayers = false;
                                ShowSinglePlayer = true;
                                Animations.GameType = GameType.SinglePlayer;
                                Animations.Difficulty = Difficulty.Beginner;
                                Animations.GameMode = Mode.Sprint;
                            }
                            else if (buttonStrings[currentButton] == "2 Players")
                            {
                                ShowPlayers = false;
                                ShowColors=  true;
                                // Saved so the second player's color step can restore the slot;
                                // CurrentPlayer was set to 0 just above.
                                PrevCurrentPlayer = CurrentPlayer;
                                Animations.GameType = GameType.TwoPlayer;
                            }
                            else if (buttonStrings[currentButton] == "Xbox Live")
                            {
                                // Keyboard path. Sign-in and the privilege are read from the
                                // current player's index.
                                if (Gamer.SignedInGamers[index] == null || !Gamer.SignedInGamers[index].Privileges.AllowOnlineSessions)
                                {
                                    frmOnline.Show();
                                }
                                else if (Guide.IsTrialMode)
                                {
                                    frmTrial.Show();
                                }
                                else
                                {
                                    ShowOnline = true;
                                    ShowPlayers = false;
                                }
                            }
                            else if (buttonStrings[currentButton] == "Awards")
                            {
                                ShowAwards = true;
                                ShowPlayers = false;
                            }
                        }
                        else if (ks.IsKeyDown(Keys.Escape) && PrevKS.IsKeyUp(Keys.Escape))
                        {
                            MovingRight = false;
                            MovingLeft = false;
                            MovingPos = 0;
                            ShowPlayers = false;
                            ShowPressStart = true;
                        }
                    }
                }
                else if (ShowHelp)
                {
                    // Help pages advance on a new A press from the current pad or a new Enter
                    // press; the keyboard is read here whatever Controller holds. HelpScreen
                    // chooses the texture that Draw loads.
                    GamePadState gp = GamePad.GetState(Animations.playerIndex[CurrentPlayer]);
                    KeyboardState ks = Keyboard.GetState();
                    if ((gp.IsButtonDown(Buttons.A) && PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsButtonUp(Buttons.A)) || (ks.IsKeyDown(Keys.Enter) && PrevKS.IsKeyUp(Keys.Enter)))
                    {
                        MenuSound.Play();
                        HelpScreen++;
                        // After page 3 the counter reaches 4, which closes help and resets the
                        // counter, so the next visit starts at page 0.
                        if (HelpScreen == 4)
                        {
                            ShowHelp = false;
                            ShowPlayers = true;
                            HelpScreen = 0;
                        }
                    }
                }
                else if (ShowSinglePlayer)
                {
                    // Same slide scheme as the main menu: 20 per frame, 15 frames to move one
                    // entry. Here the index is CurrentChoice, which every sub-menu uses as
                    // its generic cursor.
                    if (MovingUp)
                    {
                        MovingPos -= 20;
                        if (MovingPos <= -300)
                        {
                            MovingPos = 0;
                            MovingUp = false;
                            CurrentChoice--;
                        }
                    }
                    else if (MovingDown)
                    {
                        MovingPos += 20;
                        if (MovingPos >= 300)
                        {
                            MovingPos = 0;
                            MovingDown = false;
                            CurrentChoice++;
                        }
                    }
                    // Whenever the offset is 0 after the step, both slide flags are cleared, so no
                    // direction stays armed between slides.
                    if (MovingPos == 0)
                    {
                        MovingUp = false;
                        MovingDown = false;
                    }
                    PlayerIndex index = Animations.playerIndex[CurrentPlayer];
                    GamePadState gp = GamePad.GetState(index);
                    // The stick's horizontal axis moves this list too, with the same 0.15 dead
                    // zone as the main menu; pushing left moves toward index 0.
                    if (gp.ThumbSticks.Left.X < -.15f)
                    {
                        if (CurrentChoice > 0) MovingUp = true;
                    }
                    else if (gp.ThumbSticks.Left.X > .15f)
                    {
                        // The bound reduces to CurrentChoice < Length - 1 whenever the list has
                        // two or more entries, so with the four challenge types the cursor stops
                        // at 3.
                        if (CurrentChoice < 1 || CurrentChoice < SinglePlayerStrings.Length - 1) MovingDown = true;
                    }
                    if (gp.IsButtonDown(Buttons.A) && PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsButtonUp(Buttons.A) && PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsConnected && !MovingUp && !MovingDown)
                    {
                        MenuSound.Play();
                        // The cursor position is cast straight to SinglePlayerGameType.
                        Animations.SinglePlayerGameType = (SinglePlayerGameType)CurrentChoice;
                        ShowSinglePlayer = false;
                        ShowSinglePlayerLevel = true;
                        MovingPos = 0;
                        MovingDown = false;
                        MovingUp = false;
                        // The cursor is reset because the level screen reuses CurrentChoice
                        // for its own list.
                        CurrentChoice = 0;
                    }
                    else if (gp.IsButtonDown(Buttons.B) && PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsButtonUp(Buttons.B) && PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsConnected)
                    {
                        // Back returns to the main menu with the cursor and the slide reset.
                        MovingPos = 0;
                        MovingDown = false;
                        MovingUp = false;
                        CurrentChoice = 0;
                        ShowSinglePlayer = false;
                        ShowPlayers = true;
                    }
                    if (!Animations.Controller)
                    {
                        // Keyboard copy of the pad handling above, active only in keyboard mode.
                        KeyboardState ks = Keyboard.GetState();
                        if (ks.IsKeyDown(Keys.Left))
                        {
                            if(CurrentChoice > 0)MovingUp = true;
                        }
                        else if (ks.IsKeyDown(Keys.Right))
                        {
                            if (CurrentChoice < 1 || CurrentChoice < SinglePlayerStrings.Length - 1) MovingDown = true;
                        }
                        if (ks.IsKeyDown(Keys.Enter) && PrevKS.IsKeyUp(Keys.Enter) && !MovingUp && !MovingDown)
                        {
                            MenuSound.Play();
                            Animations.SinglePlayerGameType = (SinglePlayerGameType)CurrentChoice;
                            ShowSinglePlayer = false;
                            ShowSinglePlayerLevel = true;
                            MovingPos = 0;
                            MovingDown = false;
                            MovingUp = false;
                            CurrentChoice = 0;
                        }
                        else if(ks.IsKeyDown(Keys.Escape) && PrevKS.IsKeyUp(Keys.Escape))
                        {
                            MovingPos = 0;
                            MovingDown = false;
                            MovingUp = false;
                            CurrentChoice = 0;
                            ShowSinglePlayer = false;
                            ShowPlayers = true;
                        }
                    }
                }
                else if (ShowSinglePlayerLevel)
                {
                    if (MovingUp)
                    {
                        MovingPos -= 20;
                        if (MovingPos <= -300)
                        {
                            MovingPos = 0;
                            MovingUp = false;
                            CurrentChoice--;
                        }
                    }
                    else if (MovingDown)
                    {
                        MovingPos += 20;
                        if (MovingPos >= 300)
                        {
                            MovingPos = 0;
                            MovingDown = false;
                            CurrentChoice++;
                        }
                    }
                    if (MovingPos == 0)
                    {
                        MovingUp = false;
                        MovingDown = false;
                    }
                    // Upper cursor bound for the level list. It starts at 1 and is replaced by the
                    // player's unlocked count for the chosen challenge. The cursor may reach the
                    // count itself, so an unlocked count of 2 allows choices 0, 1 and 2.
                    int length = 1;

                    if (Animations.SinglePlayerGameType == SinglePlayerGameType.TopSpeed)
                        length = playerData[0].TopSpeedUnlocked;
                    else if (Animations.SinglePlayerGameType == SinglePlayerGameType.SizeMatters)
                        length = playerData[0].SizeMattersUnlocked;
                    else if (Animations.SinglePlayerGameType == SinglePlayerGameType.Shooter)
                        length = playerData[0].ShooterUnlocked;
                    else if (Animations.SinglePlayerGameType == SinglePlayerGameType.Blind)
                        length = playerData[0].BlindUnlocked;

                    GamePadState gp = GamePad.GetState(Animations.playerIndex[CurrentPlayer]);
                    if (gp.ThumbSticks.Left.X < -.15f)
                    {
                        if (CurrentChoice > 0) MovingUp = true;
                    }
                    else if (gp.ThumbSticks.Left.X > .15f)
                    {
                        if (CurrentChoice < length)
                            MovingDown = true;
                    }
                    if (gp.IsButtonDown(Buttons.A) && PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsButtonUp(Buttons.A) && PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsConnected && !MovingUp && !MovingDown)
                    {
                        MenuSound.Play();
                        // In trial mode only the first two levels, 0 and 1, can start. A higher
                        // level shows the trial form and stays on this screen.
                        if (Guide.IsTrialMode && CurrentChoice > 1)
                        {
                            frmTrial.Show();
                        }
                        else
                        {
                            // The level is cast straight to SinglePlayerLevel before play is
                            // raised. ShowSinglePlayerLevel stays set, so a later return to the
                            // menu comes back to this screen.
                            Animations.SinglePlayerLevel = (SinglePlayerLevel)CurrentChoice;
                            if (play != null) play(playerData);
                            MovingPos = 0;
                            MovingDown = false;
                            MovingUp = false;
                            CurrentChoice = 0;
                        }
                    }
                    else if (gp.IsButtonDown(Buttons.B) && PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsButtonUp(Buttons.B) && PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsConnected)
                    {
                        // Back returns to the challenge list, not to the main menu.
                        MovingPos = 0;
                        MovingDown = false;
                        MovingUp = false;
                        CurrentChoice = 0;
                        ShowSinglePlayerLevel = false;
                        ShowSinglePlayer = true;
                    }
                    if (!Animations.Controller)
                    {
                        KeyboardState ks = Keyboard.GetState();
                        if (ks.IsKeyDown(Keys.Left))
                        {
                            if (CurrentChoice > 0) MovingUp = true;
                        }
                        else if (ks.IsKeyDown(Keys.Right))
                        {
                            if (CurrentChoice < length)
                                MovingDown = true;
                        }
                        if (ks.IsKeyDown(Keys.Enter) && PrevKS.IsKeyUp(Keys.Enter) && !MovingUp && !MovingDown)
                        {
                            MenuSound.Play();
                            if (Guide.IsTrialMode && CurrentChoice > 1)
                            {
                                frmTrial.Show();
                            }
                            else
                            {
                                Animations.SinglePlayerLevel = (SinglePlayerLevel)CurrentChoice;
                                if (play != null)play(playerData);
                                MovingPos = 0;
                                MovingDown = false;
                                MovingUp = false;
                                CurrentChoice = 0;
                            }
                        }
                        else if (ks.IsKeyDown(Keys.Escape) && PrevKS.IsKeyUp(Keys.Escape))
                        {
                            MovingPos = 0;
                            MovingDown = false;
                            MovingUp = false;
                            CurrentChoice = 0;
                            ShowSinglePlayerLevel = false;
                            ShowSinglePlayer = true;
                        }
                    }
                }
                else if (ShowDifficulty)
                {
                    // Uses the same slide steps as the other carousels, but input below comes from
                    // all four pads, so any connected pad can move the cursor or confirm the
                    // difficulty.
                    if (MovingUp)
                    {
                        MovingPos -= 20;
                        if (MovingPos <= -300)
                        {
                            MovingPos = 0;
                            MovingUp = false;
                            CurrentChoice--;
                        }
                    }
                    else if (MovingDown)
                    {
                        MovingPos += 20;
                        if (MovingPos >= 300)
                        {
                            MovingPos = 0;
                            MovingDown = false;
                            CurrentChoice++;
                        }
                    }
                    if (MovingPos == 0)
                    {
                        MovingUp = false;
                        MovingDown = false;
                    }
                    // Here each pad's tests for a new press use that pad's own previous state,
                    // unlike most other screens.
                    for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++)
                    {
                        GamePadState gp = GamePad.GetState(index);
                        if (gp.ThumbSticks.Left.X < -.15f)
                        {
                            if (CurrentChoice > 0) MovingUp = true;
                        }
                        else if (gp.ThumbSticks.Left.X > .15f)
                        {
                            if (CurrentChoice < 1 || CurrentChoice < DifficultyStrings.Length - 1) MovingDown = true;
                        }
                        if (gp.IsButtonDown(Buttons.A) && PrevGP[(int)index].IsButtonUp(Buttons.A) && PrevGP[(int)index].IsConnected && !MovingUp && !MovingDown)
                        {
                            MenuSound.Play();
                            // The cursor is cast straight to Difficulty, and confirming moves on
                            // to the distance screen.
                            Animations.Difficulty = (Difficulty)(CurrentChoice);
                            ShowDifficulty = false;
                            ShowDistance = true;
                            MovingPos = 0;
                            MovingDown = false;
                            MovingUp = false;
                            CurrentChoice = 0;
                        }
                        else if (gp.IsButtonDown(Buttons.B) && PrevGP[(int)index].IsButtonUp(Buttons.B) && PrevGP[(int)index].IsConnected)
                        {
                            // Back from difficulty goes to the main menu, not to the color
                            // screens.
                            MovingPos = 0;
                            MovingDown = false;
                            MovingUp = false;
                            CurrentChoice = 0;
                            ShowDifficulty = false;
                            ShowPlayers = true;
                        }
                    }
                    if (!Animations.Controller)
                    {
                        KeyboardState ks = Keyboard.GetState();
                        if (ks.IsKeyDown(Keys.Left))
                        {
                            if (CurrentChoice > 0) MovingUp = true;
                        }
                        else if (ks.IsKeyDown(Keys.Right))
                        {
                            if (CurrentChoice < 1 || CurrentChoice < DifficultyStrings.Length - 1) MovingDown = true;
                        }
                        if (ks.IsKeyDown(Keys.Enter) && PrevKS.IsKeyUp(Keys.Enter) && !MovingUp && !MovingDown)
                        {
                            MenuSound.Play();
                            Animations.Difficulty = (Difficulty)(CurrentChoice);
                            ShowDifficulty = false;
                            ShowDistance = true;
                            MovingPos = 0;
                            MovingDown = false;
                            MovingUp = false;
                            CurrentChoice = 0;
                        }
                        else if(ks.IsKeyDown(Keys.Escape) && PrevKS.IsKeyUp(Keys.Escape))
                        {
                            MovingPos = 0;
                            MovingDown = false;
                            MovingUp = false;
                            CurrentChoice = 0;
                            ShowDifficulty = false;
                            ShowPlayers = true;
                        }
                    }
                }
                else if (ShowDistance)
                {
                    if (MovingUp)
                    {
                        MovingPos -= 20;
                        if (MovingPos <= -300)
                        {
                            MovingPos = 0;
                            MovingUp = false;
                            CurrentChoice--;
                        }
                    }
                    else if (MovingDown)
                    {
                        MovingPos += 20;
                        if (MovingPos >= 300)
                        {
                            MovingPos = 0;
                            MovingDown = false;
                            CurrentChoice++;
                        }
                    }
                    if (MovingPos == 0)
                    {
                        MovingUp = false;
                        MovingDown = false;
                    }
                    // Any of the four pads can move the cursor or confirm. Confirm is tested
                    // against the polled pad's previous state, but back is tested against the
                    // current player's pad state.
                    for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++)
                    {
                        GamePadState gp = GamePad.GetState(index);
                        if (gp.ThumbSticks.Left.X < -.15f)
                        {
                            if (CurrentChoice > 0) MovingUp = true;
                        }
                        else if (gp.ThumbSticks.Left.X > .15f)
                        {
                            if (CurrentChoice < DistanceStrings.Length - 1) MovingDown = true;
                        }
                        if (gp.IsButtonDown(Buttons.A) && PrevGP[(int)index].IsButtonUp(Buttons.A) && PrevGP[(int)index].IsConnected && !MovingUp && !MovingDown)
                        {
                            MenuSound.Play();
                            // Sprint and Speedy are allowed in trial mode. Online, the host's
                            // session is created here and the lobby opens; offline, play is raised
                            // at once and ShowDistance stays set.
                            if (DistanceStrings[CurrentChoice] == "Sprint")
                            {
                                Animations.GameMode = Mode.Sprint;
                                if (Online)
                                {
                                    ShowDistance = false;
                                    CreateSession();
                                    ShowCreate = true;
                                }
                                else if (play != null)
                                {
                                    play(playerData);
                                }
                                MovingPos = 0;
                                MovingDown = false;
                                MovingUp = false;
                                CurrentChoice = 0;
                            }
                            else if (DistanceStrings[CurrentChoice] == "Speedy")
                            {
                                Animations.GameMode = Mode.Speedy;
                                if (Online)
                                {
                                    ShowDistance = false;
                                    CreateSession();
                                    ShowCreate = true;
                                }
                                else if (play != null)
                                {
                                    play(playerData);
                                }
                                MovingPos = 0;
                                MovingDown = false;
                                MovingUp = false;
                                CurrentChoice = 0;
                            }
                            else if (Guide.IsTrialMode)
                            {
                                // In trial mode the three longer modes are blocked by the form,
                                // and the cursor stays where it is.
                                frmTrial.Show();
                            }
                            else
                            {
                                // The remaining labels map to their modes; any other text would
                                // leave the previous GameMode in place.
                                if (DistanceStrings[CurrentChoice] == "Normal")
                                    Animations.GameMode = Mode.Normal;
                                else if (DistanceStrings[CurrentChoice] == "Powerful")
                                    Animations.GameMode = Mode.Powerful;
                                else if (DistanceStrings[CurrentChoice] == "Marathon")
                                    Animations.GameMode = Mode.Marathon;
                                if (Online)
                                {
                                    ShowDistance = false;
                                    CreateSession();
                                    ShowCreate = true;
                                }
                                else if (play != null)
                                {
                                    play(playerData);
                                }
                                MovingPos = 0;
                                MovingDown = false;
                                MovingUp = false;
                                CurrentChoice = 0;
                            }
                        }
                        else if (gp.IsButtonDown(Buttons.B) && PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsButtonUp(Buttons.B) && PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsConnected)
                        {
                            // Back returns to difficulty with the cursor reset.
                            MovingPos = 0;
                            MovingDown = false;
                            MovingUp = false;
                            CurrentChoice = 0;
                            ShowDistance = false;
                            ShowDifficulty = true;
                        }
                    }
                    if (!Animations.Controller)
                    {
                        KeyboardState ks = Keyboard.GetState();
                        if (ks.IsKeyDown(Keys.Left))
                        {
                            if (CurrentChoice > 0) MovingUp = true;
                        }
                        else if (ks.IsKeyDown(Keys.Right))
                        {
                            if (CurrentChoice < DistanceStrings.Length - 1) MovingDown = true;
                        }

                        if (ks.IsKeyDown(Keys.Enter) && PrevKS.IsKeyUp(Keys.Enter) && !MovingUp && !MovingDown)
                        {
                            MenuSound.Play();
                            if (DistanceStrings[CurrentChoice] == "Sprint")
                            {
                                Animations.GameMode = Mode.Sprint;
                                if (Online)
                                {
                                    ShowDistance = false;
                                    CreateSession();
                                    ShowCreate = true;
                                }
                                else if (play != null)
                                {
                                    play(playerData);
                                }
                                MovingPos = 0;
                                MovingDown = false;
                                MovingUp = false;
                                CurrentChoice = 0;
                            }
                            else if (DistanceStrings[CurrentChoice] == "Speedy")
                            {
                                Animations.GameMode = Mode.Speedy;
                                if (Online)
                                {
                                    ShowDistance = false;
                                    CreateSession();
                                    ShowCreate = true;
                                }
                                else if (play != null)
                                {
                                    play(playerData);
                                }
                                MovingPos = 0;
                                MovingDown = false;
                                MovingUp = false;
                                CurrentChoice = 0;
                            }
                            else if (Guide.IsTrialMode)
                            {
                                frmTrial.Show();
                            }
                            else
                            {
                                if (DistanceStrings[CurrentChoice] == "Normal")
                                    Animations.GameMode = Mode.Normal;
                                else if (DistanceStrings[CurrentChoice] == "Powerful")
                                    Animations.GameMode = Mode.Powerful;
                                else if (DistanceStrings[CurrentChoice] == "Marathon")
                                    Animations.GameMode = Mode.Marathon;
                                if (Online)
                                {
                                    ShowDistance = false;
                                    CreateSession();
                                    ShowCreate = true;
                                }
                                else if (play != null)
                                {
                                    play(playerData);
                                }
                                MovingPos = 0;
                                MovingDown = false;
                                MovingUp = false;
                                CurrentChoice = 0;
                            }
                        }
                        else if (ks.IsKeyDown(Keys.Escape) && PrevKS.IsKeyUp(Keys.Escape))
                        {
                            MovingPos = 0;
                            MovingDown = false;
                            MovingUp = false;
                            CurrentChoice = 0;
                            ShowDistance = false;
                            ShowDifficulty = true;
                        }
                    }
                }
                else if (ShowCreate)
                {
                    // Status shown in the lobby. It is replaced below once a second gamer has
                    // joined, and keeps the failure text when CreateSession produced no session.
                    NetworkStatus = Animations.networkSession != null ? "Waiting for players to join" : "No network session could be created.";
                    KeyboardState ks = Keyboard.GetState();
                    // The host can start only with at least two gamers. Starting closes the
                    // session to late joiners, calls StartGame and sends a reliable Ready record
                    // from each local gamer. OnlineReady then makes the top of Update raise play
                    // on the next frame.
                    if (Animations.networkSession != null && Animations.networkSession.AllGamers.Count > 1)
                    {
                        NetworkStatus = Animations.networkSession.AllGamers.Count.ToString() + " Gamers total. Press A, to start";
                        GamePadState hostPad = GamePad.GetState(Animations.playerIndex[0]);
                        // Only player one's pad can start the game, and the test for a new press
                        // reads player one's previous state without checking that the pad was
                        // connected.
                        if (hostPad.IsButtonDown(Buttons.A) && PrevGP[(int)Animations.playerIndex[0]].IsButtonUp(Buttons.A))
                        {
                            OnlineReady = true;
                            if (!Animations.UseSockets)
                            {
                                Animations.networkSession.AllowJoinInProgress = false;
                                Animations.networkSession.StartGame();
                                foreach (LocalNetworkGamer gamer in Animations.networkSession.LocalGamers)
                                {
                                    PacketWriter packetWriter = new PacketWriter();
                                    packetWriter.Write("^Ready");
                                    gamer.SendData(packetWriter, SendDataOptions.Reliable);
                                }
                            }
                        }
                        // Enter also starts the game here, whatever the input mode.
                        if (ks.IsKeyDown(Keys.Enter) && PrevKS.IsKeyUp(Keys.Enter))
                        {
                            OnlineReady = true;
                            if (!Animations.UseSockets)
                            {
                                Animations.networkSession.AllowJoinInProgress = false;
                                Animations.networkSession.StartGame();
                                foreach (LocalNetworkGamer gamer in Animations.networkSession.LocalGamers)
                                {
                                    PacketWriter packetWriter = new PacketWriter();
                                    packetWriter.Write("^Ready");
                                    gamer.SendData(packetWriter, SendDataOptions.Reliable);
                                }
                            }
                        }
                    }
                    // Leaving the lobby disposes the session, clears Online and returns to the
                    // main menu. Either the pad or the keyboard can do it.
                    PlayerIndex index = Animations.playerIndex[CurrentPlayer];
                    GamePadState gp = GamePad.GetState(index);
                    if (gp.IsButtonDown(Buttons.B) && PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsButtonUp(Buttons.B) && PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsConnected)
                    {
                        MovingPos = 0;
                        MovingDown = false;
                        MovingUp = false;
                        CurrentChoice = 0;
                        ShowCreate = false;
                        ShowPlayers = true;
                        Online = false;
                        if (Animations.networkSession != null)
                        {
                            Animations.networkSession.Dispose();
                            Animations.networkSession = null;
                        }
                    }
                    if (ks.IsKeyDown(Keys.Escape) && PrevKS.IsKeyUp(Keys.Escape))
                    {
                        MovingPos = 0;
                        MovingDown = false;
                        MovingUp = false;
                        CurrentChoice = 0;
                        ShowCreate = false;
                        ShowPlayers = true;
                        Online = false;
                        if (Animations.networkSession != null)
                        {
                            Animations.networkSession.Dispose();
                            Animations.networkSession = null;
                        }
                    }
                    // Host side of the handshake: each received string is split on '^', then each
                    // record on '*'. For "^PlayerColor*255*0*0", the '^' split gives an empty
                    // record followed by PlayerColor*255*0*0, which splits into the tag and three
                    // values.
                    if (!Animations.UseSockets && Animations.networkSession != null)
                    {
                        foreach (LocalNetworkGamer gamer in Animations.networkSession.LocalGamers)
                        {
                            PacketReader packetReader = new PacketReader();
                            while (gamer.IsDataAvailable)
                            {
                                NetworkGamer sender;
                                gamer.ReceiveData(packetReader, out sender);
                                // Packets from local gamers are skipped. A valid PlayerColor from
                                // a remote gamer is stored under the index FindPlayerID returns
                                // for its Tag; the host then marks itself ready, starts the game
                                // and replies with Ready.
                                if (!sender.IsLocal)
                                {
                                    int playerID = Animations.FindPlayerID(sender.Tag as string);
                                    string data = packetReader.ReadString();
                                    foreach (string packet in data.Split('^'))
                                    {
                                        // Empty or unknown records fail the tag test and have no
                                        // effect.
                                        string[] values = packet.Split('*');
                                        Color receivedColor;
                                        if (values[0] == "PlayerColor" && TryReadColor(values, out receivedColor))
                                        {
                                            Animations.PlayerColor[playerID] = receivedColor;
                                            OnlineReady = true;
                                            PacketWriter packetWriter = new PacketWriter();
                                            packetWriter.Write("^Ready");
                                            Animations.networkSession.StartGame();
                                            gamer.SendData(packetWriter, SendDataOptions.Reliable);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (ShowJoin)
                {
                    // Joiner lobby. The session was found and joined by JoinSession when the color
                    // was confirmed; this screen only lets the player leave or reads the host's
                    // settings.
                    KeyboardState ks = Keyboard.GetState();
                    PlayerIndex index = Animations.playerIndex[CurrentPlayer];
                    GamePadState gp = GamePad.GetState(index);
                    if (gp.IsButtonDown(Buttons.B) && PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsButtonUp(Buttons.B) && PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsConnected)
                    {
                        if (Animations.networkSession != null)
                        {
                            Animations.networkSession.Dispose();
                            Animations.networkSession = null;
                        }
                        MovingPos = 0;
                        MovingDown = false;
                        MovingUp = false;
                        CurrentChoice = 0;
                        ShowJoin = false;
                        ShowPlayers = true;
                        Online = false;
                    }
                    if (ks.IsKeyDown(Keys.Escape) && PrevKS.IsKeyUp(Keys.Escape))
                    {
                        if (Animations.networkSession != null)
                        {
                            Animations.networkSession.Dispose();
                            Animations.networkSession = null;
                        }
                        MovingPos = 0;
                        MovingDown = false;
                        MovingUp = false;
                        CurrentChoice = 0;
                        ShowJoin = false;
                        ShowPlayers = true;
                        Online = false;
                    }
                    // Records are read only while the game type is XboxLiveJoin, as set by the
                    // Join Game choice.
                    if (Animations.GameType == GameType.XboxLiveJoin)
                    {
                        if (!Animations.UseSockets)
                        {
                            if (Animations.networkSession != null)
                            {
                                // When no session was joined, NetworkStatus keeps its earlier
                                // text, such as the message JoinSession sets when nothing is
                                // found.
                                NetworkStatus = Animations.networkSession.AllGamers.Count.ToString() + " Gamers total. Waiting for Host (" + HostName + ") to start";
                                foreach (LocalNetworkGamer gamer in Animations.networkSession.LocalGamers)
                                {
                                    PacketReader packetReader = new PacketReader();
                                    while (gamer.IsDataAvailable)
                                    {
                                        NetworkGamer sender;
                                        gamer.ReceiveData(packetReader, out sender);
                                        string tag = sender.Tag as string;
                                        if (!sender.IsLocal)
                                        {
                                            int playerID = Animations.FindPlayerID(tag);
                                            string data = packetReader.ReadString();
                                            // Records are applied in order, so a batch such as
                                            // ^Difficulty*v^GameMode*m^PlayerColor*r*g*b sets all
                                            // three values before a later Ready record makes
                                            // Update raise play.
                                            foreach (string packet in data.Split('^'))
                                            {
                                                string[] values = packet.Split('*');
                                                int receivedValue;
                                                Color receivedColor;
                                                if (values[0] == "Difficulty")
                                                {
                                                    // Difficulty and GameMode need a second field that
                                                    // parses as an int and names a defined enum value;
                                                    // anything else is ignored and not counted.
                                                    if (values.Length >= 2 && int.TryParse(values[1], out receivedValue) && Enum.IsDefined(typeof(Difficulty), receivedValue))
                                                    {
                                                        Animations.Difficulty = (Difficulty)receivedValue;
                                                        ReceivedData++;
                                                    }
                                                }
                                                else if (values[0] == "GameMode")
                                                {
                                                    if (values.Length >= 2 && int.TryParse(values[1], out receivedValue) && Enum.IsDefined(typeof(Mode), receivedValue))
                                                    {
                                                        Animations.GameMode = (Mode)receivedValue;
                                                        ReceivedData++;
                                                    }
                                                }
                                                else if (values[0] == "PlayerColor")
                                                {
                                                    // A color needs three numeric fields, read by
                                                    // TryReadColor.
                                                    if (TryReadColor(values, out receivedColor))
                                                    {
                                                        Animations.PlayerColor[playerID] = receivedColor;
                                                        ReceivedData++;
                                                    }
                                                }
                                                else if (values[0] == "Ready")
                                                    OnlineReady = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (ShowColors)
                {
                    if (MovingUp)
                    {
                        MovingPos -= 20;
                        if (MovingPos <= -300)
                        {
                            MovingPos = 0;
                            MovingUp = false;
                            CurrentChoice--;
                        }
                    }
                    else if (MovingDown)
                    {
                        MovingPos += 20;
                        if (MovingPos >= 300)
                        {
                            MovingPos = 0;
                            MovingDown = false;
                            CurrentChoice++;
                        }
                    }
                    if (MovingPos == 0)
                    {
                        MovingUp = false;
                        MovingDown = false;
                    }
                    // Only the current slot's pad drives the color choice: slot 0 during player
                    // one's pick and slot 1 once player two has signed in.
                    GamePadState gp = GamePad.GetState(Animations.playerIndex[CurrentPlayer]);

                    if (gp.ThumbSticks.Left.X < -.15f)
                    {
                        if (CurrentChoice > 0) MovingUp = true;
                    }
                    else if (gp.ThumbSticks.Left.X > .15f)
                    {
                        if (CurrentChoice < ColorStrings.Length - 1) MovingDown = true;
                    }
                    if (gp.IsButtonDown(Buttons.A) && PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsButtonUp(Buttons.A) && PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsConnected && !MovingUp && !MovingDown)
                    {
                        MenuSound.Play();
                        // A named color comes from Colors at the same index; choice 0 builds a
                        // random one.
                        if (CurrentChoice != 0)
                        {
                            Animations.PlayerColor[CurrentPlayer] = Colors[CurrentChoice];
                        }
                        else
                        {
                            float[] color = new float[3];
                            // Random color: randomUp picks the first channel, and the loop walks
                            // three channels from there, wrapping past 2 back to 0. The lower
                            // bound 256 minus i squared times 28 gives 228, 144 and 4 for i = 1, 2
                            // and 3. With randomUp 2, blue draws from 228 to 255, red from 144 to
                            // 255 and green from 4 to 255, so one channel is always bright.
                            int randomUp = random.Next(0, 3);
                            for (int i = 1, c = randomUp; c < randomUp + 3; i++, c++)
                            {
                                int D = c;
                                if (c > 2)
                                {
                                    D -= 3;
                                }
                                // Next excludes its upper bound, so values run up to 255, and
                                // dividing by 256 keeps every channel below 1.
                                color[D] = (random.Next((int)(256f - Math.Pow(i, 2.0) * 28), 256)) / 256f;
                            }
                            // The three channels become the current slot's color, replacing any
                            // earlier pick.
                            Animations.PlayerColor[CurrentPlayer] = new Color(color[0], color[1], color[2]);
                        }
                        MovingPos = 0;
                        MovingDown = false;
                        MovingUp = false;
                        CurrentChoice = 0;
                        ShowColors = false;
                        // Where the pick leads depends on how the screen was reached. A joiner
                        // joins at once, and JoinSession's blocking search holds up this frame. A
                        // host goes on to difficulty. Player two's pick restores the saved slot
                        // and goes to difficulty. Player one's local pick waits for player two to
                        // press Start.
                        if (OnlineJoin)
                        {
                            ShowJoin = true;
                            JoinSession();
                        }
                        else if (OnlineCreate)
                        {
                            ShowDifficulty = true;
                        }
                        else if (SecondColors)
                        {
                            // CurrentPlayer goes back to the saved slot, so that slot's pad drives
                            // the steps that follow.
                            CurrentPlayer = PrevCurrentPlayer;
                            ShowDifficulty = true;
                            SecondColors = false;
                        }
                        else
                            Player2PressStart = true;
                    }
                    else if (gp.IsButtonDown(Buttons.B) && PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsButtonUp(Buttons.B) && PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsConnected)
                    {
                        MovingPos = 0;
                        MovingDown = false;
                        MovingUp = false;
                        CurrentChoice = 0;
                        ShowColors = false;
                        // Backing out of player two's pick returns to Player2PressStart; any other
                        // pick backs out to the main menu.
                        if (SecondColors)
                        {
                            Player2PressStart = true;
                            CurrentPlayer = PrevCurrentPlayer;
                            SecondColors = false;
                        }
                        else
                            ShowPlayers = true;
                    }

                    if (!Animations.Controller)
                    {
                        KeyboardState ks = Keyboard.GetState();
                        if (ks.IsKeyDown(Keys.Left))
                        {
                            if (CurrentChoice > 0) MovingUp = true;
                        }
                        else if (ks.IsKeyDown(Keys.Right))
                        {
                            if (CurrentChoice < ColorStrings.Length - 1) MovingDown = true;
                        }
                        if (ks.IsKeyDown(Keys.Enter) && PrevKS.IsKeyUp(Keys.Enter) && !MovingUp && !MovingDown)
                        {
                            MenuSound.Play();
                            if (CurrentChoice != 0)
                            {
                                Animations.PlayerColor[CurrentPlayer] = Colors[CurrentChoice];
                            }
                            else
                            {
                                float[] color = new float[3];
                                int randomUp = random.Next(0, 3);
                                for (int i = 1, c = randomUp; c < randomUp + 3; i++, c++)
                                {
                                    int D = c;
                                    if (c > 2)
                                    {
                                        D -= 3;
                                    }
                                    color[D] = (random.Next((int)(256f - Math.Pow(i, 2.0) * 28), 256)) / 256f;
                                }
                                Animations.PlayerColor[CurrentPlayer] = new Color(color[0], color[1], color[2]);
                            }
                            MovingPos = 0;
                            MovingDown = false;
                            MovingUp = false;
                            CurrentChoice = 0;
                            ShowColors = false;
                            if (OnlineJoin)
                            {
                                ShowJoin = true;
                                JoinSession();
                            }
                            else if (OnlineCreate)
                            {
                                ShowDifficulty = true;
                            }
                            else if (SecondColors)
                            {
                                CurrentPlayer = PrevCurrentPlayer;
                                ShowDifficulty = true;
                                SecondColors = false;
                            }
                            else
                                Player2PressStart = true;
                        }
                        else if (ks.IsKeyDown(Keys.Escape) && PrevKS.IsKeyUp(Keys.Escape))
                        {
                            MovingPos = 0;
                            MovingDown = false;
                            MovingUp = false;
                            CurrentChoice = 0;
                            ShowColors = false;
                            if (SecondColors)
                            {
                                Player2PressStart = true;
                                CurrentPlayer = PrevCurrentPlayer;
                                SecondColors = false;
                            }
                            else
                                ShowPlayers = true;
                        }
                    }
                }
                else if (ShowOnline)
                {
                    if (MovingUp)
                    {
                        MovingPos -= 20;
                        if (MovingPos <= -300)
                        {
                            MovingPos = 0;
                            MovingUp = false;
                            CurrentChoice--;
                        }
                    }
                    else if (MovingDown)
                    {
                        MovingPos += 20;
                        if (MovingPos >= 300)
                        {
                            MovingPos = 0;
                            MovingDown = false;
                            CurrentChoice++;
                        }
                    }
                    if (MovingPos == 0)
                    {
                        MovingUp = false;
                        MovingDown = false;
                    }
                    GamePadState gp = GamePad.GetState(Animations.playerIndex[CurrentPlayer]);

                    // On this screen a slide starts only when that direction is not already
                    // running.
                    if (gp.ThumbSticks.Left.X < -.15f && !MovingUp)
                    {
                        if (CurrentChoice > 0) MovingUp = true;
                    }
                    else if (gp.ThumbSticks.Left.X > .15f && !MovingDown)
                    {
                        if (CurrentChoice < OnlineStrings.Length - 1) MovingDown = true;
                    }
                    if (gp.IsButtonDown(Buttons.A) && PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsButtonUp(Buttons.A) && PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsConnected && !MovingUp && !MovingDown)
                    {
                        MenuSound.Play();
                        // Both options go through the color screen first; the game type and the
                        // OnlineJoin and OnlineCreate pair decide what happens after it.
                        if (CurrentChoice == 0)
                        {
                            ShowOnline = false;
                            Online = true;
                            ShowColors = true;
                            Animations.GameType = GameType.XboxLiveJoin;
                            OnlineJoin = true;
                            OnlineCreate = false;
                        }
                        else
                        {
                            Online = true;
                            ShowOnline = false;
                            ShowColors = true;
                            Animations.GameType = GameType.XboxLiveHost;
                            OnlineCreate = true;
                            OnlineJoin = false;
                        }
                        MovingPos = 0;
                        MovingDown = false;
                        MovingUp = false;
                        CurrentChoice = 0;
                    }
                    else if (gp.IsButtonDown(Buttons.B) && PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsButtonUp(Buttons.B) && PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsConnected)
                    {
                        // Back clears Online and returns to the main menu.
                        Online = false;
                        MovingPos = 0;
                        MovingDown = false;
                        MovingUp = false;
                        CurrentChoice = 0;
                        ShowOnline = false;
                        ShowPlayers = true;
                    }

                    if (!Animations.Controller)
                    {
                        KeyboardState ks = Keyboard.GetState();
                        if (ks.IsKeyDown(Keys.Left) && !MovingUp)
                        {
                            if (CurrentChoice > 0) MovingUp = true;
                        }
                        else if (ks.IsKeyDown(Keys.Right) && !MovingRight)
                        {
                            if (CurrentChoice < OnlineStrings.Length - 1) MovingDown = true;
                        }
                        if (ks.IsKeyDown(Keys.Enter) && PrevKS.IsKeyUp(Keys.Enter) && !MovingUp && !MovingDown)
                        {
                            MenuSound.Play();
                            if (CurrentChoice == 0)
                            {
                                ShowOnline = false;
                                Online = true;
                                ShowColors = true;
                                Animations.GameType = GameType.XboxLiveJoin;
                                OnlineJoin = true;
                                OnlineCreate = false;
                            }
                            else
                            {
                                Online = true;
                                ShowOnline = false;
                                ShowColors = true;
                                Animations.GameType = GameType.XboxLiveHost;
                                OnlineCreate = true;
                                OnlineJoin = false;
                            }
                            MovingPos = 0;
                            MovingDown = false;
                            MovingUp = false;
                            CurrentChoice = 0;
                        }
                        else if (ks.IsKeyDown(Keys.Escape) && PrevKS.IsKeyUp(Keys.Escape))
                        {
                            MovingPos = 0;
                            MovingDown = false;
                            MovingUp = false;
                            CurrentChoice = 0;
                            ShowOnline = false;
                            ShowPlayers = true;
                        }
                    }
                }
                else if (ShowAwards)
                {
                    // Awards list, scrolled vertically by the pad or the keyboard with no
                    // keyboard-mode check.
                    GamePadState gp = GamePad.GetState(Animations.playerIndex[CurrentPlayer]);

                    // && binds tighter than ||, so holding B leaves the page on any frame, while
                    // Escape needs a new press.
                    if (gp.IsButtonDown(Buttons.B) || Keyboard.GetState().IsKeyDown(Keys.Escape) && PrevKS.IsKeyUp(Keys.Escape))
                    {
                        MovingPos = 0;
                        MovingUp = false;
                        MovingDown = false;
                        ShowAwards = false;
                        ShowPlayers = true;
                    }

                    // Up on the stick, D-pad or arrow keys sets MovingDown, which walks toward
                    // lower award indices, and down sets MovingUp. Each sets one flag and clears
                    // the other, and both stop at the ends of ListAwards.
                    if (gp.ThumbSticks.Left.Y > .15f || gp.DPad.Up == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Up))
                    {
                        if (SelectedAwards > 0)
                        {
                            MovingDown = true;
                            MovingUp = false;
                        }
                    }
                    else if (gp.ThumbSticks.Left.Y < -.15f || gp.DPad.Down == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Down))
                    {
                        if (SelectedAwards < ListAwards.Count - 1)
                        {
                            MovingUp = true;
                            MovingDown = false;
                        }
                    }
                    // MovingPos moves 10 per frame; at 100 the selection drops by one and the
                    // offset resets. Draw shifts the rows by half a row height times
                    // MovingPos/100, so a full step of 100 moves the list by exactly one row
                    // spacing of 55.
                    if (MovingDown)
                    {
                        MovingPos += 10;
                        if (MovingPos == 0)
                        {
                            MovingDown = false;
                        }
                        if (MovingPos >= 100)
                        {
                            MovingDown = false;
                            MovingPos = 0;
                            SelectedAwards--;
                        }
                    }
                    else if (MovingUp)
                    {
                        MovingPos -= 10;
                        if (MovingPos == 0) MovingUp = false;
                        if (MovingPos <= -100)
                        {
                            MovingUp = false;
                            MovingPos = 0;
                            SelectedAwards++;
                        }
                    }
                }
                else if (Credits)
                {
                    // CreditScroll drops by 2 for each of the four pads, 8 per frame in all. B on
                    // any pad ends the credits, with the test for a new press read from the
                    // current player's pad state.
                    for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++)
                    {
                        GamePadState gp = GamePad.GetState(index);
                        CreditScroll-=2;
                        if (gp.IsButtonDown(Buttons.B) && PrevGP[(int)Animations.playerIndex[CurrentPlayer]].IsButtonUp(Buttons.B))
                        {
                            Credits = false;
                            ShowPlayers = true;
                        }
                    }
                    // Escape ends the credits only in keyboard mode. Draw also ends them once the
                    // last line scrolls above the screen.
                    if (!Animations.Controller)
                    {
                        KeyboardState ks = Keyboard.GetState();
                        if (ks.IsKeyDown(Keys.Escape) && PrevKS.IsKeyUp(Keys.Escape))
                        {
                            Credits = false;
                            ShowPlayers = true;
                        }
                    }
                }
                // The keyboard is read before the pads and stored after them; both snapshots
                // become the previous state for the next frame's tests for new presses.
                KeyboardState prev = Keyboard.GetState();
                for (int i = 0; i < 4; i++)PrevGP[i] = GamePad.GetState((PlayerIndex)i);
                PrevKS = prev;
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Paints the warped title image, then the screen matching the flags, then the forms.
        /// SpriteBatches are ended and begun again around each shader change. The End call near the
        /// end of this method closes whichever batch the screen branch left open.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (Enabled)
            {
                Game.GraphicsDevice.Clear(Color.Black);
                // The Jello shader's Timer follows Fade/10. Potency fades linearly from 0.1 to 0
                // over 800 frames and then stays at 0; at Fade 400 it is 0.05.
                effect.Parameters["Timer"].SetValue(Fade / 10);
                effect.CurrentTechnique = effect.Techniques["Jello"];
                effect.Parameters["Potency"].SetValue(.1f-.1f * Math.Min(Fade/800, 1));
                spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
                effect.CurrentTechnique.Passes[0].Apply();
                spriteBatch.Draw(StartupTex, new Rectangle(view.TitleSafeArea.X, view.TitleSafeArea.Y, view.TitleSafeArea.Width, view.TitleSafeArea.Height), Color.White);

                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
                if (ShowPressStart)
                {
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
                    string text = "Press Start to Begin or Back to Exit";
                    // The prompt is centered horizontally, 100 pixels above the title-safe height.
                    // Its alpha, the absolute value of sin(Fade/10), repeats about every 31
                    // frames.
                    spriteBatch.DrawString(MessageFont, text, new Vector2((view.Width / 2) - (MessageFont.MeasureString(text).X / 2), view.TitleSafeArea.Height - 100), new Color(1f, 1f, 1f, (float)Math.Abs(Math.Sin(Fade / 10))));
                }
                else if (Player2PressStart)
                {
                    string text = "Player 2 Press Start";
                    spriteBatch.DrawString(MessageFont, text, new Vector2((view.Width / 2) - (MessageFont.MeasureString(text).X / 2), view.TitleSafeArea.Height - 100), new Color(1f, 1f, 1f, (float)Math.Abs(Math.Sin(Fade / 10))));
                }
                else if (ShowPlayers)
                {
                    // Main carousel in four passes: buttons left of the cursor plain, the centered
                    // button with a stronger wobble (Potency 0.02), all labels with a faint one
                    // (0.005), then buttons right of the cursor.
                    int i;
                    float width;
                    for (i = 0; i < currentButton; i++)
                    {
                        // Buttons are 512 wide unless the label is wider than 256, in which case
                        // the button is twice the label width, so a 300-pixel label gets a
                        // 600-pixel button. With a 1280-wide view, a 512 button, no slide and i
                        // one past the cursor, x is 640 - 256 + 300 = 684.
                        width = 512f;
                        if (MessageFont.MeasureString(buttonStrings[i]).X > 256f) width = MessageFont.MeasureString(buttonStrings[i]).X * 2f;
                        Color c = new Color(1f, 1f, 1f, .6f);
                        spriteBatch.Draw(Button,
                            new Rectangle((int)(view.Width / 2 - width / 2 - MovingPos + 300 * (i - currentButton)), ((view.Height - 100) - (Button.Height / 2)), (int)width, Button.Height),
                            c);
                    }
                    spriteBatch.End();
                    effect.Parameters["Timer"].SetValue(Fade / 10);
                    effect.CurrentTechnique = effect.Techniques["Jello"];
                    effect.Parameters["Potency"].SetValue(.02f);
                    spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
                    effect.CurrentTechnique.Passes[0].Apply();
                    i = currentButton;
                    float width2 = 512f;
                    if (MessageFont.MeasureString(buttonStrings[i]).X > 256f) width2 = MessageFont.MeasureString(buttonStrings[i]).X * 2f;
                    Color c2 = new Color(1f, 1f, 1f, .6f);
                    // The centered button turns fully white only when no slide is running.
                    if (currentButton == i && !MovingRight && !MovingLeft) c2 = Color.White;
                    spriteBatch.Draw(Button,
                            new Rectangle((int)(view.Width / 2 - width2 / 2 - MovingPos + 300 * (i - currentButton)), ((view.Height - 100) - (Button.Height / 2)), (int)width2, Button.Height),
                            c2);
                    spriteBatch.End();
                    effect.Parameters["Potency"].SetValue(0.005f);
                    spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
                    effect.CurrentTechnique.Passes[0].Apply();
                    for (i = 0; i < buttonStrings.Length; i++)
                    {
                        spriteBatch.DrawString(MessageFont, buttonStrings[i],
                             new Vector2 (
                                 (int)((view.Width / 2 - MessageFont.MeasureString(buttonStrings[i]).X / 2) - MovingPos + 300 * (i - currentButton)),
                                (int)(( view.Height - 100) - (MessageFont.MeasureString(buttonStrings[i]).Y / 2))
                            ),
                            Color.White);
                    }
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
                    for (i = currentButton + 1; i < buttonStrings.Length; i++)
                    {
                        width = 512f;
                        if (MessageFont.MeasureString(buttonStrings[i]).X > 256f) width = MessageFont.MeasureString(buttonStrings[i]).X * 2f;
                        Color c = new Color(1f, 1f, 1f, .6f);
                        if (currentButton == i && !MovingRight && !MovingLeft) c = Color.White;
                        spriteBatch.Draw(Button,
                            new Rectangle((int)(view.Width / 2 - width / 2 - MovingPos + 300 * (i - currentButton)), ((view.Height - 100) - (Button.Height / 2)), (int)width, Button.Height),
                            c);
                    }
                }
                else if (ShowDifficulty)
                {
                    // Header: the chosen main-menu entry is drawn above the carousel, at 150
                    // pixels plus one button height above the bottom, with no slide offset.
                    int i = currentButton;
                    float width = 512f;
                    if (MessageFont.MeasureString(buttonStrings[i]).X > 256f) width = MessageFont.MeasureString(buttonStrings[i]).X * 2f;
                    Color c = new Color(1f, 1f, 1f, .6f);
                    if (currentButton == i && !MovingRight && !MovingLeft) c = Color.White;
                    spriteBatch.Draw(Button,
                            new Rectangle((int)(view.Width / 2 - width / 2), ((view.Height - 150) - Button.Height), (int)width, Button.Height),
                            c);
                    spriteBatch.DrawString(MessageFont, buttonStrings[i],
                             new Vector2(
                                 (int)(view.Width / 2 - MessageFont.MeasureString(buttonStrings[i]).X / 2),
                                 (int)(( ( view.Height - 150) - (Button.Height / 2)) - (MessageFont.MeasureString(buttonStrings[i]).Y / 2))
                            ),
                            Color.White);

                    // The difficulty carousel follows, with the same layout and passes as the main
                    // menu.
                    for (i = 0; i < CurrentChoice; i++)
                    {
                        width = 512f;
                        if (MessageFont.MeasureString(DifficultyStrings[i]).X > 256f) width = MessageFont.MeasureString(DifficultyStrings[i]).X * 2f;
                        c = new Color(1f, 1f, 1f, .6f);
                        if (CurrentChoice == i && !MovingDown && !MovingUp) c = Color.White;
                        spriteBatch.Draw(Button,
                            new Rectangle((int)(view.Width / 2 - width / 2 - MovingPos + 300 * (i - CurrentChoice)), ((view.Height - 100) - (Button.Height / 2)), (int)width, Button.Height),
                            c);
                    }
                    spriteBatch.End();
                    effect.Parameters["Timer"].SetValue(Fade / 10);
                    effect.CurrentTechnique = effect.Techniques["Jello"];
                    effect.Parameters["Potency"].SetValue(.02f);
                    spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
                    effect.CurrentTechnique.Passes[0].Apply();
                    i = CurrentChoice;
                    width = 512f;
                    if (MessageFont.MeasureString(DifficultyStrings[i]).X > 256f) width = MessageFont.MeasureString(DifficultyStrings[i]).X * 2f;
                    c = new Color(1f, 1f, 1f, .6f);
                    if (CurrentChoice == i && !MovingDown && !MovingUp) c = Color.White;
                    spriteBatch.Draw(Button,
                            new Rectangle((int)(view.Width / 2 - width / 2 - MovingPos + 300 * (i - CurrentChoice)), ((view.Height - 100) - (Button.Height / 2)), (int)width, Button.Height),
                            c);
                    spriteBatch.End();
                    effect.Parameters["Potency"].SetValue(0.005f);
                    spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
                    effect.CurrentTechnique.Passes[0].Apply();
                    for (i = 0; i < DifficultyStrings.Length; i++)
                    {
                        spriteBatch.DrawString(MessageFont, DifficultyStrings[i],
                             new Vector2(
                                 (int)((view.Width / 2 - MessageFont.MeasureString(DifficultyStrings[i]).X / 2) - MovingPos + 300 * (i - CurrentChoice)),
                                (int)(( view.Height - 100 ) - (MessageFont.MeasureString(DifficultyStrings[i]).Y / 2))
                            ),
                            Color.White);
                    }
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
                    for (i = CurrentChoice + 1; i < DifficultyStrings.Length; i++)
                    {
                        width = 512f;
                        if (MessageFont.MeasureString(DifficultyStrings[i]).X > 256f) width = MessageFont.MeasureString(DifficultyStrings[i]).X * 2f;
                        c = new Color(1f, 1f, 1f, .6f);
                        if (CurrentChoice == i && !MovingDown && !MovingUp) c = Color.White;
                        spriteBatch.Draw(Button,
                            new Rectangle((int)(view.Width / 2 - width / 2 - MovingPos + 300 * (i - CurrentChoice)), ((view.Height - 100) - (Button.Height / 2)), (int)width, Button.Height),
                            c);
                    }
                    DrawButtonDescriptions("Normal is the suggested difficulty");
                }
                else if (ShowDistance)
                {
                    int i = currentButton;
                    float width = 512f;
                    if (MessageFont.MeasureString(buttonStrings[i]).X > 256f) width = MessageFont.MeasureString(buttonStrings[i]).X * 2f;
                    Color c = new Color(1f, 1f, 1f, .6f);
                    if (currentButton == i && !MovingRight && !MovingLeft) c = Color.White;
                    spriteBatch.Draw(Button,
                            new Rectangle((int)(view.Width / 2 - width / 2), ((view.Height - 150) - Button.Height), (int)width, Button.Height),
                            c);
                    spriteBatch.DrawString(MessageFont, buttonStrings[i],
                             new Vector2(
                                 (int)(view.Width / 2 - MessageFont.MeasureString(buttonStrings[i]).X / 2),
                                 (int)(((view.Height - 150) - (Button.Height / 2)) - (MessageFont.MeasureString(buttonStrings[i]).Y / 2))
                            ),
                            Color.White);

                    for (i = 0; i < CurrentChoice; i++)
                    {
                        width = 512f;
                        if (MessageFont.MeasureString(DistanceStrings[i]).X > 256f) width = MessageFont.MeasureString(DistanceStrings[i]).X * 2f;
                        c = new Color(1f, 1f, 1f, .6f);
                        spriteBatch.Draw(Button,
                            new Rectangle((int)(view.Width / 2 - width / 2 - MovingPos + 300 * (i - CurrentChoice)), ((view.Height - 100) - (Button.Height / 2)), (int)width, Button.Height),
                            c);
                    }
                    spriteBatch.End();
                    effect.Parameters["Timer"].SetValue(Fade / 10);
                    effect.CurrentTechnique = effect.Techniques["Jello"];
                    effect.Parameters["Potency"].SetValue(.02f);
                    spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
                    effect.CurrentTechnique.Passes[0].Apply();
                    i = CurrentChoice;
                    width = 512f;
                    if (MessageFont.MeasureString(DistanceStrings[i]).X > 256f) width = MessageFont.MeasureString(DistanceStrings[i]).X * 2f;
                    c = new Color(1f, 1f, 1f, .6f);
                    if (CurrentChoice == i && !MovingRight && !MovingLeft) c = Color.White;
                    spriteBatch.Draw(Button,
                            new Rectangle((int)(view.Width / 2 - width / 2 - MovingPos + 300 * (i - CurrentChoice)), ((view.Height - 100) - (Button.Height / 2)), (int)width, Button.Height),
                            c);
                    spriteBatch.End();
                    effect.Parameters["Potency"].SetValue(0.005f);
                    spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
                    effect.CurrentTechnique.Passes[0].Apply();
                    for (i = 0; i < DistanceStrings.Length; i++)
                    {
                        spriteBatch.DrawString(MessageFont, DistanceStrings[i],
                             new Vector2(
                                 (int)((view.Width / 2 - MessageFont.MeasureString(DistanceStrings[i]).X / 2) - MovingPos + 300 * (i - CurrentChoice)),
                                (int)(( view.Height - 100 ) - (MessageFont.MeasureString(DistanceStrings[i]).Y / 2))
                            ),
                            Color.White);
                    }
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
                    for (i = CurrentChoice + 1; i < DistanceStrings.Length; i++)
                    {
                        width = 512f;
                        if (MessageFont.MeasureString(DistanceStrings[i]).X > 256f) width = MessageFont.MeasureString(DistanceStrings[i]).X * 2f;
                        c = new Color(1f, 1f, 1f, .6f);
                        spriteBatch.Draw(Button,
                            new Rectangle((int)(view.Width / 2 - width / 2 - MovingPos + 300 * (i - CurrentChoice)), ((view.Height - 100) - (Button.Height / 2)), (int)width, Button.Height),
                            c);
                    }
                    // The description line matches the label at the cursor.
                    if (DistanceStrings[CurrentChoice] == "Speedy")
                        DrawButtonDescriptions("Can you keep up?");
                    else if(DistanceStrings[CurrentChoice] == "Sprint")
                        DrawButtonDescriptions("Funnest game to play with a group.");
                    else if (DistanceStrings[CurrentChoice] == "Powerful")
                        DrawButtonDescriptions("Like Powerups, RBCs, DNA? You'll like this.");
                    else if (DistanceStrings[CurrentChoice] == "Marathon")
                        DrawButtonDescriptions("Warning: Extremely long game.");
                    else if(DistanceStrings[CurrentChoice] == "Normal")
                        DrawButtonDescriptions("You guessed it, standard game.");
                }
                else if (ShowSinglePlayer)
                {
                    int i = currentButton;
                    float width = 512f;
                    if (MessageFont.MeasureString(buttonStrings[i]).X > 256f) width = MessageFont.MeasureString(buttonStrings[i]).X * 2f;
                    Color c = new Color(1f, 1f, 1f, .6f);
                    if (currentButton == i && !MovingRight && !MovingLeft) c = Color.White;
                    spriteBatch.Draw(Button,
                            new Rectangle((int)(view.Width / 2 - width / 2), ((view.Height - 150) - Button.Height), (int)width, Button.Height),
                            c);
                    spriteBatch.DrawString(MessageFont, buttonStrings[i],
                             new Vector2(
                                 (int)(view.Width / 2 - MessageFont.MeasureString(buttonStrings[i]).X / 2),
                                 (int)(((view.Height - 150) - (Button.Height / 2)) - (MessageFont.MeasureString(buttonStrings[i]).Y / 2))
                            ),
                            Color.White);

                    for (i = 0; i < CurrentChoice; i++)
                    {
                        width = 512f;
                        if (MessageFont.MeasureString(SinglePlayerStrings[i]).X > 256f) width = MessageFont.MeasureString(SinglePlayerStrings[i]).X * 2f;
                        c = new Color(1f, 1f, 1f, .6f);
                        spriteBatch.Draw(Button,
                            new Rectangle((int)(view.Width / 2 - width / 2 - MovingPos + 300 * (i - CurrentChoice)), ((view.Height - 100) - (Button.Height / 2)), (int)width, Button.Height),
                            c);
                    }
                    spriteBatch.End();
                    effect.Parameters["Timer"].SetValue(Fade / 10);
                    effect.CurrentTechnique = effect.Techniques["Jello"];
                    effect.Parameters["Potency"].SetValue(.02f);
                    spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
                    effect.CurrentTechnique.Passes[0].Apply();
                    i = CurrentChoice;
                    width = 512f;
                    if (MessageFont.MeasureString(SinglePlayerStrings[i]).X > 256f) width = MessageFont.MeasureString(SinglePlayerStrings[i]).X * 2f;
                    c = new Color(1f, 1f, 1f, .6f);
                    if (CurrentChoice == i && !MovingRight && !MovingLeft) c = Color.White;
                    spriteBatch.Draw(Button,
                            new Rectangle((int)(view.Width / 2 - width / 2 - MovingPos + 300 * (i - CurrentChoice)), ((view.Height - 100) - (Button.Height / 2)), (int)width, Button.Height),
                            c);
                    spriteBatch.End();
                    effect.Parameters["Potency"].SetValue(0.005f);
                    spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
                    effect.CurrentTechnique.Passes[0].Apply();
                    for (i = 0; i < SinglePlayerStrings.Length; i++)
                    {
                        spriteBatch.DrawString(MessageFont, SinglePlayerStrings[i],
                             new Vector2(
                                 (int)((view.Width / 2 - MessageFont.MeasureString(SinglePlayerStrings[i]).X / 2) - MovingPos + 300 * (i - CurrentChoice)),
                                (int)(( view.Height - 100 ) - (MessageFont.MeasureString(SinglePlayerStrings[i]).Y / 2))
                            ),
                            Color.White);
                    }
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
                    for (i = CurrentChoice + 1; i < SinglePlayerStrings.Length; i++)
                    {
                        width = 512f;
                        if (MessageFont.MeasureString(SinglePlayerStrings[i]).X > 256f) width = MessageFont.MeasureString(SinglePlayerStrings[i]).X * 2f;
                        c = new Color(1f, 1f, 1f, .6f);
                        spriteBatch.Draw(Button,
                            new Rectangle((int)(view.Width / 2 - width / 2 - MovingPos + 300 * (i - CurrentChoice)), ((view.Height - 100) - (Button.Height / 2)), (int)width, Button.Height),
                            c);
                    }
                    DrawButtonDescriptions("Too good for your friends? Try these challenges.");
                }
                else if (ShowSinglePlayerLevel)
                {
                    int i = currentButton;
                    float width = 512f;
                    if (MessageFont.MeasureString(buttonStrings[i]).X > 256f) width = MessageFont.MeasureString(buttonStrings[i]).X * 2f;
                    Color c = new Color(1f, 1f, 1f, .6f);
                    if (currentButton == i && !MovingRight && !MovingLeft) c = Color.White;
                    spriteBatch.Draw(Button,
                            new Rectangle((int)(view.Width / 2 - width / 2), ((view.Height - 150) - Button.Height), (int)width, Button.Height),
                            c);
                    spriteBatch.DrawString(MessageFont, buttonStrings[i],
                             new Vector2(
                                 (int)(view.Width / 2 - MessageFont.MeasureString(buttonStrings[i]).X / 2),
                                 (int)(((view.Height - 150) - (Button.Height / 2)) - (MessageFont.MeasureString(buttonStrings[i]).Y / 2))
                            ),
                            Color.White);

                    for (i = 0; i < CurrentChoice; i++)
                    {
                        width = 512f;
                        if (MessageFont.MeasureString(SinglePlayerGameTypeStrings[i]).X > 256f) width = MessageFont.MeasureString(SinglePlayerGameTypeStrings[i]).X * 2f;
                        c = new Color(1f, 1f, 1f, .6f);
                        spriteBatch.Draw(Button,
                            new Rectangle((int)(view.Width / 2 - width / 2 - MovingPos + 300 * (i - CurrentChoice)), ((view.Height - 100) - (Button.Height / 2)), (int)width, Button.Height),
                            c);
                    }
                    spriteBatch.End();
                    effect.Parameters["Timer"].SetValue(Fade / 10);
                    effect.CurrentTechnique = effect.Techniques["Jello"];
                    effect.Parameters["Potency"].SetValue(.02f);
                    spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
                    effect.CurrentTechnique.Passes[0].Apply();
                    i = CurrentChoice;
                    width = 512f;
                    if (MessageFont.MeasureString(SinglePlayerGameTypeStrings[i]).X > 256f) width = MessageFont.MeasureString(SinglePlayerGameTypeStrings[i]).X * 2f;
                    c = new Color(1f, 1f, 1f, .6f);
                    if (CurrentChoice == i && !MovingRight && !MovingLeft) c = Color.White;
                    spriteBatch.Draw(Button,
                            new Rectangle((int)(view.Width / 2 - width / 2 - MovingPos + 300 * (i - CurrentChoice)), ((view.Height - 100) - (Button.Height / 2)), (int)width, Button.Height),
                            c);
                    spriteBatch.End();
                    effect.Parameters["Potency"].SetValue(0.005f);
                    spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
                    effect.CurrentTechnique.Passes[0].Apply();
                    for (i = 0; i < SinglePlayerGameTypeStrings.Length; i++)
                    {
                        spriteBatch.DrawString(MessageFont, SinglePlayerGameTypeStrings[i],
                             new Vector2(
                                 (int)((view.Width / 2 - MessageFont.MeasureString(SinglePlayerGameTypeStrings[i]).X / 2) - MovingPos + 300 * (i - CurrentChoice)),
                                (int)(( view.Height - 100 ) - (MessageFont.MeasureString(SinglePlayerGameTypeStrings[i]).Y / 2))
                            ),
                            Color.White);
                    }
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
                    // Level buttons right of the cursor turn dark grey when their index is greater
                    // than the unlocked count; with ShooterUnlocked 1 and the cursor at 0, buttons
                    // 2 and 3 are grey. The centered button and the buttons left of the cursor are
                    // drawn without this check.
                    for (i = CurrentChoice + 1; i < SinglePlayerGameTypeStrings.Length; i++)
                    {
                        c = new Color(1f, 1f, 1f, .6f);
                        if (Animations.SinglePlayerGameType == SinglePlayerGameType.TopSpeed)
                        {
                            if (playerData[0].TopSpeedUnlocked < i)
                                c = new Color(.2f, .2f, .2f);
                        }
                        else if (Animations.SinglePlayerGameType == SinglePlayerGameType.SizeMatters)
                        {
                            if (playerData[0].SizeMattersUnlocked < i)
                                c = new Color(.2f, .2f, .2f);
                        }
                        else if (Animations.SinglePlayerGameType == SinglePlayerGameType.Shooter)
                        {
                            if (playerData[0].ShooterUnlocked < i)
                                c = new Color(.2f, .2f, .2f);
                        }
                        else if (Animations.SinglePlayerGameType == SinglePlayerGameType.Blind)
                        {
                            if (playerData[0].BlindUnlocked < i)
                                c = new Color(.2f, .2f, .2f);
                        }
                        width = 512f;
                        if (MessageFont.MeasureString(SinglePlayerGameTypeStrings[i]).X > 256f) width = MessageFont.MeasureString(SinglePlayerGameTypeStrings[i]).X * 2f;
                        spriteBatch.Draw(Button,
                            new Rectangle((int)(view.Width / 2 - width / 2 - MovingPos + 300 * (i - CurrentChoice)), ((view.Height - 100) - (Button.Height / 2)), (int)width, Button.Height),
                            c);
                    }
                    if (Animations.SinglePlayerGameType == SinglePlayerGameType.TopSpeed)
                        DrawButtonDescriptions("Wanna go fast? Me too.");
                    else if (Animations.SinglePlayerGameType == SinglePlayerGameType.Blind)
                        DrawButtonDescriptions("Help! I can't see where I'm going!");
                    else if(Animations.SinglePlayerGameType == SinglePlayerGameType.Shooter)
                    DrawButtonDescriptions("Pew Pew. Payback to those WBCs.");
                    else if(Animations.SinglePlayerGameType == SinglePlayerGameType.SizeMatters)
                    DrawButtonDescriptions("Sometimes Size Matters more than others");
                }
                else if (ShowColors)
                {
                    // The header shows which slot is picking, as Player: 1 or Player: 2, or the
                    // online label when Online is set.
                    string text = "Player: " + Convert.ToString(CurrentPlayer + 1);
                    if (Online) text = "Xbox Live";
                    int i = currentButton;
                    float width = 512f;
                    if (MessageFont.MeasureString(text).X > 256f) width = MessageFont.MeasureString(text).X * 2f;
                    Color c = new Color(1f, 1f, 1f, .6f);
                    if (currentButton == i && !MovingRight && !MovingLeft) c = Color.White;
                    spriteBatch.Draw(Button,
                            new Rectangle((int)(view.Width / 2 - width / 2), ((view.Height - 150) - Button.Height), (int)width, Button.Height),
                            c);
                    spriteBatch.DrawString(MessageFont, text,
                             new Vector2(
                                 (int)(view.Width / 2 - MessageFont.MeasureString(text).X / 2),
                                 (int)(((view.Height - 150) - (Button.Height / 2)) - (MessageFont.MeasureString(text).Y / 2))
                            ),
                            Color.White);

                    for (i = 0; i < CurrentChoice; i++)
                    {
                        width = 512f;
                        if (MessageFont.MeasureString(ColorStrings[i]).X > 256f) width = MessageFont.MeasureString(ColorStrings[i]).X * 2f;
                        c = new Color(1f, 1f, 1f, .6f);
                        spriteBatch.Draw(Button,
                            new Rectangle((int)(view.Width / 2 - width / 2 - MovingPos + 300 * (i - CurrentChoice)), ((view.Height - 100) - (Button.Height / 2)), (int)width, Button.Height),
                            c);
                    }
                    spriteBatch.End();
                    effect.Parameters["Timer"].SetValue(Fade / 10);
                    effect.CurrentTechnique = effect.Techniques["Jello"];
                    effect.Parameters["Potency"].SetValue(.02f);
                    spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
                    effect.CurrentTechnique.Passes[0].Apply();
                    i = CurrentChoice;
                    width = 512f;
                    if (MessageFont.MeasureString(ColorStrings[i]).X > 256f) width = MessageFont.MeasureString(ColorStrings[i]).X * 2f;
                    c = new Color(1f, 1f, 1f, .6f);
                    if (CurrentChoice == i && !MovingRight && !MovingLeft) c = Color.White;
                    spriteBatch.Draw(Button,
                            new Rectangle((int)(view.Width / 2 - width / 2 - MovingPos + 300 * (i - CurrentChoice)), ((view.Height - 100) - (Button.Height / 2)), (int)width, Button.Height),
                            c);
                    spriteBatch.End();
                    effect.Parameters["Potency"].SetValue(0.005f);
                    spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
                    effect.CurrentTechnique.Passes[0].Apply();
                    for (i = 0; i < ColorStrings.Length; i++)
                    {
                        spriteBatch.DrawString(MessageFont, ColorStrings[i],
                             new Vector2(
                                 (int)((view.Width / 2 - MessageFont.MeasureString(ColorStrings[i]).X / 2) - MovingPos + 300 * (i - CurrentChoice)),
                                (int)(( view.Height - 100 ) - (MessageFont.MeasureString(ColorStrings[i]).Y / 2))
                            ),
                            Color.White);
                    }
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
                    for (i = CurrentChoice + 1; i < ColorStrings.Length; i++)
                    {
                        width = 512f;
                        if (MessageFont.MeasureString(ColorStrings[i]).X > 256f) width = MessageFont.MeasureString(ColorStrings[i]).X * 2f;
                        c = new Color(1f, 1f, 1f, .6f);
                        spriteBatch.Draw(Button,
                            new Rectangle((int)(view.Width / 2 - width / 2 - MovingPos + 300 * (i - CurrentChoice)), ((view.Height - 100) - (Button.Height / 2)), (int)width, Button.Height),
                            c);
                    }
                    DrawButtonDescriptions("Pick your color. Don't mess up you only get one chance.");
                }
                else if (ShowOnline)
                {
                    string text = "Xbox Live";
                    int i = currentButton;
                    float width = 512f;
                    if (MessageFont.MeasureString(text).X > 256f) width = MessageFont.MeasureString(text).X * 2f;
                    Color c = new Color(1f, 1f, 1f, .6f);
                    if (currentButton == i && !MovingRight && !MovingLeft) c = Color.White;
                    spriteBatch.Draw(Button,
                            new Rectangle((int)(view.Width / 2 - width / 2), ((view.Height - 150) - Button.Height), (int)width, Button.Height),
                            c);
                    spriteBatch.DrawString(MessageFont, text,
                             new Vector2(
                                 (int)(view.Width / 2 - MessageFont.MeasureString(text).X / 2),
                                 (int)(((view.Height - 150) - (Button.Height / 2)) - (MessageFont.MeasureString(text).Y / 2))
                            ),
                            Color.White);

                    for (i = 0; i < CurrentChoice; i++)
                    {
                        width = 512f;
                        if (MessageFont.MeasureString(OnlineStrings[i]).X > 256f) width = MessageFont.MeasureString(OnlineStrings[i]).X * 2f;
                        c = new Color(1f, 1f, 1f, .6f);
                        spriteBatch.Draw(Button,
                            new Rectangle((int)(view.Width / 2 - width / 2 - MovingPos + 300 * (i - CurrentChoice)), ((view.Height - 100) - (Button.Height / 2)), (int)width, Button.Height),
                            c);
                    }
                    spriteBatch.End();
                    effect.Parameters["Timer"].SetValue(Fade / 10);
                    effect.CurrentTechnique = effect.Techniques["Jello"];
                    effect.Parameters["Potency"].SetValue(.02f);
                    spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
                    effect.CurrentTechnique.Passes[0].Apply();
                    i = CurrentChoice;
                    width = 512f;
                    if (MessageFont.MeasureString(OnlineStrings[i]).X > 256f) width = MessageFont.MeasureString(OnlineStrings[i]).X * 2f;
                    c = new Color(1f, 1f, 1f, .6f);
                    if (CurrentChoice == i && !MovingRight && !MovingLeft) c = Color.White;
                    spriteBatch.Draw(Button,
                            new Rectangle((int)(view.Width / 2 - width / 2 - MovingPos + 300 * (i - CurrentChoice)), ((view.Height - 100) - (Button.Height / 2)), (int)width, Button.Height),
                            c);
                    spriteBatch.End();
                    effect.Parameters["Potency"].SetValue(0.005f);
                    spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
                    effect.CurrentTechnique.Passes[0].Apply();
                    for (i = 0; i < OnlineStrings.Length; i++)
                    {
                        spriteBatch.DrawString(MessageFont, OnlineStrings[i],
                             new Vector2(
                                 (int)((view.Width / 2 - MessageFont.MeasureString(OnlineStrings[i]).X / 2) - MovingPos + 300 * (i - CurrentChoice)),
                                (int)(( view.Height - 100 ) - (MessageFont.MeasureString(OnlineStrings[i]).Y / 2))
                            ),
                            Color.White);
                    }
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
                    for (i = CurrentChoice + 1; i < OnlineStrings.Length; i++)
                    {
                        width = 512f;
                        if (MessageFont.MeasureString(OnlineStrings[i]).X > 256f) width = MessageFont.MeasureString(OnlineStrings[i]).X * 2f;
                        c = new Color(1f, 1f, 1f, .6f);
                        spriteBatch.Draw(Button,
                            new Rectangle((int)(view.Width / 2 - width / 2 - MovingPos + 300 * (i - CurrentChoice)), ((view.Height - 100) - (Button.Height / 2)), (int)width, Button.Height),
                            c);
                    }
                    DrawButtonDescriptions("Awwe, no friends? We'll find one for you.");
                }
                // These pages use an if chain separate from the carousels above. The lobby screens
                // draw only the background and NetworkStatus.
                if (ShowCreate || ShowJoin)
                {
                    DrawButtonDescriptions(NetworkStatus);
                }
                else if (ShowAwards)
                {
                    // The awards page replaces the title image: the open batch is ended and the
                    // screen cleared to black before a new batch begins.
                    spriteBatch.End();
                    Game.GraphicsDevice.Clear(Color.Black);
                    spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
                    // Rows are 110 high and spaced 55 apart. Row i sits at the safe top + 100 + 55
                    // × MovingPos/100 - 55 × (SelectedAwards - i). With SelectedAwards 2 and no
                    // slide, row 2 is at the safe top + 100 and row 3 at the safe top + 155.
                    int width = 900, height = 110, i = 0;
                    string description = "";
                    foreach (Award award in ListAwards)
                    {
                        Color c = new Color(.4f, .4f, .4f);
                        // The selected row is highlighted, and its description taken, only while
                        // no scroll step is running.
                        if (!(MovingDown || MovingUp))
                        {
                            if (i == SelectedAwards)
                            {
                                c = Color.White;
                                description = award.Description;
                            }
                        }
                        // The title and description stay masked until the matching entry in the
                        // current player's Awards is achieved. That list is indexed in the same
                        // order as ListAwards.
                        string title = "??????", dis = "??????????";
                        if (playerData[CurrentPlayer].Awards[i].Achieved)
                        {
                            title = award.Title;
                            dis = award.Description;
                        }
                        
                        // Each row draws two buttons, a narrower one under the title and a wider
                        // one under the description. The text is placed 33 pixels below the row's
                        // top.
                        spriteBatch.Draw(Button, new Rectangle(view.Width / 2 - width + width / 4 + 50, (int)(view.TitleSafeArea.Y + 100 + (height / 2) * (MovingPos / 100) - (height / 2) * (SelectedAwards - i)), width - 200, height), c);
                        spriteBatch.DrawString(MessageFont, title,
                            new Vector2(view.Width / 2 - width / 2 + width / 25 - 20, (int)(view.TitleSafeArea.Y + 100 + (height / 2) + (height / 2) * (MovingPos / 100) - (height / 5) - (height / 2) * (SelectedAwards - i))),
                            c);
                        spriteBatch.Draw(Button, new Rectangle(view.Width / 2 - width / 4 - 150, (int)(view.TitleSafeArea.Y + 100 + (height / 2) * (MovingPos / 100) - (height / 2) * (SelectedAwards - i)), width + 200, height), c);
                        spriteBatch.DrawString(MessageFont, dis,
                            new Vector2(view.Width / 2 + width / 25 - 110, (int)(view.TitleSafeArea.Y + 100 + (height / 2) + (height / 2) * (MovingPos / 100) - (height / 5) - (height / 2) * (SelectedAwards - i))),
                            c);
                        i++;
                    }
                    // The top border is drawn after the rows, so it covers any row that scrolls up
                    // past the column headings.
                    spriteBatch.Draw(AwardsTopBorder, new Rectangle(0, 0, view.Width, view.TitleSafeArea.Y + 60), Color.White);
                    spriteBatch.DrawString(MessageFont, "Title", new Vector2(view.Width / 2 - width / 4 - MessageFont.MeasureString("Title").X / 2, view.TitleSafeArea.Y), Color.White);
                    spriteBatch.DrawString(MessageFont, "Description", new Vector2(view.Width / 2, view.TitleSafeArea.Y), Color.White);
                }
                else if (Credits)
                {
                    // Credits: a B-button hint at the bottom, then lines that start just below the
                    // safe area and move up with CreditScroll, spaced by the height of the sample
                    // text yP.
                    string readContent = "Go Back";
                    spriteBatch.Draw(Animations.ButtonB, new Vector2(view.Width / 2 - Animations.ButtonB.Width / 2 - MessageFont.MeasureString(readContent).X / 2, view.TitleSafeArea.Y + view.TitleSafeArea.Height - 10 - Animations.ButtonB.Height), Color.White);
                    spriteBatch.DrawString(MessageFont, readContent, new Vector2(view.Width / 2 + Animations.ButtonB.Width / 2 - MessageFont.MeasureString(readContent).X / 2, view.TitleSafeArea.Y + view.TitleSafeArea.Height - 10 - Animations.ButtonB.Height + MessageFont.MeasureString(readContent).Y / 2), Color.Red);
                    // A fixed-size array, with z counting the filled lines; only the first z lines
                    // are drawn.
                    string[] text = new string[100];
                    int z = 0;
                    text[z] = "Lead Developer/Programmer:"; z++;
                    text[z] = "                      Taylor Brooks"; z++;
                    text[z] = ""; z++;
                    text[z] = ""; z++;
                    text[z] = "Music:"; z++;
                    text[z] = "                      Jamie Reed"; z++;
                    text[z] = ""; z++;
                    text[z] = ""; z++;
                    text[z] = "Special Thanks To:"; z++;
                    text[z] = "                      Avery"; z++;
                    text[z] = "                      Blake"; z++;
                    text[z] = "                      Casey"; z++;
                    text[z] = "                      Dana"; z++;
                    text[z] = "                      Ellis"; z++;
                    text[z] = "                      Frankie"; z++;
                    text[z] = "                      Glen"; z++;
                    text[z] = "                      Hayden"; z++;
                    text[z] = "                      Ira"; z++;
                    text[z] = "                      Jules"; z++;
                    text[z] = "                      Kendall"; z++;
                    text[z] = "                      Lane"; z++;
                    text[z] = "                      Marley"; z++;
                    text[z] = "                      Noel"; z++;
                    text[z] = ""; z++;
                    text[z] = ""; z++;
                    text[z] = ""; z++;
                    text[z] = ""; z++;
                    text[z] = "A new age is dawning . . ."; z++;
                    text[z] = ""; z++;
                    text[z] = "Example Studio"; z++;
                    text[z] = ""; z++;
                    text[z] = "http://www.studio.example"; z++;
                    for (int i = 0; i < z; i++)
                    {
                        spriteBatch.DrawString(MessageFont, text[i],
                            new Vector2(view.TitleSafeArea.X + 100, view.TitleSafeArea.Y + view.TitleSafeArea.Height - 10 + CreditScroll + MessageFont.MeasureString("yP").Y * i),
                            Color.White);
                        // Once the position just past the last line is above the top of the view,
                        // the page closes and the main menu returns.
                        if (view.TitleSafeArea.Y + view.TitleSafeArea.Height - 10 + CreditScroll + MessageFont.MeasureString("yP").Y * z < view.Y)
                        {
                            Credits = false;
                            ShowPlayers = true;
                        }
                    }
                }
                else if (ShowHelp)
                {
                    // The page texture is requested by name every frame. ContentManager caches
                    // loaded assets, so repeated calls return the texture already loaded.
                    spriteBatch.Draw(Game.Content.Load<Texture2D>("HelpScreen" + Convert.ToString(HelpScreen)), new Vector2(view.TitleSafeArea.X, view.TitleSafeArea.Y), Color.White);
                    spriteBatch.Draw(Animations.ButtonA, new Vector2(view.Width / 2 - Animations.ButtonA.Width, view.TitleSafeArea.Y + view.TitleSafeArea.Height - 100), Color.White);
                    spriteBatch.DrawString(MessageFont, "Next", new Vector2(view.Width / 2, view.TitleSafeArea.Y + view.TitleSafeArea.Height - 100), Color.White);
                }
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
                // The forms are drawn last, in their own batch, so they cover every screen.
                frmOnline.Draw(spriteBatch);
                frmTrial.Draw(spriteBatch);
                spriteBatch.End();
                // Fade advances only while the component is enabled, so animation timing pauses
                // with it.
                Fade++;
            }
            
            base.Draw(gameTime);
        }

        /// <summary>
        /// Reads a PlayerColor record split on '*': red as an int and green and blue as floats,
        /// each divided by 256. For PlayerColor, 255, 128, 0 the result is about (0.996, 0.5, 0).
        /// Fewer than four fields or any failed parse returns false and leaves the color White.
        /// </summary>
        private static bool TryReadColor(string[] values, out Color color)
        {
            color = Color.White;
            int r;
            float g, b;
            if (values.Length < 4 || !int.TryParse(values[1], out r) || !float.TryParse(values[2], out g) || !float.TryParse(values[3], out b))
                return false;
            color = new Color(r / 256f, g / 256f, b / 256f);
            return true;
        }

        /// <summary>
        /// Draws one centered line at the top of the title-safe area. It must be called while a
        /// SpriteBatch is open.
        /// </summary>
        public void DrawButtonDescriptions(string text)
        {
            spriteBatch.DrawString(MessageFont, text, new Vector2(view.Width / 2 - MessageFont.MeasureString(text).X / 2, view.TitleSafeArea.Y), Color.White);
        }

        /// <summary>
        /// Finds PlayerMatch sessions for one local gamer and joins the first one found, hooking
        /// the session events and sending this machine's player-one color. Any earlier session is
        /// disposed first. The search collection is disposed in finally whether or not the join
        /// works. When no session is found, NetworkStatus says so and nothing is sent.
        /// </summary>
        public void JoinSession()
        {
            if (Animations.UseSockets) return;
            while (true)
            {
                try
                {
                    if (Animations.networkSession != null)
                    {
                        Animations.networkSession.Dispose();
                        Animations.networkSession = null;
                    }
                    // Find and Join are blocking calls, so the frame that confirms the color waits
                    // on the search.
                    AvailableNetworkSessionCollection availableSessions = NetworkSession.Find(NetworkSessionType.PlayerMatch, 1, null);
                    try
                    {
                        if (availableSessions.Count == 0)
                        {
                            NetworkStatus = "No network sessions found.";
                        }
                        else
                        {
                            Animations.networkSession = NetworkSession.Join(availableSessions[0]);
                            Animations.networkSession.GamerLeft += new EventHandler<GamerLeftEventArgs>(networkSession_GamerLeft);
                            Animations.networkSession.GamerJoined += new EventHandler<GamerJoinedEventArgs>(NetworkSession_GamerJoined);
                            Animations.networkSession.SessionEnded += new EventHandler<NetworkSessionEndedEventArgs>(NetworkSession_SessionEnded);
                            // The host's gamertag is kept for the waiting text.
                            HostName = Animations.networkSession.Host.Gamertag;
                        }
                    }
                    finally
                    {
                        if(availableSessions != null) availableSessions.Dispose();
                    }
                    if (Animations.networkSession != null)
                    {
                        foreach (LocalNetworkGamer gamer in Animations.networkSession.LocalGamers)
                        {
                            PacketWriter packetWriter = new PacketWriter();
                            // Color channels are bytes, so the record reads like
                            // ^PlayerColor*255*128*0, which TryReadColor on the host turns back
                            // into a Color.
                            packetWriter.Write("^PlayerColor*" + Convert.ToString(Animations.PlayerColor[0].R) + "*" + Convert.ToString(Animations.PlayerColor[0].G) + "*" + Convert.ToString(Animations.PlayerColor[0].B));
                            gamer.SendData(packetWriter, SendDataOptions.Reliable);
                        }
                    }
                }
                catch
                {
                    // It retries only when a joined session failed afterwards; a search or join
                    // that throws ends the loop with no session.
                    if (Animations.networkSession != null)
                    {
                        Animations.networkSession.Dispose();
                        Animations.networkSession = null;
                        continue;
                    }
                }
                break;
            }
        }

        private void WindowsNetwork_connected(bool connected)
        {
        }

        /// <summary>
        /// Clears every PlayerKeys entry, then creates a PlayerMatch session for one local gamer
        /// and at most two gamers in total, and hooks the same three events as JoinSession.
        /// </summary>
        public void CreateSession()
        {
            if (Animations.UseSockets) return;
            while (true)
            {
                try
                {
                    for (int i = 0; i < Animations.PlayerKeys.Length; i++) Animations.PlayerKeys[i] = null;
                    Animations.networkSession = NetworkSession.Create(NetworkSessionType.PlayerMatch,
                                                  1, 2);
                    Animations.networkSession.GamerLeft += new EventHandler<GamerLeftEventArgs>(networkSession_GamerLeft);
                    Animations.networkSession.GamerJoined+= new EventHandler<GamerJoinedEventArgs>(NetworkSession_GamerJoined);
                    Animations.networkSession.SessionEnded+= new EventHandler<NetworkSessionEndedEventArgs>(NetworkSession_SessionEnded);
                }
                catch
                {
                    // It retries once an old session is disposed. If creation throws with none
                    // left, the loop ends with no session and the lobby says so.
                    if (Animations.networkSession != null)
                    {
                        Animations.networkSession.Dispose();
                        Animations.networkSession = null;
                        continue;
                    }
                }
                break;
            }
        }

        /// <summary>
        /// Clears the first PlayerKeys entry equal to the leaving gamer's Tag, counts the entries
        /// still set, and marks the session ended when one or none remain. For keys a and b, b
        /// leaving leaves a count of 1, which ends the session.
        /// </summary>
        private void networkSession_GamerLeft(object sender, GamerLeftEventArgs e)
        {
            string tag = e.Gamer.Tag as string;
            int PlayersInGame = 0;
            for (int i = 0; i < Animations.PlayerKeys.Length; i++)
            {
                if (Animations.PlayerKeys[i] == tag)
                {
                    Animations.PlayerKeys[i] = null;
                    break;
                }
            }
            for (int i = 0; i < Animations.PlayerKeys.Length; i++)
            {
                if (Animations.PlayerKeys[i] != null)
                {
                    PlayersInGame++;
                }
            }
            if (PlayersInGame <= 1)
                Animations.SessionEnded = true;
        }

        /// <summary>
        /// Only sets the shared SessionEnded flag.
        /// </summary>
        private void NetworkSession_SessionEnded(object sender, NetworkSessionEndedEventArgs e)
        {
            Animations.SessionEnded = true;
        }

        /// <summary>
        /// Each gamer that joins gets a new GUID string as its Tag on this machine. The GamerLeft
        /// handler and FindPlayerID look gamers up by that Tag.
        /// </summary>
        private void NetworkSession_GamerJoined(object sender, GamerJoinedEventArgs e)
        {
            e.Gamer.Tag = System.Guid.NewGuid().ToString();
            string tag = e.Gamer.Tag as string;

            // On the host, every join makes each local gamer resend the current settings in one
            // reliable packet, such as ^Difficulty*1^GameMode*2^PlayerColor*255*0*0. The join
            // screen applies it one record at a time.
            if (Animations.GameType == GameType.XboxLiveHost)
            {
                foreach (LocalNetworkGamer gamer in Animations.networkSession.LocalGamers)
                {
                    PacketWriter packetWriter = new PacketWriter();
                    string packetData = "";
                    packetData += "^Difficulty*" + Convert.ToString((int)Animations.Difficulty);
                    packetData += "^GameMode*" + Convert.ToString((int)Animations.GameMode);
                    packetData += "^PlayerColor*" + Convert.ToString(Animations.PlayerColor[0].R) + "*" + Convert.ToString(Animations.PlayerColor[0].G) + "*" + Convert.ToString(Animations.PlayerColor[0].B);
                    packetWriter.Write(packetData);
                    gamer.SendData(packetWriter, SendDataOptions.Reliable);
                }
            }
        }

        /// <summary>
        /// Completes the storage selector for the slot in CurrentPlayer. The value LoadData returns
        /// is cast to Player, and null gives a new default player instead. Player2StorageSelect
        /// chooses playerData[1] rather than playerData[0]. StorageDeviceShown is set last, so
        /// Update moves on only after the data is in place.
        /// </summary>
        void StorageDeviceCallback(IAsyncResult result)
        {
            object obj = OddsNEnds.LoadData(result, ref Animations.Storage[CurrentPlayer], typeof(Player), "Some Multiplayer Game");
            if(obj == null)
            {
                if(Player2StorageSelect)playerData[1] = new Player(random, this.Game.GraphicsDevice);
                else playerData[0] = new Player(random, this.Game.GraphicsDevice);
            }
            else
            {
                if(Player2StorageSelect)playerData[1] = (Player)obj;
                else playerData[0] = (Player)obj;
            }
            
            StorageDeviceShown = true;
        }
    }
}
