/*
 * Defines a large animated blob that shrinks away when flagged and otherwise cycles through 15
 * procedurally generated frames. The frames are built once and shared by every instance. The
 * generator draws a squashed half-ellipse blended from orange to yellow on the right. On the left
 * it draws an edge that morphs from frame to frame between a bumpy profile and a round arc. A
 * 200-pixel set is built for drawing and a 32-pixel set for collisions. Both are indexed by the
 * same Frame, so the collision image always matches the frame being shown.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Catch_A_Cold;

namespace Catch_A_Cold
{
    class LargePlaqueBlob : GameObject
    {
        protected float Frame;
        /// <summary>
        /// Static and filled only by the first constructor, so every blob shares both 15-frame
        /// arrays.
        /// </summary>
        public static Texture2D[] Animation;
        public static Texture2D[] CollideAnim;
        private ContentManager Content;

        public Rectangle CollideRect
        {
            get
            {
                return new Rectangle((int)Position.X, (int)Position.Y, (int)(Texture.Width * Scale),
                    (int)(Texture.Height * Scale));
            }
        }

        public Texture2D Texture
        {
            get
            {
                return Animation[(int)Frame];
            }
        }

        public Texture2D CollideText
        {
            get
            {
                return CollideAnim[(int)Frame];
            }
        }

        public LargePlaqueBlob(GraphicsDevice graphics, int Seed, bool Upwards, ContentManager Content)
        {
            this.Content = Content;
            // The blob is drawn at twice texture size, so a 200-pixel frame covers 400 pixels.
            Scale = 2f;

            this.graphics = graphics;
            random = new Random(Seed);

            forward = (random.Next(0, 2) == 1);

            if (Animation == null)
            {
                Animation = GenerateLargePlaqueBlob(200);
                CollideAnim = GenerateLargePlaqueBlob(32);
            }

            // Upwards turns the sprite a quarter turn one way and otherwise the opposite way,
            // about the texture centre used in Draw.
            if (Upwards) Rotation = MathHelper.PiOver2;
            else Rotation = -MathHelper.PiOver2;
        }

        /// <summary>
        /// Makes the shrink effect and animates the disease.
        /// Once the disease has been scaled to a small enough size, says the disease
        /// needs destroying.
        /// </summary>
        /// <returns>Whether or not the disease needs destroying</returns>
        public bool Update(bool TimeStopping)
        {
            if (shrinking)
            {
                Scale = scale * 0.5f;

                if (Scale < 0.2f)
                    return true;
            }

            // Frame advances 0.35 per update and is truncated when indexing. Values 0, 0.35 and
            // 0.7 all show frame 0 and 1.05 shows frame 1, so each frame lasts two or three
            // updates. When Frame reaches 15 it resets to exactly 0.
            if (!Frozen && !TimeStopping && Animations.gameMenu != GameMenu.Paused)
            {
                Frame += 0.35f;
                if (Frame >= Animation.Length) Frame = 0;
            }

            return false;
        }

        /// <summary>
        /// Used to draw the disease if it is onscreen
        /// </summary>
        public void Draw(SpriteBatch sb, Vector2 Offset)
        {
            sb.Draw(Texture, new Rectangle((int)(Position.X - Offset.X), (int)(Position.Y - Offset.Y),
                (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)), 
                null, Color.White, Rotation, new Vector2(Texture.Width / 2, Texture.Height / 2), 
                SpriteEffects.None, 0f);
        }

        public Texture2D[] GenerateLargePlaqueBlob(int size)
        {
            OddsNEnds.DualAnswer yLims = new OddsNEnds.DualAnswer();
            // Fifteen frames; frame index i drives the morph weights in the left-half loop.
            Texture2D[] images = new Texture2D[15];

            for (int i = 0; i < images.Length; i++)
            {
                Texture2D text = new Texture2D(graphics, size, size);
                Color[] col = new Color[text.Width * text.Height];

                // O is pure yellow and R is orange-yellow (255, 200, 0). Colours are blended
                // between them as normalised channels.
                Color O = new Color(1f, 1f, 0f, 1f);
                Color R = new Color(255 / 255f, 200 / 255f, 0f / 255f);

                // Squashes the shape vertically to 70 percent of its width.
                float T = 0.7f;

                for (int x = size / 2; x < size; x++)
                {
                    // Each right-half column gets its own blend. Ratio is 0 at the centre column,
                    // giving pure R, and nears 1 at the right edge, giving nearly pure O.
                    float ratio = (float)(x - size / 2) / (size / 2);

                    // Worked example for size 200 and x = 150: sqrt(100² − 50²) ≈ 86.6, times 0.7
                    // is about 60.6. That gives High = 160 and Low = (int)39.4 = 39. The two edge
                    // pixels get alpha 0.5.
                    yLims.High = (int)(Math.Sqrt(Math.Pow(size / 2, 2) - Math.Pow(x - size / 2, 2)) * T
                            + size / 2);
                    col[x + (int)yLims.High * text.Width] = new Color(O.R / 255f * ratio + R.R / 255f * (1 - ratio),
                        O.G / 255f * ratio + R.G / 255f * (1 - ratio), O.B / 255f * ratio + R.B / 255f * (1 - ratio),
                        0.5f);
                    yLims.Low = (int)(-Math.Sqrt(Math.Pow(size / 2, 2) - Math.Pow(x - size / 2, 2)) * T
                            + size / 2);
                    col[x + (int)yLims.Low * text.Width] = new Color(O.R / 255f * ratio + R.R / 255f * (1 - ratio),
                        O.G / 255f * ratio + R.G / 255f * (1 - ratio), O.B / 255f * ratio + R.B / 255f * (1 - ratio),
                        0.5f);

                    // Fills the pixels between the two edges. Alpha falls linearly with distance
                    // from the centre, reaching 0 at radius size/2.
                    for (int y = (int)yLims.Low + 1; y < yLims.High; y++)
                    {
                        Vector2 Dist = new Vector2(x - size / 2, y - size / 2);
                        float alpha = 1f - Dist.Length() / (size / 2);
                        col[x + y * text.Width] = new Color(O.R / 255f * ratio + R.R / 255f * (1 - ratio),
                            O.G / 255f * ratio + R.G / 255f * (1 - ratio), O.B / 255f * ratio + R.B / 255f * (1 - ratio),
                            alpha);
                    }
                    //End Yellow
                }

                // Draws the left half row by row over the squashed band. For size 200 that is y
                // from 30 to 169.
                for (int y = (int)(size / 2 - size / 2 * T); y < size / 2 + size / 2 * T; y++)
                {
                    int x = size / 2;

                    // The band is split into a first sixth, a middle two thirds, and the rest.
                    // Each row's left edge mixes a bumpy offset with a round arc. The arc's radius
                    // is (int)(size/2*T + 1), which is 71 for size 200. The two weights are
                    // (sin(2πi/15)+1)/2 and (1−sin(2πi/15))/2 and sum to 1. At i = 4 the first
                    // weight is about 0.997, so the edge is nearly all bump. At i = 11 the arc
                    // weight is about 0.997.
                    if ((y - (size / 2 - size * T / 2)) < size * T / 6)
                    {
                        x = -(int)(0.5 * Math.Sqrt(Math.Pow(size * T / 6, 2) - Math.Pow(y - (int)(size / 2 - size * T / 2) - size * T / 6, 2)) * 
                            ((Math.Sin(i / (float)images.Length * 2 * Math.PI) + 1) / 2) +
                            Math.Sqrt(Math.Pow((int)(size / 2 * T + 1), 2) - Math.Pow(y - size / 2, 2)) *
                            ((Math.Sin((1 - (i / (float)images.Length)) * 2 * Math.PI) + 1) / 2)) + (size / 2);
                    }
                    else if ((y - (size / 2 - size * T / 2)) < size * T / 3 * 2 + size * T / 6)
                    {
                        x = (int)(Math.Cos((y - size * T / 6) / (size * T / 3 * 2) * Math.PI * 2 + 1) / 2 * (size * T / 6) *
                            ((Math.Sin(i / (float)images.Length * 2 * Math.PI) + 1) / 2) -
                            Math.Sqrt(Math.Pow((int)(size / 2 * T + 1), 2) - Math.Pow(y - size / 2, 2)) *
                            ((Math.Sin((1 - (i / (float)images.Length)) * 2 * Math.PI) + 1) / 2)) + (size / 2);
                    }
                    else if ((y - (size / 2 - size * T / 2)) < size * T / 3 * 3)
                    {
                        x = -(int)(0.5 * Math.Sqrt(Math.Pow(size * T / 6, 2) - Math.Pow(
                            y - (int)(size / 2 - size * T / 2) - (size * T / 6 + size * T / 3 * 2), 2)) *
                            ((Math.Sin(i / (float)images.Length * 2 * Math.PI) + 1) / 2) +
                            Math.Sqrt(Math.Pow((int)(size / 2 * T + 1), 2) - Math.Pow(y - size / 2, 2)) *
                            ((Math.Sin((1 - (i / (float)images.Length)) * 2 * Math.PI) + 1) / 2)) + (size / 2);

                        // Keeps x inside the row when the edge lands left of the image.
                        if (x < 0) x = size / 2;
                    }

                    // The edge pixel itself is always half-transparent orange.
                    col[x + y * text.Width] = new Color(R.R / 255f, R.G / 255f, R.B / 255f, 0.5f);

                    // If the edge is left of centre, the pixels up to the centre are filled with
                    // orange that fades outward. Otherwise the pixels from just inside the edge
                    // down to the centre are cleared. This clearing can overwrite yellow pixels
                    // written by the right-half loop.
                    if (x < size / 2)
                        for (x++; x < size / 2; x++)
                        {
                            Vector2 Dist = new Vector2(x - size / 2, y - size / 2);
                            float alpha = 1f - Dist.Length() / (size / 2);
                            col[x + y * text.Width] = new Color(R.R / 255f, R.G / 255f, R.B / 255f, alpha);
                        }
                    else for (x--; x >= size / 2; x--)
                        {
                            col[x + y * text.Width] = Color.Transparent;
                        }
                }

                text.SetData(col);

                images[i] = text;
            }

            return images;
        }
    }
}
