using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Catch_A_Cold
{
    class FlashMine : GameObject
    {
        //Rectangle with the FlashMine's texture and position
        public Rectangle CollideRect { get { return new Rectangle((int)Position.X, (int)Position.Y, (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)); } }

        //The texture of the FlashMine
        public new Texture2D Texture
        {
            get
            {
                // Retries until Frame indexes a loaded frame; if the lookup keeps throwing, this
                // getter never returns.
                Texture2D texture;
                while (true)
                {
                    try
                    {
                        texture = Animation[Frame];
                    }
                    catch
                    {
                        continue;
                    }
                    break;
                }
                return texture;
            }
        }
        //n = Which frame should be displayed
        protected int Frame;
        /// <summary>
        /// Shared by every FlashMine; filled by the first instance constructed and reused by later
        /// ones.
        /// </summary>
        public static Texture2D[] Animation;
        public static Texture2D WhiteFlash;
        ContentManager Content;
        int Speed = 7;
        /// <summary>
        /// Seed drives the random spin direction; Up picks a launch angle of 160 or 200 degrees.
        /// </summary>
        public FlashMine(GraphicsDevice graphics, int Seed, bool Up, ContentManager Content)
        {
            sound = Content.Load<SoundEffect>(@"SoundEffects\PickUp_FlashMine");
            this.Content = Content;
            Scale = .5f;
            this.graphics = graphics;
            random = new Random(Seed);
            // Chooses spin direction from the seed, so equal seeds give equal directions.
            forward = random.Next(0, 2) == 1;
            // Frames are loaded once per process, since Animation is static.
            if (Animation == null)
                Animation = GenerateFlashMine(64);
            if (Up == true)
                Rotation = 160f * (float)Math.PI / 180f;
            else
                Rotation = 200f * (float)Math.PI / 180f;

            // Moves opposite to Rotation at Speed pixels per update: subtracting pi flips the
            // heading, so 160 degrees becomes a velocity toward -20 degrees.
            Velocity = new Vector2((float)Math.Cos(Rotation - Math.PI) * Speed, (float)Math.Sin(Rotation - Math.PI) * Speed);

        }

        //Updates the FlashMine's animation and checks if the FlashMine has shrunk away
        public bool Update(bool TimeStopping)
        {
            // Position freezes while time is stopped, but shrinking still proceeds.
            if (!TimeStopping)
            {
                Position += Velocity;

            }
            if (shrinking)
            {
                // Halves every update while shrinking, so from 0.5 it drops below 0.2 after two
                // updates and reports removal.
                Scale = scale * 0.5f;
                if (Scale < 0.2f) return true;
            }
            //Changes the frame of the FlashMine's animation so it can spin
            if (!Frozen && !TimeStopping && Animations.gameMenu != GameMenu.Paused)
            {
                Frame++;
                if (Frame >= Animation.Length) Frame = 0;
            }
            return false;
        }

        //Draws the FlashMine
        public void Draw(SpriteBatch sb, Vector2 Offset)
        {
            // Origin is the texture centre so rotation spins in place; Position is therefore the
            // centre when drawn, as it is in CollideRect.
            sb.Draw(Texture, new Rectangle((int)(Position.X - Offset.X), (int)(Position.Y - Offset.Y), (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)), null, Color.White, Rotation, new Vector2(Texture.Width / 2, Texture.Height / 2), SpriteEffects.None, 0);
        }

        //Generates an Array of Textures for the FlashMine
        public Texture2D[] GenerateFlashMine(int size)
        {
            // Also builds a one-pixel white texture, shared through the static WhiteFlash.
            WhiteFlash = new Texture2D(graphics, 1, 1);
            WhiteFlash.SetData(new Color[] { Color.White });
            // Expects twenty content assets named FlashMine0 to FlashMine19; size is not used.
            Texture2D[] texture = new Texture2D[20];
            for (int f = 0; f < texture.Length; f++)
            {
                texture[f] = Content.Load<Texture2D>(@"Viral\FlashMine\FlashMine" + f);
            }
            return texture;
        }
    }
}
