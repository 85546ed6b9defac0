/*
 * Runs a spinning, drifting object whose look is an animated double helix drawn entirely in code.
 * The constructor seeds the object's own Random. If the static Animation is still null, the
 * constructor fills it with Generate(64), so every instance shares the 18 frames built from the
 * first such instance's seed. Update moves, damps and spins the object, advances Frame, and
 * returns true once shrinking has pushed Scale under .2; Texture and Draw then read the frame that
 * Frame selects. GenerateBig builds the same helix with twice as many samples per image.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using static Catch_A_Cold.OddsNEnds;

namespace Catch_A_Cold
{
    class AminoAcid : GameObject
    {
        /// <summary>
        /// Shared by all instances and filled by the first constructor call that finds it null;
        /// later instances' seeds only set their own spin direction and starting angle.
        /// </summary>
        public static Texture2D[] Animation;
        /// <summary>
        /// Fractional frame index that Texture truncates; Update adds .2 per unpaused call, so each
        /// frame shows for about five calls and the 18-frame loop repeats about every 90 calls.
        /// </summary>
        public float Frame;
        public Rectangle CollideRect
        {
            get
            {
                // X and Y are Position, the centre Draw puts the sprite on, which is how
                // IsCollidingPerPixel reads a rectangle.
                return new Rectangle((int)Position.X, (int)Position.Y, (int)(Texture.Width * Scale), (int)(Texture.Height * Scale));
            }
        }
        public Texture2D Texture
        {
            get
            {
                return Animation[(int)Frame];
            }
        }
        public AminoAcid(GraphicsDevice graphics, int Seed, ContentManager Content)
        {
            sound = Content.Load<SoundEffect>(@"SoundEffects\PickUp_DNA");
            random = new Random(Seed);
            this.graphics = graphics;
            if (Animation==null)
                Animation = Generate(64);
            Scale = .25f;
            // Spin direction is a coin flip, and the starting Rotation is 0 to 3.13 radians in
            // steps of .01.
            forward = random.Next(0, 2) == 1;
            Rotation = random.Next(0, 314) / 100f;
        }
        public bool Update(bool TimeStopping)
        {
            if (!TimeStopping)
            {
                Position += Velocity;
                // Velocity decays geometrically: after 10 calls 0.9^10 ≈ 0.35 of it remains, so a
                // push fades out on its own.
                Velocity *= .9f;
                if (forward)
                    Rotation += .01f;
                else
                    Rotation -= .01f;
            }

            // This runs even while time is stopped: Scale is set to half of scale on each call,
            // and true is returned once that result is under .2.
            if (shrinking)
            {
                Scale = scale * .5f;
                if (Scale < .2f)
                    return true;
            }
            
            // The animation also halts while the menu is Paused, whereas movement checks only
            // TimeStopping.
            if (!TimeStopping && Animations.gameMenu != GameMenu.Paused)
            {
                Frame += .2f;
                if (Frame >= Animation.Length)
                    Frame = 0;
            }

            return false;
        }
        public void Draw(SpriteBatch sb, Vector2 Offset)
        {
            // The origin is the texture centre in texture pixels, so the sprite's centre lands on
            // Position minus Offset; with Scale .25 a 64x128 frame draws as 16x32.
            sb.Draw(Texture, new Rectangle((int)(Position.X - Offset.X), (int)(Position.Y - Offset.Y), (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)), null, Color.White, Rotation, new Vector2(Texture.Width / 2, Texture.Height / 2), 0, 0);
        }
        /// <summary>
        /// Renders 18 frames, each width by 2·width, of two strands half a turn apart wound round a
        /// vertical axis and joined by coloured rungs. Points are projected straight on: a cosine
        /// gives the column and a sine gives a depth that Pixel3D.z keeps as a per-pixel depth
        /// test, so nearer strand and rung pixels cover farther ones. Each frame shifts the phase
        /// by 2π/18, so frame 17 leads back into frame 0.
        /// </summary>
        public Texture2D[] Generate(int width)
        {
            // flip is the half-thickness in rows of each strand sample: a tenth of width, with a
            // floor of 2. Width 64 gives 6, so strands are about 12 rows thick.
            int flip = width / 10, u, j, i;
            int last;
            if (flip < 2)
                flip = 2;

            float dist = 0;
            float phase = 0;
            Texture2D[] Tex = new Texture2D[18];
            int doublewidth = width * 2;
            Color[] Colors = new Color[Tex.Length];
            for (int f = 0; f < Colors.Length; f++)
            {
                float[] HueArray = new float[3];
                // Hue picks the channel with the narrowest, brightest range, and the next two
                // channels, wrapping past 2, get wider ranges with lower bounds 256 -
                // 28·HueCount², that is 228, 144 and 4. With Hue = 1, G is drawn from 228..255, B
                // from 144..255 and R from 4..255, each divided by 256.
                int Hue = random.Next(0, 3);
                for (int HueCount = 1, HueCell = Hue; HueCell < Hue + 3; HueCount++, HueCell++)
                {
                    int Index = HueCell;
                    if (HueCell > 2)
                    {
                        Index -= 3;
                    }
                    HueArray[Index] = random.Next((int)(256 - Math.Pow(HueCount, 2) * 28), 256) / 256.0f;
                }
                Colors[f] = new Color(HueArray[0], HueArray[1], HueArray[2]);
            }
            for (u = 0; u < Tex.Length; u++)
            {
                // dist restarts at 0 so every frame draws the same helix, shifted only by phase.
                dist = 0;
                Tex[u] = new Texture2D(graphics, width, doublewidth);
                Color[] cols = new Color[Tex[u].Width * Tex[u].Height];
                int opp2 = 0, opp = 0;
                Pixel3D[] Pixels = new Pixel3D[Tex[u].Width * Tex[u].Height];
                last = 0;
                // The step is width/640 and the height is 2·width, so each frame always has about
                // 1280 samples; with dist growing .005 per sample, the strands turn about 6.4
                // radians down the texture, just over one full twist. Width 64 steps v by .1.
                for (float v = 0; v < Tex[u].Height; v += width / 640.0f)
                {
                    // Strand one: the cosine sets the column, where the -1 maps cos = 1 to column
                    // width-1, and the sine sets a depth from 0 to width that is stored in z.
                    opp = (int)((Math.Sin((double)(dist + phase))) * Tex[u].Width / 2) + Tex[u].Width / 2;
                    opp2 = (int)((Math.Cos((double)(dist + phase))) * Tex[u].Width / 2) + Tex[u].Width / 2 - 1;
                    Vector3 Last = new Vector3();
                    Last.X = opp2; Last.Z = opp; Last.Y = v;
                    // Paints a vertical run of 2·flip rows centred on v, skipping row 0 and rows
                    // past the bottom.
                    for (i = (int)v - flip; i < (int)v + flip; i++)
                    {
                        if (i > 0 && i < Tex[u].Height)
                        {
                            // A pixel is overwritten only by a sample whose depth is at least the
                            // stored one, so whichever strand is in front wins, whatever the
                            // drawing order.
                            if (Pixels[opp2 + i * Tex[u].Width].z <= opp)
                            {
                                Pixels[opp2 + i * Tex[u].Width].x = opp2;
                                Pixels[opp2 + i * Tex[u].Width].z = opp;
                                Pixels[opp2 + i * Tex[u].Width].y = i;
                                // Brightness = sqrt((depth + width/2)/width) · (1 - |i - v|/flip)
                                // · 2. The depth term runs from about .71 at the back to 1.22 at
                                // the front, and the second term fades to 0 at flip rows from v.
                                // At width 64, depth 64, on the centre row: sqrt(1.5)·1·2 ≈ 2.45,
                                // which Color clamps to full alpha.
                                Pixels[opp2 + i * Tex[u].Width].Brightness = (float)Math.Sqrt((float)(opp + Tex[u].Width / 2) / Tex[u].Width) * (float)(1 - (Math.Abs(i - v) / flip)) * 2;
                                // Strands are always cyan; only rungs take the random colours.
                                Pixels[opp2 + i * Tex[u].Width].R = 0;
                                Pixels[opp2 + i * Tex[u].Width].G = 1;
                                Pixels[opp2 + i * Tex[u].Width].B = 1;
                            }
                        }
                    }
                    // Strand two sits at angle + π, directly across the axis; here opp is the
                    // column and opp2 is the depth, the reverse of strand one.
                    opp2 = (int)((Math.Sin(dist + Math.PI + phase)) * Tex[u].Width / 2) + Tex[u].Width / 2;
                    opp = (int)((Math.Cos(dist + Math.PI + phase)) * Tex[u].Width / 2) + Tex[u].Width / 2 - 1;
                    Vector3 Next = new Vector3();
                    Next.X = opp; Next.Z = opp2; Next.Y = v;
                    for (i = (int)v - flip; i < (int)v + flip; i++)
                    {
                        if (i > 0 && i < Tex[u].Height)
                        {
                            if (Pixels[opp + i * Tex[u].Width].z <= opp2)
                            {
                                Pixels[opp + i * Tex[u].Width].x = opp;
                                Pixels[opp + i * Tex[u].Width].z = opp2;
                                Pixels[opp + i * Tex[u].Width].y = i;
                                Pixels[opp + i * Tex[u].Width].Brightness = (float)Math.Sqrt((float)(opp2 + Tex[u].Width / 2) / Tex[u].Width) * (float)(1 - (Math.Abs(i - v) / flip)) * 2;
                                Pixels[opp + i * Tex[u].Width].R = 0;
                                Pixels[opp + i * Tex[u].Width].G = 1;
                                Pixels[opp + i * Tex[u].Width].B = 1;
                            }
                        }
                    }
                    // A rung is drawn at most once per integer row, because last guards the
                    // samples that share a row. It appears only on rows that are multiples of
                    // (int)(2·width/18 · width/128), and not within flip rows of either end. For
                    // width 64 that is (int)(7 · .5) = 3, so rungs fall on every third row.
                    if (last != (int)v && ((int)v % (int)(doublewidth / 18 * (width/128f))) == 0 && Tex[u].Height - v > flip && v > flip)
                    {
                        last = (int)v;
                        // Walks the straight 3D segment from strand one's point to strand two's in
                        // unit steps, stopping short of each end, so each rung pixel is
                        // depth-tested with its own interpolated depth.
                        for (float x = 1; x < (Next - Last).Length() - 1; x++)
                        {
                            Vector3 rungDirection = Next - Last;
                            rungDirection.Normalize();
                            Vector3 rungPoint = Last + (rungDirection * x);
                            for (i = (int)rungPoint.Y - (flip / 2); i < (int)rungPoint.Y + (flip / 2); i++)
                            {
                                if (i > 0 && i < Tex[u].Height)
                                {
                                    if (Pixels[(int)rungPoint.X + i * Tex[u].Width].z <= rungPoint.Z)
                                    {
                                        Pixels[(int)rungPoint.X + i * Tex[u].Width].x = rungPoint.X;
                                        Pixels[(int)rungPoint.X + i * Tex[u].Width].z = rungPoint.Z;
                                        Pixels[(int)rungPoint.X + i * Tex[u].Width].y = i;
                                        // Rung brightness scales with |rungDirection.X|: a rung
                                        // lying across the image is brightest, and one pointing
                                        // mostly into depth nearly vanishes. Thickness fades over
                                        // flip/2 rows, which is 3 for width 64.
                                        Pixels[(int)rungPoint.X + i * Tex[u].Width].Brightness = (float)(Math.Abs(rungDirection.X)) * (float)(1 - ((Math.Abs(i - rungPoint.Y) / (flip / 2)))) * 2;
                                        // The colour comes from the 18-row band of v; for width 64
                                        // rungs stay on rows under 122, so only Colors[0] to
                                        // Colors[6] are used.
                                        Pixels[(int)rungPoint.X + i * Tex[u].Width].R = (float)(Colors[(int)v / 18].R) / 255;
                                        Pixels[(int)rungPoint.X + i * Tex[u].Width].G = (float)(Colors[(int)v / 18].G) / 255;
                                        Pixels[(int)rungPoint.X + i * Tex[u].Width].B = (float)(Colors[(int)v / 18].B) / 255;
                                    }
                                }
                            }
                        }
                    }
                    dist += .005f;

                }
                // Brightness becomes alpha; pixels no strand or rung reached keep the default
                // fields of their Pixel3D entries.
                for (j = 0; j < Pixels.Length; j++)
                {
                    cols[j] = new Color(Pixels[j].R, Pixels[j].G, Pixels[j].B, Pixels[j].Brightness);
                }
                Tex[u].SetData<Color>(cols);
                // Advances the helix one eighteenth of a turn per frame, closing the loop after 18
                // frames.
                phase += (float)(Math.PI * 2) / Tex.Length;
            }
            return Tex;
        }
        /// <summary>
        /// Draws the same helix as Generate, but v and dist advance half as far per sample, giving
        /// about 2560 samples for the same single twist. Colors holds one entry per 18-row band
        /// (2·width/18, so 7 for width 64) rather than one per frame.
        /// </summary>
        public Texture2D[] GenerateBig(int width)
        {
            int flip = width / 10, u, j, i;
            int last;
            if (flip < 2)
                flip = 2;

            float dist = 0;
            float phase = 0;
            int doublewidth = width * 2;
            Texture2D[] Tex = new Texture2D[18];
            Color[] Colors = new Color[doublewidth/18];
            for (int f = 0; f < Colors.Length; f++)
            {
                float[] HueArray = new float[3];
                int Hue = random.Next(0, 3);
                for (int HueCount = 1, HueCell = Hue; HueCell < Hue + 3; HueCount++, HueCell++)
                {
                    int Index = HueCell;
                    if (HueCell > 2)
                    {
                        Index -= 3;
                    }
                    HueArray[Index] = random.Next((int)(256 - Math.Pow(HueCount, 2) * 28), 256) / 256.0f;
                }
                Colors[f] = new Color(HueArray[0], HueArray[1], HueArray[2]);
            }
            for (u = 0; u < Tex.Length; u++)
            {
                dist = 0;
                Tex[u] = new Texture2D(graphics, width, doublewidth);
                Color[] cols = new Color[Tex[u].Width * Tex[u].Height];
                int opp2 = 0, opp = 0;
                Pixel3D[] Pixels = new Pixel3D[Tex[u].Width * Tex[u].Height];
                last = 0;
                for (float v = 0; v < Tex[u].Height; v += width / 640.0f / 2)
                {
                    opp = (int)((Math.Sin((double)(dist + phase))) * Tex[u].Width / 2) + Tex[u].Width / 2;
                    opp2 = (int)((Math.Cos((double)(dist + phase))) * Tex[u].Width / 2) + Tex[u].Width / 2 - 1;
                    Vector3 Last = new Vector3();
                    Last.X = opp2; Last.Z = opp; Last.Y = v;
                    for (i = (int)v - flip; i < (int)v + flip; i++)
                    {
                        if (i > 0 && i < Tex[u].Height)
                        {
                            if (Pixels[opp2 + i * Tex[u].Width].z <= opp)
                            {
                                Pixels[opp2 + i * Tex[u].Width].x = opp2;
                                Pixels[opp2 + i * Tex[u].Width].z = opp;
                                Pixels[opp2 + i * Tex[u].Width].y = i;
                                Pixels[opp2 + i * Tex[u].Width].Brightness = (float)Math.Sqrt((float)(opp + Tex[u].Width / 2) / Tex[u].Width) * (float)(1 - (Math.Abs(i - v) / flip)) * 2;
                                Pixels[opp2 + i * Tex[u].Width].R = 0;
                                Pixels[opp2 + i * Tex[u].Width].G = 1;
                                Pixels[opp2 + i * Tex[u].Width].B = 1;
                            }
                        }
                    }
                    opp2 = (int)((Math.Sin(dist + Math.PI + phase)) * Tex[u].Width / 2) + Tex[u].Width / 2;
                    opp = (int)((Math.Cos(dist + Math.PI + phase)) * Tex[u].Width / 2) + Tex[u].Width / 2 - 1;
                    Vector3 Next = new Vector3();
                    Next.X = opp; Next.Z = opp2; Next.Y = v;
                    for (i = (int)v - flip; i < (int)v + flip; i++)
                    {
                        if (i > 0 && i < Tex[u].Height)
                        {
                            if (Pixels[opp + i * Tex[u].Width].z <= opp2)
                            {
                                Pixels[opp + i * Tex[u].Width].x = opp;
                                Pixels[opp + i * Tex[u].Width].z = opp2;
                                Pixels[opp + i * Tex[u].Width].y = i;
                                Pixels[opp + i * Tex[u].Width].Brightness = (float)Math.Sqrt((float)(opp2 + Tex[u].Width / 2) / Tex[u].Width) * (float)(1 - (Math.Abs(i - v) / flip)) * 2;
                                Pixels[opp + i * Tex[u].Width].R = 0;
                                Pixels[opp + i * Tex[u].Width].G = 1;
                                Pixels[opp + i * Tex[u].Width].B = 1;
                            }
                        }
                    }
                    if (last != (int)v && ((int)v % (int)(doublewidth / 18 * (width/128f))) == 0 && Tex[u].Height - v > flip && v > flip)
                    {
                        last = (int)v;
                        for (float x = 1; x < (Next - Last).Length() - 1; x++)
                        {
                            Vector3 rungDirection = Next - Last;
                            rungDirection.Normalize();
                            Vector3 rungPoint = Last + (rungDirection * x);
                            for (i = (int)rungPoint.Y - (flip / 2); i < (int)rungPoint.Y + (flip / 2); i++)
                            {
                                if (i > 0 && i < Tex[u].Height)
                                {
                                    if (Pixels[(int)rungPoint.X + i * Tex[u].Width].z <= rungPoint.Z)
                                    {
                                        Pixels[(int)rungPoint.X + i * Tex[u].Width].x = rungPoint.X;
                                        Pixels[(int)rungPoint.X + i * Tex[u].Width].z = rungPoint.Z;
                                        Pixels[(int)rungPoint.X + i * Tex[u].Width].y = i;
                                        Pixels[(int)rungPoint.X + i * Tex[u].Width].Brightness = (float)(Math.Abs(rungDirection.X)) * (float)(1 - ((Math.Abs(i - rungPoint.Y) / (flip / 2)))) * 2;
                                        Pixels[(int)rungPoint.X + i * Tex[u].Width].R = (float)(Colors[(int)v / 18].R) / 255;
                                        Pixels[(int)rungPoint.X + i * Tex[u].Width].G = (float)(Colors[(int)v / 18].G) / 255;
                                        Pixels[(int)rungPoint.X + i * Tex[u].Width].B = (float)(Colors[(int)v / 18].B) / 255;
                                    }
                                }
                            }
                        }
                    }
                    dist += .0025f;

                }
                for (j = 0; j < Pixels.Length; j++)
                {
                    cols[j] = new Color(Pixels[j].R, Pixels[j].G, Pixels[j].B, Pixels[j].Brightness);
                }
                Tex[u].SetData<Color>(cols);
                phase += (float)(Math.PI * 2) / Tex.Length;
            }
            return Tex;
        }
    }
}
