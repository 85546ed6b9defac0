/*
 * Models a rotating pickup that drifts, spins and can shrink, with one static animation shared by
 * all instances. The constructor seeds its own Random, so spin direction and starting angle depend
 * only on Seed. Update moves and animates it each frame unless time is stopped and returns true
 * once shrinking has taken Scale below 0.2; Draw renders it centred on Position, shifted by the
 * view offset.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Catch_A_Cold
{
    class Switcher : GameObject
    {
        protected int Frame;
        public static Texture2D[] Animation;
        ContentManager Content;

        public Switcher(GraphicsDevice graphics, int Seed, ContentManager Content)
        {
            sound = Content.Load<SoundEffect>("SoundEffects\\PickUp_Switcher");
            this.Content = Content;
            Scale = 0.25f;
            this.graphics = graphics;
            random = new Random(Seed);
            forward = random.Next(0, 2) == 0;
            // Animation is static, so only the first instance builds it; GenerateTimeStopper gives
            // a one-frame array holding the loaded texture.
            if (Animation == null)
            {
                Animation = new Texture2D[30];
                Animation = GenerateTimeStopper(64);
            }
            // Starting rotation is 0 to 3.13 radians, about half a turn.
            Rotation = random.Next(0, 314) / 100.0f;
            
        }

        public Rectangle CollideRect
        {
            get
            {
                // X and Y are Position, the centre Draw puts the sprite on, which is how
                // IsCollidingPerPixel reads a rectangle.
                return new Rectangle((int)Position.X, (int)Position.Y, (int)(Texture.Width * Scale), (int)(Texture.Height * Scale));
            }
        }

        public bool Update(bool TimeStopping)
        {
            if (!TimeStopping)
            {
                Position += Velocity;
                // Velocity loses 10% per moving update, so a push of 10 falls to about 3.5 after
                // ten updates.
                Velocity *= 0.9f;
                if (forward)
                {
                    Rotation += 0.006f;
                }
                else
                {
                    Rotation -= 0.006f;
                }
            }
            if (shrinking)
            {
                Scale = scale * 0.5f;
                if (Scale < 0.2f)
                    return true;
            }
            // && binds before ||, so the frame advances when neither frozen nor time-stopped, or
            // whenever the game menu is paused; with a single frame it stays at 0.
            if (!Frozen && !TimeStopping || Animations.gameMenu == GameMenu.Paused)
            {
                Frame++;
                if (Frame >= Animation.Length)
                    Frame = 0;
            }
            return false;
        }

        public Texture2D Texture
        {
            get
            {
                return Animation[Frame];
            }
        }

        public void Draw(SpriteBatch sb, Vector2 Offset)
        {
            // The origin is the texture centre, so Position is the sprite centre and Rotation
            // turns it in place; Offset is subtracted to place it on screen.
            sb.Draw(Texture, new Rectangle((int)(Position.X - Offset.X), (int)(Position.Y - Offset.Y), (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)), null, Color.White, Rotation, new Vector2((Texture.Width / 2), (Texture.Height / 2)), SpriteEffects.None, 0);
        }

        public Texture2D[] GenerateTimeStopper(int size)
        {
            Texture2D[] Anim = new Texture2D[1];
            for (int i = 0; i < Anim.Length; i++)
            {
                Anim[i] = Content.Load<Texture2D>("Switcher");
            }
            return Anim;
        }
    }
}
