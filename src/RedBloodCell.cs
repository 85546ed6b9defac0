/*
 * Runs a drifting, spinning red disc that can shrink away. The first constructor call that finds
 * the static Texture null builds it with GenerateRedBloodCell(25), and every instance then shares
 * it. Update and Draw work as for AminoAcid, but with a single texture and no frame animation.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using static Catch_A_Cold.OddsNEnds;

namespace Catch_A_Cold
{
    class RedBloodCell : GameObject
    {
        public static Texture2D Texture;
        public Rectangle CollideRect
        {
            get
            {
                // Texture is static and shared, so this box is the same 26-pixel square scaled,
                // centred on Position like the drawn sprite, as IsCollidingPerPixel reads it.
                return new Rectangle((int)Position.X, (int)Position.Y, (int)(Texture.Width * Scale), (int)(Texture.Height * Scale));
            }
        }
        public RedBloodCell(GraphicsDevice graphics, int Seed, ContentManager Content)
        {
            sound = Content.Load<SoundEffect>(@"SoundEffects\PickUp_RBC");
            random = new Random(Seed);
            this.graphics = graphics;
            if (Texture == null)
                Texture = GenerateRedBloodCell(25);
            forward = random.Next(0, 2) == 1;
        }
        /// <summary>
        /// Movement is damped by 0.9 per call, and shrinking is checked even while time is stopped,
        /// returning true once Scale falls under .2.
        /// </summary>
        public bool Update(bool TimeStopping)
        {
            if (!TimeStopping)
            {
                Position += Velocity;
                Velocity *= .9f;
                if (forward)
                    Rotation += .01f;
                else
                    Rotation -= .01f;
            }

            if (shrinking)
            {
                Scale = scale * .5f;
                if (Scale < .2f)
                    return true;
            }

            return false;
        }
        public void Draw(SpriteBatch sb, Vector2 Offset, bool paused)
        {
            sb.Draw(Texture, new Rectangle((int)(Position.X - Offset.X), (int)(Position.Y - Offset.Y), (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)), null, Color.White, Rotation, new Vector2(Texture.Width / 2, Texture.Height / 2), 0, 0);
        }
        public Texture2D GenerateRedBloodCell(int size)
        {
            // A size+1 square, but the column loop stops at size-1 and rows reach at most size-1,
            // so the last row and column stay transparent.
            Texture2D Texture = new Texture2D(graphics, size+1, size+1);
            Color[] Colors = new Color[Texture.Width * Texture.Height];
            // Int components are clamped, so this is pure red: R 255, G and B 0.
            Color Temp = new Color(256, 0, 0, 256);
            for (int Width = 0; Width < size; Width++)
            {
                DualAnswer Height;
                // Rows inside a circle of radius size/2, which is 12 for size 25 by integer
                // division, centred on pixel 12: column 12 spans rows 0..24, while column 0 covers
                // only row 12.
                Height.High = ((int)(Math.Sqrt(Math.Pow(size / 2, 2) - Math.Pow(Width - size / 2, 2)) + size / 2));
                Height.Low = ((int)(-Math.Sqrt(Math.Pow(size / 2, 2) - Math.Pow(Width - size / 2, 2)) + size / 2));
                for (int Loc = (int)Height.High; Loc >= Height.Low; Loc--)
                {
                    Vector2 Temp3 = new Vector2(Width - (size / 2), Loc - (size / 2));
                    float length = Temp3.Length();
                    // Pixels beyond size/4 + size/8, which is 9 for size 25, form the rim; the
                    // rest form the centre.
                    if (length > (size / 4 + size / 8))
                    {
                        // Rim brightness is 1 at radius 9, because cos((12 - 9/6)π - π/2) =
                        // cos(10π), and falls to 0 at radius 12, floored at .18. Alpha is twice
                        // that, so the rim's inner edge is opaque and its outer edge partly
                        // transparent.
                        float bright = (float)Math.Cos((size / 2 - length / (size / 4)) * Math.PI - Math.PI / 2);
                        if (bright < .18f)
                            bright = .18f;
                        Colors[Width + Loc * Texture.Width] = new Color(((float)(Temp.R) / 256) * bright, ((float)(Temp.G) / 256), (float)(Temp.B) / 256, bright*2);
                    }
                    else
                    {
                        // Centre brightness rises as a sine from 0 at the middle to 1 at radius 9,
                        // floored at .2, with full alpha, so the middle shows as a darker red dip.
                        float bright = (float)Math.Sin((length / (size / 4 + size / 8)) * Math.PI / 2);
                        if (bright < .2f)
                            bright = .2f;
                        Colors[Width + Loc * Texture.Width] = new Color(((float)(Temp.R) / 256) * bright, ((float)(Temp.G) / 256), (float)(Temp.B) / 256);
                    }
                }
            }
            Texture.SetData<Color>(Colors);
            return Texture;
        }

    }
}
