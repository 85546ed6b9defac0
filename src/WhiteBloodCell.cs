/*
 * Runs a cell with a Damage value that moves in a straight line, spins and cycles through frames
 * drawn in code. Unlike AminoAcid and RedBloodCell, the constructor builds no frames, so Animation
 * must be assigned, for instance from GenerateWhiteBloodCell, before Texture, Update or Draw is
 * used. GenerateWhiteBloodCell draws a wavy outline with a soft rim and bright blobs whose size
 * and wave depth pulse over 13 frames.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using static Catch_A_Cold.OddsNEnds;

namespace Catch_A_Cold
{
    class WhiteBloodCell : GameObject
    {
        protected float Frame;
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
        public Texture2D[] Animation;
        public int Damage = 6;
        public int Waves;
        ContentManager Content;
        public WhiteBloodCell(GraphicsDevice graphics, int Seed, int Waves, ContentManager Content)
        {
            sound = Content.Load<SoundEffect>(@"SoundEffects\Collide_WBC");
            this.Content = Content;
            this.Waves = Waves;
            this.graphics = graphics;
            random = new Random(Seed);
            forward = random.Next(0, 2) == 0;
            // Vertical speed is a whole number from -9 to 9, and Update never damps it.
            Velocity.Y = random.Next(-9, 10);
            // scale is set to 1 / ScaleFactor unless the game type is not single-player while the
            // single-player type is SizeMatters, in which case it keeps whatever value it already
            // had.
            if (!(Animations.GameType != GameType.SinglePlayer && Animations.SinglePlayerGameType == SinglePlayerGameType.SizeMatters))
            {
                scale = 1 / Animations.ScaleFactor;
            }
        }
        public bool Update(bool TimeStopping)
        {
            // Frozen stops both movement and animation, but the shrink check below still runs.
            if (!TimeStopping && !Frozen)
            {
                Position += Velocity;
                if (forward)
                    Rotation += .01f;
                else
                    Rotation -= .01f;
            }
            if (!TimeStopping && Animations.gameMenu != GameMenu.Paused && !Frozen)
            {
                // At half a frame per call, each of the 13 frames shows for two calls, giving a
                // 26-call loop.
                Frame += .5f;
                if (Frame >= Animation.Length)
                    Frame = 0;
            }

            if (shrinking)
            {
                Scale = scale * .5f;
                if (Scale < .2f)
                    return true;
            }

            return false;
        }
        public void Draw(SpriteBatch sb, Vector2 Offset)
        {
            sb.Draw(Texture, new Rectangle((int)(Position.X - Offset.X), (int)(Position.Y - Offset.Y), (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)), null, Color.White, Rotation, new Vector2(Texture.Width / 2, Texture.Height / 2), 0, 0);
        }
        public Texture2D[] GenerateWhiteBloodCell(int size)
        {
            Texture2D[] t = new Texture2D[13];
            // dist is the unit for wave depth, ring radius and blob size; random.Next excludes the
            // upper bound, so size 64 always gives Next(5, 6) = 5.
            int dist = random.Next(size / 12, size / 10);

            // A Waves value of 4 is replaced once with 5 to 8, since the new value can never be 4;
            // other counts are used as given.
            while (Waves == 4)
                Waves = random.Next(5, 9);

            Color c = new Color(1, 1, .9f, 1);
            for (int a = 0; a < t.Length; a++)
            {
                // Wave depth for this frame is dist at frame 0, near 0 at frames 6 and 7, and back
                // toward dist by frame 12.
                float length = dist * (float)(Math.Cos((float)a / t.Length * 2 * Math.PI) + 1) / 2;
                t[a] = new Texture2D(graphics, size, size);
                Color[] Colors = new Color[t[a].Width * t[a].Height];
                Vector2[] vectors = new Vector2[Waves + 1];
                for (int k = 0; k < Waves; k++)
                {
                    // Points spaced round a ring of radius size/2 - 3·dist, starting at -90°,
                    // which is left of centre. Because 360 / Waves is integer division, Waves 7
                    // uses 51° steps; the extra last entry is the centre.
                    float angle = (360 / Waves * k - 90) / 180f * (float)Math.PI;
                    vectors[k] = new Vector2((float)Math.Sin(angle) * (size / 2 - dist * 3) + size / 2, (float)(Math.Cos(angle) * (size / 2 - dist * 3) + size / 2));
                }
                vectors[Waves] = Vector2.Zero + new Vector2(size / 2, size / 2);
                for (float i = 0; i < 180; i++)
                {
                    float rad = i / 180 * (float)Math.PI;
                    int pass = 0;
                    DualAnswer dual = new DualAnswer();

                    // The outline radius at angle rad lies between size/2 - 2·length and size/2.
                    // Only 0..180° is walked: pass is the x offset, and Low/High mirror the y
                    // offset above and below the centre, so the full outline has Waves lobes.
                    float DistanceMultiplier = (float)Math.Cos(rad * Waves) * length + ((size / 2) - length);

                    for (int b = 0; b < 4; b++)
                    {
                        // This gives a soft 4-pixel rim: the alpha is 0.2, 0.7, 1.2 and 0.7 across
                        // b = 0..3.
                        float bright = (1.2f - System.Math.Abs(b - 2) / 2f);
                        pass = (int)(Math.Sin(rad - Math.PI / 2) * DistanceMultiplier);
                        dual.Low = (int)-(Math.Cos(rad - Math.PI / 2) * DistanceMultiplier);
                        dual.High = (int)(Math.Cos(rad - Math.PI / 2) * DistanceMultiplier);
                        Colors[pass + size / 2 + (int)((dual.Low) + size / 2) * t[a].Width] = new Color(c.R / 256f, c.G / 256f, c.B / 256f, bright);
                        Colors[pass + size / 2 + (int)((dual.High) + size / 2) * t[a].Width] = new Color(c.R / 256f, c.G / 256f, c.B / 256f, bright);

                        DistanceMultiplier--;
                    }
                    // After the rim loop, pass and dual.High belong to the innermost rim ring,
                    // three pixels in, so the fill below runs along the ray to just inside the
                    // rim.
                    Vector2 end = new Vector2(pass, dual.High);
                    for (int i2 = 1; i2 < end.Length(); i2++)
                    {
                        int x = ((int)(Math.Sin(rad - Math.PI / 2) * i2)) + (size / 2);
                        DualAnswer y;
                        y.Low = (int)-(Math.Cos(rad - Math.PI / 2) * i2);
                        y.High = (int)(Math.Cos(rad - Math.PI / 2) * i2);
                        float bright = 1.1f;
                        // The search radius swings between 2·dist and 4·dist over the frames;
                        // within it, bright = 1 - temp/(3·dist) from the nearest point. For dist
                        // 5, a pixel 6 away gets .6, drawn at alpha 1.2 and clamped to 1; past
                        // 3·dist the value goes negative and clamps to transparent.
                        float distance = dist * (3 + 1 * (float)Math.Cos((float)a / t.Length * 2 * Math.PI));
                        Vector2 Posit = new Vector2(x, y.Low + size / 2);
                        for (int i3 = 0; i3 < vectors.Length; i3++)
                        {
                            float temp = (Posit - vectors[i3]).Length();
                            if (temp < distance)
                            {
                                bright = 1 - (temp / (dist * 3));
                                distance = temp;
                            }
                        }
                        // 1.1 marks that no point was in range, since a computed value is at most
                        // 1; such pixels become fully transparent.
                        if (bright == 1.1f)
                            bright = 0;
                        Colors[x + (int)((y.Low) + (size / 2)) * t[a].Width] = new Color(c.R / 256f, c.G / 256f, c.B / 256f, bright * 2);
                        bright = 1.1f;
                        distance = dist * (3 + 1 * (float)Math.Cos((float)a / t.Length * 2 * Math.PI));
                        Posit = new Vector2(x, y.High + size / 2);
                        for (int i3 = 0; i3 < vectors.Length; i3++)
                        {
                            float temp = (Posit - vectors[i3]).Length();
                            if (temp < distance)
                            {
                                bright = 1 - (temp / (dist * 3));
                                distance = temp;
                            }
                        }
                        if (bright == 1.1f)
                            bright = 0;
                        Colors[x + (int)((y.High) + (size / 2)) * t[a].Width] = new Color(c.R / 256f, c.G / 256f, c.B / 256f, bright * 2);
                    }

                }
                t[a].SetData<Color>(Colors);
            }
            return t;
        }
    }
}
