using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;

namespace Catch_A_Cold
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        Player[] playerData;
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        StartUpScreen Start;
        VirusStage Virus;
        Random random;
        Difficulty Difficulty;

        public Game1()
        {
            MediaPlayer.Volume = 0.65f;
            Animations.PlayerKeys = new string[4];
            random = new Random();

            Components.Add(new GamerServicesComponent(this));

            playerData = new Player[2];

            Difficulty = Difficulty.Normal;
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferHeight = 720;
            graphics.PreferredBackBufferWidth = 1280;
            // 333333 ticks is about 33.3 ms, a fixed step near 30 updates per second.
            TargetElapsedTime = new TimeSpan(333333);
            Content.RootDirectory = "Content";

            Animations.PlayerColor = new Color[4];
            // Each of the four colours gives one random channel 176 to 255, the next 96 to 255 and
            // the last 16 to 255, so no colour is too dark.
            for (int i = 0; i < Animations.PlayerColor.Length; i++)
            {
                float[] a = new float[3];
                int starting = random.Next(0, 3);

                int factor = 1;
                for (int j = starting; j < starting + 3; j++)
                {
                    int m = j;
                    // Wraps the channel index so the starting channel can be any of the three.
                    if (j > 2) m -= 3;
                    a[m] = (float)random.Next(256 - (factor * 80), 256) / 256;
                    factor++;
                }

                Animations.PlayerColor[i] = new Color(a[0], a[1], a[2]);
            }

            Animations.Storage = new StorageDevice[2];

            MediaPlayer.IsRepeating = false;

            Awakening Awaken = new Awakening(this);
            // The menu is built only after the intro component reports that it has finished.
            Awaken.Finish += new Awakening.OnFinish(CreateMenu);
            Awaken.Enabled = true;
            Components.Add(Awaken);
        }

        private void ExitGame()
        {
            if (Components.Contains(Start))
            {
                Start.Enabled = false;
                Components.Remove(Start);
            }

            Exit();
        }

        private void CreateMenu()
        {
            // Starts at 1 to keep component 0, the gamer services component. Removing while
            // counting upwards shifts later items down, so every second one can survive.
            for (int i = 1; i < Components.Count; i++)
            {
                Components.Remove(Components[i]);
            }

            Start = new StartUpScreen(this, playerData);
            Start.playerData = playerData;
            Start.play += new StartUpScreen.Play(ResetComponents);
            Start.exit += new StartUpScreen.ExitGame(ExitGame);
            Start.Enabled = true;
            Components.Add(Start);
        }

        private void ReturnToMenu()
        {
            // Reuses the existing menu instead of building a new one, so Start has to have been
            // made by CreateMenu already.
            Start.Reload();
            Start.Enabled = true;
        }

        private void ReturnToMenu(Player[] player)
        {
            RemoveComponents();
            MediaPlayer.Stop();
            // Stage 0 sends ResetComponents down the menu branch.
            Animations.Stage = 0;
            ResetComponents(player);
        }

        private void RemoveComponents()
        {
            if (Components.Contains(Virus))
            {
                Virus.Enabled = false;
                Components.Remove(Virus);
            }
        }

        public static void Save(Player player, int i)
        {
            // Saves only when that player has a storage device and a signed-in gamer.
            if (Animations.Storage[i] != null && Gamer.SignedInGamers[Animations.playerIndex[i]] != null)
            {
                OddsNEnds.SaveData(Animations.Storage[i], typeof(Player), player, "Some Multiplayer Game");
            }
        }

        //Receives the player data and either shows the menu again or starts the
        //virus stage, depending on the current stage
        private void ResetComponents(Player[] player)
        {
            playerData = player;

            if (Animations.Stage == 0)
            {
                Start.Reload();
                Start.Enabled = true;
            }
            else if (Animations.Stage == 1)
            {
                Virus = new VirusStage(this, player);
                Virus.MainMenu += new VirusStage.ToMainMenu(ReturnToMenu);
                Virus.Enabled = true;
                // The menu stays registered but disabled while the stage runs, ready for Reload.
                Start.Enabled = false;
                Components.Add(Virus);
            }
        }

        //Once a stage is beaten, stops the music and starts the virus stage
        //if it is the current one
        private void Game1_StageComplete(Player[] player)
        {
            playerData = player;
            MediaPlayer.Stop();

            if (Animations.Stage == 1)
            {
                Virus = new VirusStage(this, player);
                Virus.MainMenu += new VirusStage.ToMainMenu(ReturnToMenu);
                Virus.Enabled = true;
                Components.Add(Virus);
            }
        }

        protected override void Initialize()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            Animations.ButtonA = Content.Load<Texture2D>("ButtonA");
            Animations.ButtonB = Content.Load<Texture2D>("ButtonB");
            Animations.ButtonX = Content.Load<Texture2D>("ButtonX");
            Animations.ButtonY = Content.Load<Texture2D>("ButtonY");

            // Linear clamp sampling stops sprite edges from blending with texels on the far side.
            GraphicsDevice.SamplerStates[0] = SamplerState.LinearClamp;

            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            base.LoadContent();
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
    }
}
