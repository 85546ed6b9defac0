/*
 * Draws vertical gauges whose shown level eases toward a target and whose tint flashes whenever
 * the target is set. Meter builds a capsule-shaped texture in code, with rounded ends and a shaded
 * fill up to displayCount / Total, and rebuilds it while the shown level moves. AminoAcidMeter
 * keeps the same easing and flash, but draws from a shared 45-frame loaded animation that Update
 * steps through. It crops the current frame to the fill fraction.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Catch_A_Cold
{
    class Meter
    {
        public Color FillColor;
        protected Color StartColor;
        public Vector2 Position;
        public Texture2D Texture;
        public float Scale = 1;
        protected GraphicsDevice graphics;
        /// <summary>
        /// count is the target level; displayCount is the level actually shown, moved toward count
        /// a little on each Draw.
        /// </summary>
        protected float count, displayCount;
        public int Total = 100;
        /// <summary>
        /// Any assignment, even of the same value, starts the brighten-then-darken flash.
        /// </summary>
        public float Count
        {
            get { return count; }
            set
            {
                count = value;
                brighten = true;
            }
        }
        public bool brighten, darken;

        public Meter(GraphicsDevice graphics, Color FillColor)
        {
            this.FillColor = FillColor;
            this.StartColor = FillColor;
            this.graphics = graphics;
            // Texture is still null at this point, so each new Meter builds its own texture;
            // height 512 gives a 12-pixel-wide strip (512 / 40).
            if (Texture == null)
                Texture = this.GenerateMeter(512);
        }

        public virtual void Draw(SpriteBatch sb)
        {
            if (displayCount != count)
            {
                // Each call closes 5% of the gap measured from the truncated shown level. Example
                // rising to 100 from 0: 5, then 9.75, and so on. Overshoot is clamped, so the
                // shown level settles exactly on count from below.
                displayCount += (count - (int)displayCount) * 0.05f;
                if (displayCount > count)
                    displayCount = count;
                // Rebuilds the texture every frame while the level is still easing, and again when
                // the easing stops. The texture it replaces is released.
                Texture.Dispose();
                Texture = GenerateMeter(Texture.Height);
            }

            // The flash step per channel is 11 for channels of 128 or more, and proportionally
            // smaller for darker ones. Example: R = 64 gives dR = (int)(11 * 0.5) = 5.
            int dR, dG, dB;
            if (StartColor.R < 128)
                dR = (int)(11f * (StartColor.R / 128f));
            else
                dR = 11;

            if (StartColor.G < 128)
                dG = (int)(11f * (StartColor.G / 128f));
            else
                dG = 11;

            if (StartColor.B < 128)
                dB = (int)(11f * (StartColor.B / 128f));
            else
                dB = 11;
            // Brightening adds the step each frame until any channel reaches 255. Darkening then
            // subtracts it until any channel is at or below 128, which snaps the colour back to
            // StartColor and ends the flash.
            if (brighten)
            {
                FillColor = new Color(((FillColor.R + dR) / 255f), (FillColor.G + dG) / 255f, (FillColor.B + dB) / 255f, 1);
                if (FillColor.R >= 255 || FillColor.G >= 255 || FillColor.B >= 255)
                {
                    brighten = false;
                    darken = true;
                }
            }
            else if (darken)
            {
                FillColor = new Color(((FillColor.R - dR) / 255f), (FillColor.G - dG) / 255f, (FillColor.B - dB) / 255f, 1);
                if (FillColor.R <= (128) || FillColor.G <= (128) || FillColor.B <= (128))
                {
                    FillColor = StartColor;
                    brighten = false;
                    darken = false;
                }
            }
            // The strip is drawn at twice its width, and both dimensions are multiplied by Scale.
            sb.Draw(Texture, new Rectangle((int)Position.X, (int)Position.Y, (int)(Texture.Width * 2 * Scale), (int)(Texture.Height * Scale)), FillColor);
        }

        /// <summary>
        /// Builds the gauge in three passes. The bottom semicircle samples x in 0.3 steps, then the
        /// straight side walls are drawn, then the top semicircle samples in 0.1 steps. Each
        /// outline pixel gets half-alpha neighbours. A row is filled when its height above the
        /// bottom, as a fraction of the texture height, is below displayCount / Total. The fill is
        /// grey, from 0.5 at the edges to 1.0 at the centre column; with width 12, column 6 gives
        /// 1.0 and column 0 gives 0.5.
        /// </summary>
        public Texture2D GenerateMeter(int height)
        {
            Texture2D Texture = new Texture2D(graphics, height / 40, height); Color[] Pixels = new Color[Texture.Width * Texture.Height];
            for (float i = 0; i < Texture.Width - 1; i = i + 0.3f)
            {
                // Lower arc of a circle of radius width/2 - 1, centred at height - width/2 - 1.
                // Example with width 12 and height 512: radius 5, centre 505, and i = 6 gives y1 =
                // 510.
                int y1 = (int)Math.Sqrt(Math.Pow((Texture.Width / 2) - 1, 2) - Math.Pow(i - (Texture.Width / 2), 2)) + Texture.Height - (Texture.Width / 2) - 1;
                Pixels[(int)i + (y1) * Texture.Width] = Color.White;
                y1 = (int)Math.Sqrt(Math.Pow((Texture.Width / 2) - 1, 2) - Math.Pow(i - 1 - (Texture.Width / 2), 2)) + Texture.Height - (Texture.Width / 2) - 1;
                Pixels[(int)i + (y1) * Texture.Width] = new Color(1, 1, 1, 0.5f);
                y1 = (int)Math.Sqrt(Math.Pow((Texture.Width / 2) - 1, 2) - Math.Pow(i + 1 - (Texture.Width / 2), 2)) + Texture.Height - (Texture.Width / 2) - 1;
                Pixels[(int)i + (y1) * Texture.Width] = new Color(1, 1, 1, 0.5f);

                if ((((Texture.Height - y1) / (float)Texture.Height) < (displayCount / Total)) && y1 != 0)
                    for (int j = (int)i + 1; j < Texture.Width - 2 - i; j++)
                    {
                        Pixels[j + (y1) * Texture.Width] = new Color(0.5f + 0.5f * (1f - Math.Abs(Texture.Width / 2 - j) / (float)(Texture.Width / 2)), 0.5f + 0.5f * (1f - Math.Abs(Texture.Width / 2 - j) / (float)(Texture.Width / 2)), 0.5f + 0.5f * (1f - Math.Abs(Texture.Width / 2 - j) / (float)(Texture.Width / 2)), 1);
                    }
            }
            // Walls span from height - 0.9 * width/2 down to 0.9 * width/2; with width 12, rows
            // 506 down to 5. Columns 0 and width-1 are half alpha, 1 and width-2 are white, and 2
            // and width-3 are half alpha.
            for (int y1 = (int)(Texture.Height - (Texture.Width / 2) * 0.9f); y1 >= (int)((Texture.Width / 2) * 0.9f); y1--)
            {
                Pixels[2 + (y1) * Texture.Width] = new Color(1, 1, 1, 0.5f);
                Pixels[Texture.Width - 3 + (y1) * Texture.Width] = new Color(1, 1, 1, 0.5f);
                Pixels[1 + (y1) * Texture.Width] = Color.White;
                Pixels[Texture.Width - 2 + (y1) * Texture.Width] = Color.White;
                Pixels[(y1) * Texture.Width] = new Color(1, 1, 1, 0.5f);
                Pixels[Texture.Width - 1 + (y1) * Texture.Width] = new Color(1, 1, 1, 0.5f);

                if ((((Texture.Height - y1) / (float)Texture.Height) < (displayCount / Total)))
                    for (int i2 = 2; i2 < Texture.Width - 2; i2++)
                    {
                        Pixels[i2 + ((y1)) * Texture.Width] = new Color(0.5f + 0.5f * (1f - Math.Abs((Texture.Width / 2) - i2) / (float)(Texture.Width / 2)), 0.5f + 0.5f * (1f - Math.Abs((Texture.Width / 2) - i2) / (float)(Texture.Width / 2)), 0.5f + 0.5f * (1f - Math.Abs((Texture.Width / 2) - i2) / (float)(Texture.Width / 2)), 1);
                    }
            }
            for (float i = 0; i < Texture.Width; i = i + 0.1f)
            {
                // Mirror of the lower arc: y1 = width/2 + 1 - sqrt(...). With width 12 and i = 6,
                // y1 = 2.
                int y1 = -(int)Math.Sqrt(Math.Pow((Texture.Width / 2) - 1, 2) - Math.Pow(i - (Texture.Width / 2), 2)) + (Texture.Width / 2) + 1;
                Pixels[(int)i + (y1) * Texture.Width] = Color.White;
                y1 = -(int)Math.Sqrt(Math.Pow((Texture.Width / 2) - 1, 2) - Math.Pow(i - 1 - (Texture.Width / 2), 2)) + (Texture.Width / 2) + 1;
                Pixels[(int)i + (y1) * Texture.Width] = new Color(1, 1, 1, 0.5f);
                y1 = -(int)Math.Sqrt(Math.Pow((Texture.Width / 2) - 1, 2) - Math.Pow(i + 1 - (Texture.Width / 2), 2)) + (Texture.Width / 2) + 1;
                Pixels[(int)i + (y1) * Texture.Width] = new Color(1, 1, 1, 0.5f);
                if ((((Texture.Height - y1) / (float)Texture.Height) < (displayCount / Total)) && y1 != (Texture.Height - 1))
                    for (int j = (int)i + 1; j < Texture.Width - 2 - i; j++)
                    {
                        Pixels[j + (y1) * Texture.Width] = new Color(0.5f + 0.5f * (1f - Math.Abs(Texture.Width / 2 - j) / (float)(Texture.Width / 2)), 0.5f + 0.5f * (1f - Math.Abs(Texture.Width / 2 - j) / (float)(Texture.Width / 2)), 0.5f + 0.5f * (1f - Math.Abs(Texture.Width / 2 - j) / (float)(Texture.Width / 2)), 1);
                    }
            }
            Texture.SetData<Color>(Pixels);
            return Texture;
        }
    }

    class AminoAcidMeter : Meter
    {
        /// <summary>
        /// Shared by all instances; the first constructor to run loads it and later ones reuse it.
        /// </summary>
        public static Texture2D[] Animation;

        /// <summary>
        /// Hides the base field, so code in this class uses the current animation frame. The base
        /// constructor and GenerateMeter still work on the base field.
        /// </summary>
        public new Texture2D Texture
        {
            get { return Animation[Frame]; }
        }

        int Frame;

        Random random;
        private ContentManager Content;
        public AminoAcidMeter(GraphicsDevice graphics, Color FillColor, ContentManager Content)
            : base(graphics, FillColor)
        {
            this.Content = Content;
            random = new Random();
            if (Animation == null)
                Animation = this.Generate(32);
        }

        /// <summary>
        /// Wraps to frame 0 after the last loaded frame.
        /// </summary>
        public void Update()
        {
            Frame++;
            if (Frame >= Animation.Length)
                Frame = 0;
        }

        /// <summary>
        /// Same easing and flash as the base class, but no texture is rebuilt. The frame is drawn
        /// twice, both times rotated -90 degrees about its centre so the cropped height runs
        /// horizontally. The first pass is a dim full backdrop, and the second a full-brightness
        /// copy cut to displayCount / Total of the frame height.
        /// </summary>
        public override void Draw(SpriteBatch sb)
        {
            if (displayCount != count)
            {
                displayCount += (count - (int)displayCount) * 0.05f;
                if (displayCount > count)
                    displayCount = count;
            }

            int dR, dG, dB;
            if (StartColor.R < 128)
                dR = (int)(11f * (StartColor.R / 128f));
            else
                dR = 11;

            if (StartColor.G < 128)
                dG = (int)(11f * (StartColor.G / 128f));
            else
                dG = 11;

            if (StartColor.B < 128)
                dB = (int)(11f * (StartColor.B / 128f));
            else
                dB = 11;
            if (brighten)
            {
                FillColor = new Color(((FillColor.R + dR) / 255f), (FillColor.G + dG) / 255f, (FillColor.B + dB) / 255f, 1);
                if (FillColor.R >= 255 || FillColor.G >= 255 || FillColor.B >= 255)
                {
                    brighten = false;
                    darken = true;
                }
            }
            else if (darken)
            {
                FillColor = new Color(((FillColor.R - dR) / 255f), (FillColor.G - dG) / 255f, (FillColor.B - dB) / 255f, 1);
                if (FillColor.R <= (128) || FillColor.G <= (128) || FillColor.B <= (128))
                {
                    FillColor = StartColor;
                    brighten = false;
                    darken = false;
                }
            }
            Viewport viewport = sb.GraphicsDevice.Viewport;
            sb.Draw(Texture, new Rectangle(viewport.Width / 2 - Texture.Width / 2, viewport.Height / 2 - Texture.Height / 2, Texture.Width, Texture.Height), new Rectangle(0, 0, Texture.Width, Texture.Height), new Color(0.2f, 0.2f, 0.2f, 2), (float)-Math.PI / 2, new Vector2(Texture.Width / 2, Texture.Height / 2), SpriteEffects.None, 1);
            sb.Draw(Texture, new Rectangle(viewport.Width / 2 - Texture.Width / 2, viewport.Height / 2 - Texture.Height / 2, Texture.Width, (int)(Texture.Height * (displayCount / Total))), new Rectangle(0, 0, Texture.Width, (int)(Texture.Height * (displayCount / Total))), Color.White, (float)-Math.PI / 2, new Vector2(Texture.Width / 2, Texture.Height / 2), SpriteEffects.None, 1);
        }

        /// <summary>
        /// Loads frames AAMeter0 to AAMeter44 through Content, so it needs Content to be set first;
        /// the constructor assigns Content before calling it.
        /// </summary>
        public Texture2D[] Generate(int width)
        {
            Texture2D[] Texture = new Texture2D[45];
            for (int i = 0; i < Texture.Length; i++)
            {
                Texture[i] = Content.Load<Texture2D>("Viral\\Meter\\AAMeter" + i);
            }
            return Texture;
        }
    }
}
