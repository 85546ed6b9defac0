/*
 * Defines a projectile that moves by its velocity each update, adds up the distance covered, and
 * reports that it should be removed once that passes 2000 or once shrinking takes its scale below
 * 0.2. One procedurally generated texture is shared by every bullet and tinted per instance with
 * FillColor when drawn. The shoot sound loads through the content manager passed to the most
 * recent constructor.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace Catch_A_Cold
{
    class Bullet : GameObject
    {
        /// <summary>
        /// Shared by all bullets: the first constructor builds it at size 15 and every later bullet
        /// reuses it.
        /// </summary>
        public static Texture2D Texture;
        public Color FillColor;
        public float DistanceTravelled;

        /// <summary>
        /// Static, so each new bullet replaces it, and Shoot loads through whichever manager was
        /// passed last.
        /// </summary>
        private static ContentManager Content;

        public Rectangle CollideRect
        {
            get
            {
                return new Rectangle((int)Position.X, (int)Position.Y, (int)(Texture.Width * Scale),
                    (int)(Texture.Height * Scale));
            }
        }

        public static SoundEffect Shoot
        {
            get
            {
                return Content.Load<SoundEffect>("SoundEffects\\Shoot");
            }
        }

        public Bullet(GraphicsDevice graphics, int Seed, ContentManager Content, Color FillColor)
        {
            Bullet.Content = Content;
            this.FillColor = FillColor;

            // Seeded per bullet, so two bullets built with the same seed make the same forward
            // choice.
            random = new Random(Seed);
            this.graphics = graphics;

            if (Texture == null) Texture = GenerateRedBloodCell(15);

            forward = (random.Next(0, 2) == 1);
        }

        /// <summary>
        /// Updates bullet movement, as well as checking if it has travelled the maximum length,
        /// which for now is a set 2000 pixels in any direction.
        /// </summary>
        /// <param name="TimeStopping">Whether or not time is stopping</param>
        /// <returns>Whether or not it needs destroying</returns>
        public bool Update(bool TimeStopping)
        {
            // While time is stopped the bullet neither moves nor adds distance, but the shrink
            // step below still runs, so a shrinking bullet can still be removed.
            if (!TimeStopping)
            {
                Position += Velocity;
                DistanceTravelled += Velocity.Length();

                if(DistanceTravelled > 2000)
                    return true;
            }

            if (shrinking)
            {
                Scale = scale * 0.5f;

                if (Scale < 0.2f)
                    return true;
            }

            return false;
        }

        public void Draw(SpriteBatch sb, Vector2 Offset, bool paused)
        {
            sb.Draw(Texture, new Rectangle((int)(Position.X - Offset.X), (int)(Position.Y - Offset.Y),
                (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)), 
                null, FillColor, Rotation, new Vector2(Texture.Width / 2, Texture.Height / 2), 
                SpriteEffects.None, 0f);
        }

        public Texture2D GenerateRedBloodCell(int size)
        {
            // The texture is one pixel larger than size. For size 15 it is 16x16 and Height/2 is
            // 8, so the two writes fill rows 8+y and 8-y for y from 0 to 7, which is rows 1 to 15
            // mirrored about row 8. Row 0 and the last column are never written and keep the
            // default transparent colour.
            Texture2D text = new Texture2D(graphics, size + 1, size + 1);
            Color[] col = new Color[text.Width * text.Height];
            for (int x = 0; x < size; x++)
            {
                for (int y = 0; y < text.Height / 2; y++)
                {
                    float alpha = (float)Math.Cos(text.Height - y) + 0.1f;
                    // Alpha varies with y through a cosine and is floored at 0.2, so every written
                    // pixel keeps some opacity.
                    if (alpha < 0.2f) alpha = 0.2f;

                    col[x + (text.Height / 2 + y) * text.Width] = new Color(256, 256, 256, alpha);
                    col[x + (text.Height / 2 - y) * text.Width] = new Color(256, 256, 256, alpha);
                }
            }
            text.SetData(col);
            return text;
        }
    }
}
