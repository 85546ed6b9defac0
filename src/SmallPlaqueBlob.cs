/*
 * Draws a blob animation into textures on first construction and keeps the frames in a static
 * array that every instance shares. The constructor seeds its random generator, builds the frames
 * if none exist yet, and sets a fixed horizontal speed with a vertical velocity that a constant
 * acceleration gradually reverses. Update moves the blob, turns it toward its velocity via
 * OddsNEnds.ATan and steps through the frames, while Draw renders the current frame centered on
 * its position minus a scroll offset. Update returns true once shrinking takes Scale below 0.2.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Catch_A_Cold
{
    class SmallPlaqueBlob:GameObject
    {
        /// <summary>
        /// Fractional frame index; Texture truncates it, so with the 0.5 step in Update each frame
        /// shows for two updates.
        /// </summary>
        protected float Frame;
        /// <summary>
        /// Filled only once, by the first constructor call that finds it null.
        /// </summary>
        public static Texture2D[] Animation;
        public Vector2 Acceleration;
        private Microsoft.Xna.Framework.Content.ContentManager Content;


        /// <summary>
        /// Uses Position as the top-left corner and the current frame's size times Scale.
        /// </summary>
        public Rectangle CollideRect
        {
            get
            {
                return new Rectangle((int)Position.X,(int)Position.Y,
                    (int)(Texture.Width * Scale), (int)(Texture.Height * Scale));
            }
        }

        
        public Texture2D Texture
        {
            get
            {
                return Animation[(int)Frame];
            }
        }

        /// <summary>
        /// Creates a new Small Plague Blob
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="Seed">Random seed</param>
        /// <param name="UpWards">True if it starts moving upwards</param>
        /// <param name="Content">The content manager for loading textures</param>
        public SmallPlaqueBlob(GraphicsDevice graphics, int Seed, bool UpWards, Microsoft.Xna.Framework.Content.ContentManager Content)
        {
            this.Content = Content;
            // graphics must be set before GenerateSmallPlaqueBlob runs, since the frames are
            // created on this device.
            this.graphics = graphics;
            random = new Random(Seed);
            forward = random.Next(0, 2) == 1;

            // Later blobs reuse the static frames, so the size given here fixes the frame size for
            // all of them.
            if (Animation == null)
                Animation = GenerateSmallPlaqueBlob(64);

            Scale = 2f;
            // Upward start: vertical speed -7 with +0.2 acceleration reaches zero after 35 updates
            // and then turns downward; the other case mirrors this. Horizontal speed stays 60.
            if (UpWards)
            {
                Acceleration = new Vector2(0, 0.2f);
                Velocity = new Vector2(60, -7);
            }
            else
            {
                Acceleration = new Vector2(0, -0.2f);
                Velocity = new Vector2(60, 7);
            }
        }


        /// <summary>
        /// Updates stuff
        /// </summary>
        /// <param name="TimeStopping">Is time stopping?</param>
        /// <returns>True if it has shrunk away</returns>
        public bool Update(bool TimeStopping)
        {
            if (!TimeStopping)
            {
                // Position moves by the old velocity before acceleration is applied.
                Position += Velocity;
                Velocity += Acceleration;

                // Rotation follows the direction of Velocity, offset by a quarter turn from the
                // angle ATan returns.
                Rotation = (float)(-Math.PI / 2 + OddsNEnds.ATan(Velocity));
            }

            // Runs even while time is stopped, so a shrinking blob can still report true during a
            // time stop.
            if (shrinking)
            {
                Scale = scale * 0.5f;
                if (Scale < 0.2f)
                    return true;
            }

            // Fifteen frames at 0.5 per update make a 30-update cycle; it freezes while time stops
            // or the menu is paused.
            if (!TimeStopping && Animations.gameMenu != GameMenu.Paused)
            {
                Frame += 0.5f;
                if (Frame >= Animation.Length)
                    Frame = 0;
            }
            return false;
        }
        /// <summary>
        /// Draws this Small Plague Blob
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="Offset">Position offset for screen scrolling</param>
        public void Draw(SpriteBatch sb, Vector2 Offset)
        {

            // The origin is the texture's center, so the blob is centered on Position minus Offset
            // and rotates about its middle.
            sb.Draw(Texture, new Rectangle((int)(Position.X - Offset.X), (int)(Position.Y - Offset.Y),
                (int)(Texture.Width* Scale), (int)(Texture.Height*Scale)), null,
                Color.White, Rotation, new Vector2(Texture.Width / 2, Texture.Height / 2), SpriteEffects.None, 0);
        }

        /// <summary>
        /// Generates the Texture2D array for the Animation.
        /// </summary>
        /// <param name="size">Size of the texture to be generated</param>
        /// <returns>Animation frame array</returns>
        public Texture2D[] GenerateSmallPlaqueBlob(int size)
        {
            // Reused per column for the larger (High) and smaller (Low) row of a circle or ellipse
            // slice.
            OddsNEnds.DualAnswer a;

            // Fifteen frames: the spot pattern repeats every five and the stripe wave runs over
            // all fifteen.
            Texture2D[] Returnvalue = new Texture2D[15];

            for (int j = 0; j < Returnvalue.Length; j++)
            {

                Texture2D t = new Texture2D(graphics, size, size);

                Color[] c = new Color[t.Width * t.Height];

                // Channels are divided by 255 below to turn Color's byte values back into the 0..1
                // floats the constructor takes.
                Color LightColor = new Color(1, 1f, 0, 1);
                Color DarkColor = new Color(1, 200f / 255, 0, 1);

                float Covering = 0.7f;
                #region Vertical Spots
                // Rows of spots; for size 64, ix runs 19, 25, 31, 37, 43.
                for (int ix = (int)(size / 2 - (size / 2 * Covering)) + 10; ix < size / 2 + (size / 2 * Covering) - 6; ix += size / 10)
                {
                    // Rows farther from the middle space spots wider: ix 31 gives 21, ix 19 gives
                    // 44.
                    int Spacing = (int)(20 + 60 * Math.Abs(((float)ix - size / 2) / (size / 2)));

                    // The start offset shrinks by a fifth per frame (j % 5), so spots shift left
                    // over five frames before repeating; only columns left of the middle get
                    // spots.
                    for (int w = (int)(Spacing * (1 - (float)j % (Returnvalue.Length / 3) / (Returnvalue.Length / 3))); w < size / 2; w += Spacing)
                    {
                        // Spots grow from about 6 pixels near the left edge toward 10 at the
                        // middle.
                        int SpotSize = (int)(10f - 4f * (1 - (float)w / (size / 2)));

                        for (int iw = w - SpotSize / 2; iw < w + SpotSize / 2; iw++)
                        {
                            // Opacity rises from left to right and is halved when written.
                            float alpha = (float)iw / (size / 2);

                            // Circle of diameter SpotSize centered at column w, row ix; High and
                            // Low bound it at column iw and the loop below fills between them.
                            a.High = (int)(Math.Sqrt(Math.Pow(SpotSize / 2, 2) - Math.Pow(iw - w, 2)) + ix);
                            c[iw + (int)a.High * t.Width] = new Color(DarkColor.R / 255f, DarkColor.G / 255f, DarkColor.B / 255f, alpha/2);


                            a.Low = (int)(-Math.Sqrt(Math.Pow(SpotSize / 2, 2) - Math.Pow(iw - w, 2)) + ix);
                            c[iw + (int)a.Low * t.Width] = new Color(DarkColor.R / 255f, DarkColor.G / 255f, DarkColor.B / 255f, alpha/ 2);

                            for (int iy = (int)a.Low + 1; iy < (int)a.High; iy++)
                            {
                                c[iw + iy * t.Width] = new Color(DarkColor.R / 255f, DarkColor.G / 255f, DarkColor.B / 255f, alpha/2);
                            }

                        }
                    }
                }
                #endregion

                #region main circle

                // Right half only: an ellipse squashed vertically by Covering, drawn over anything
                // already there.
                for(int ix = size / 2; ix < size; ix++)
                {
                    // Goes from 0 at the center column toward 1 at the right edge, blending the
                    // dark tone into the light one.
                    float CalcedLightAlpha = (float)(ix - size / 2) / (size / 2);

                    // For size 64, column 32 spans rows 9 to 53.
                    a.High = (int)(Math.Sqrt(Math.Pow((size / 2), 2) - Math.Pow(ix - size / 2, 2)) * Covering + size / 2 - 1);
                    c[ix + (int)a.High * t.Width] = new Color(LightColor.R / 255f * CalcedLightAlpha + DarkColor.R / 255f * (1 - CalcedLightAlpha), LightColor.G / 255f * CalcedLightAlpha + DarkColor.G / 255f * (1 - CalcedLightAlpha), LightColor.B / 255f * CalcedLightAlpha + DarkColor.B / 255f * (1 - CalcedLightAlpha), .5f);

                    a.Low = (int)(-Math.Sqrt(Math.Pow((size / 2), 2) - Math.Pow(ix - size / 2, 2)) * Covering + size / 2);
                    c[ix + (int)a.Low * t.Width] = new Color(LightColor.R / 255f * CalcedLightAlpha + DarkColor.R / 255f * (1 - CalcedLightAlpha), LightColor.G / 255f * CalcedLightAlpha + DarkColor.G / 255f * (1 - CalcedLightAlpha), LightColor.B / 255f * CalcedLightAlpha + DarkColor.B / 255f * (1 - CalcedLightAlpha), .5f);

                    for (int iy = (int)a.Low + 1; iy < (int)a.High; iy++)
                    {
                        Microsoft.Xna.Framework.Vector2 r = new Microsoft.Xna.Framework.Vector2(ix - size / 2, iy - size / 2);
                        // Opacity falls from 1 at the center to 0 at distance size/2; the two edge
                        // pixels use a fixed 0.5.
                        float alpha = 1 - ((r.Length() / (size / 2)));
                        c[ix + iy * t.Width] = new Color(LightColor.R / 255f * CalcedLightAlpha + DarkColor.R / 255f * (1 - CalcedLightAlpha), LightColor.G / 255f * CalcedLightAlpha + DarkColor.G / 255f * (1 - CalcedLightAlpha), LightColor.B / 255f * CalcedLightAlpha + DarkColor.B / 255f * (1 - CalcedLightAlpha), alpha);
                    }
                }
                #endregion
                #region color stripe
                // Left half: each row of the body gets a wavy left edge, filled in the dark tone
                // up to the center column, covering spots inside it.
                for (int iy = (int)(size / 2 - (size / 2 * Covering)); iy < size / 2 + (size / 2 * Covering) - 1; iy++)
                {
                    // Two sine curves down the rows, one with three half-waves and one single
                    // bulge, weighted in opposite phase by j so the edge ripples through the
                    // cycle; at size 64 the bulge reaches about 19 pixels left of center and the
                    // ripple about 3 more.
                    int ix = (int)(size / 2 - (Math.Sin((float)(iy - (size / 2 - (size / 2 * Covering))) / (size * Covering) * 3f * Math.PI) * ((Math.Sin(j / (float)Returnvalue.Length * 2f * Math.PI) + 1) / 2) * .5f
                        + Math.Sin((float)(iy - (size / 2 - (size / 2 * Covering))) / (size * Covering) * Math.PI) * ((Math.Sin((1 - j / (float)Returnvalue.Length) * 2f * Math.PI) + 1) / 2) * 3) * 2 * size / 20);

                    c[ix + iy * t.Width] = new Color(DarkColor.R/ 255f, DarkColor.G / 255f, DarkColor.B / 255f, .5f);

                    for (ix++; ix < size/2; ix ++)
                    {
                        Microsoft.Xna.Framework.Vector2 r = new Microsoft.Xna.Framework.Vector2(ix - size / 2, iy - size / 2);
                        float alpha = 1 - ((r.Length() / (size / 2)));
                        c[ix + iy * t.Width] = new Color(DarkColor.R / 255f, DarkColor.G / 255f, DarkColor.B / 255f, alpha);
                    }
                }
                #endregion

                // Pixels never written keep the default all-zero color, so they stay transparent.
                t.SetData<Color>(c);
                Returnvalue[j] = t;
            }
            return Returnvalue;
        }
    }
}
