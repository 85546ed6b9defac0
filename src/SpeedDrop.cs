/*
 * Represents a collectable boost item that drifts with decaying velocity, steps its animation
 * frames and reports when shrinking has finished. Its single frame is loaded once into the static
 * Animation array and shared by every instance; the owner, boost amount and player rotation given
 * to the constructor are only stored here.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Catch_A_Cold
{
    class SpeedDrop : GameObject
    {
        /// <summary>
        /// Static, so the first constructed instance loads it and later ones reuse it.
        /// </summary>
        public static Texture2D[] Animation;
        public float PlayerRotation;
        public int OwnerID;
        public float BoostAmount;
        protected int Frame;
        ContentManager Content;
        public Color FillColor;
        public Rectangle CollideRect
        {
            get
            {
                return new Rectangle((int)Position.X, (int)Position.Y, (int)(Texture.Width * Scale), (int)(Texture.Height * Scale));
            }
        }

        public Texture2D Texture
        {
            get
            {
                return Animation[Frame];
            }
        }

        public SpeedDrop(GraphicsDevice graphics, int Seed, ContentManager Content, Color FillColor, float Rotation, int OwnerID, float BoostAmount, float PlayerRotation)
        {
            sound = Content.Load<SoundEffect>(@"SoundEffects\PickUp_SpeedDrop");
            this.PlayerRotation = PlayerRotation;
            this.BoostAmount = BoostAmount;
            this.OwnerID = OwnerID;
            this.Rotation = Rotation;
            this.FillColor = FillColor;
            this.Content = Content;
            Scale = 0.4f;
            this.graphics = graphics;
            // Seeded, so instances built with the same seed get the same direction flag and
            // starting rotation.
            random = new Random(Seed);
            forward = random.Next(0, 2) == 0;

            if (Animation == null)
            {
                Animation = new Texture2D[30];
                Animation = GenerateTimeStopper(64);
            }

            // Replaces the Rotation passed in with a seeded value from 0 to 3.13 radians.
            Rotation = random.Next(0, 314) / 100f;
        }

        /// <summary>
        /// Returns true once shrinking has brought Scale under 0.2, telling the caller the item can
        /// be discarded; otherwise false.
        /// </summary>
        public bool Update(bool TimeStopping)
        {
            if (!TimeStopping)
            {
                Position += Velocity;
                // Damps speed by 10% per update, e.g. 10, 9, 8.1, so the item slows towards rest.
                Velocity *= 0.9f;
            }

            if (shrinking)
            {
                Scale = scale * 0.5f;
                if (Scale < 0.2f)
                    return true;
            }

            // Frames advance unless the item is frozen or time is stopped, and also whenever the
            // game is paused.
            if ((!Frozen && !TimeStopping) || Animations.gameMenu == GameMenu.Paused)
            {
                Frame++;
                if (Frame >= Animation.Length)
                    Frame = 0;
            }
            return false;
        }

        public void Draw(SpriteBatch sb, Vector2 Offset)
        {
            // The origin is the texture centre, so the sprite is centred on Position and rotated
            // about that point.
            sb.Draw(Texture, new Rectangle((int)(Position.X - Offset.X), (int)(Position.Y - Offset.Y), (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)), null, FillColor, Rotation, new Vector2(Texture.Width / 2, Texture.Height / 2), SpriteEffects.None, 0f);
        }
        public Texture2D[] GenerateTimeStopper(int size)
        {
            Texture2D[] tex = new Texture2D[1];
            tex[0] = Content.Load<Texture2D>("SpeedDrop");
            return tex;
        }
    }
}
