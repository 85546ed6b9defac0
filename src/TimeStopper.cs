/*
 * Represents a collectable time-stop item that drifts, slowly spins and plays a 15-frame animation
 * drawn in code. The first instance builds the frames with GenerateTimeStopper into the static
 * Animation array, which later instances share; Update moves, spins, shrinks and steps the frame
 * index, and Draw renders the current frame centred on Position. Each frame holds a ring of fading
 * dots, a curved-sided shape filled towards its centre, and a line through the centre whose angle
 * changes from frame to frame.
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
    class TimeStopper : GameObject
    {
        public static Texture2D[] Animation;
        protected int Frame;
        ContentManager Content;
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

        public TimeStopper(GraphicsDevice graphics, int Seed, ContentManager Content)
        {
            sound = Content.Load<SoundEffect>(@"SoundEffects\PickUp_TimeStopper");
            this.Content = Content;
            Scale = 0.5f;
            this.graphics = graphics;
            random = new Random(Seed);
            // Seeded spin direction used by Update; the same seed gives the same direction and
            // starting rotation.
            forward = random.Next(0, 2) == 0;

            if (Animation == null)
            {
                Animation = new Texture2D[30];
                Animation = GenerateTimeStopper(64);
            }

            Rotation = random.Next(0, 314) / 100f;
        }

        public bool Update(bool TimeStopping)
        {
            if (!TimeStopping)
            {
                Position += Velocity;
                Velocity *= 0.9f;
                // Spins 0.006 radians per update, only while time is running.
                if (forward)
                    Rotation += 0.006f;
                else
                    Rotation -= 0.006f;
            }

            if (shrinking)
            {
                // While shrinking, Scale is set to half of scale each update; once below 0.2
                // Update returns true so the caller can discard the item.
                Scale = scale * 0.5f;
                if(Scale < 0.2f)
                    return true;
            }

            // Frames advance unless frozen or time is stopped, and also whenever the game is
            // paused.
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
            sb.Draw(Texture, new Rectangle((int)(Position.X - Offset.X), (int)(Position.Y - Offset.Y), (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)), null, Color.White, Rotation, new Vector2(Texture.Width / 2, Texture.Height / 2), SpriteEffects.None, 0f);
        }
        public Texture2D[] GenerateTimeStopper(int size)
        {
            // Builds 15 frames that differ only in the angle of the centre line.
            Texture2D[] tex = new Texture2D[15];
            for (int t = 0; t < tex.Length; t++)
            {
                Texture2D temp = new Texture2D(graphics, size, size);
                Color[] color = new Color[temp.Width * temp.Height];
                Color outerColor = new Color(.8f, 1f, .1f, 1f);
                Color innerColor = new Color(1f, .4f, .3f, 1f);
                Color starColor = new Color(1f, 1f, 0f, 1f);
                // Sweeps x in 0.1-pixel steps so the ring and curves have few gaps; each integer
                // column is visited about ten times.
                for (float x = 0; x < size; x += .1f)
                {
                    OddsNEnds.DualAnswer y;
                    // Half-height of the circle of radius size / 2 at column x, giving its upper
                    // and lower edge in that column relative to the centre.
                    y.High = (int)Math.Sqrt(Math.Pow(size / 2, 2) - Math.Pow(x - size / 2, 2));
                    y.Low = (int)-Math.Sqrt(Math.Pow(size / 2, 2) - Math.Pow(x - size / 2, 2));
                    Vector2 Current = new Vector2(x - size / 2, y.High);
                    float cValue;
                    // Walks twelve steps in from the circle edge, shrinking 2% per step, plotting
                    // a dot mirrored above and below centre; alpha rises from 0.2 at the first
                    // step to 1.2 at the seventh and falls to about 0.37 at the last, giving a
                    // soft ring.
                    for (int a = 0; a < 12; a++)
                    {
                        Current *= .98f;
                        if (a <= 6)
                            cValue = a / 6f;
                        else
                            cValue = (12 - a) / 6f;
                        cValue += .2f;
                        color[(int)Current.X + size / 2 + ((int)Current.Y + size / 2) * temp.Width] = new Color(outerColor.R / 255f, outerColor.G / 255f, outerColor.B / 255f, cValue);
                        color[(int)Current.X + size / 2 + ((int)-Current.Y + size / 2) * temp.Width] = new Color(outerColor.R / 255f, outerColor.G / 255f, outerColor.B / 255f, cValue);
                    }
                    //Red
                    int area = (int)(Math.Cos(Math.PI / 4) * Current.Length());
                    if (x >= size / 2 - area && x < size / 2 + area)
                    {
                        // At the shape's first column, draws the left and right sides: y.High and
                        // y.Low serve as column positions and j as the row, so each side bows
                        // inward by up to area / 2 at its middle.
                        if ((int)x == size / 2 - area)
                            for (int j = 0; j < area * 2; j++)
                            {
                                //high
                                y.High = (int)(size / 2 + area - (float)(Math.Sin((float)j / (area * 2) * Math.PI) * area / 2));
                                y.Low = (int)(size / 2 - area + (float)(Math.Sin((float)j / (area * 2) * Math.PI) * area / 2));
                                color[(int)y.High + (j + size / 2 - area) * temp.Width] = innerColor;
                                color[(int)y.Low + (j + size / 2 - area) * temp.Width] = innerColor;
                                // Neighbouring pixels on both sides are set at 0.7 alpha,
                                // thickening each edge to three pixels.
                                color[(int)y.High + 1 + (j + size / 2 - area) * temp.Width] = new Color(innerColor.R / 255f, innerColor.G / 255f, innerColor.B / 255f, .7f);
                                color[(int)y.Low - 1 + (j + size / 2 - area) * temp.Width] = new Color(innerColor.R / 255f, innerColor.G / 255f, innerColor.B / 255f, .7f);
                                color[(int)y.High - 1 + (j + size / 2 - area) * temp.Width] = new Color(innerColor.R / 255f, innerColor.G / 255f, innerColor.B / 255f, .7f);
                                color[(int)y.Low + 1 + (j + size / 2 - area) * temp.Width] = new Color(innerColor.R / 255f, innerColor.G / 255f, innerColor.B / 255f, .7f);
                            }
                        else
                        {
                            // Other columns draw the bottom edge (y.High) and top edge (y.Low),
                            // each bowing towards the centre by up to area / 2 midway across.
                            y.High = (int)(size / 2 + area - (float)(Math.Sin((x - (size / 2 - area)) / (area * 2) * Math.PI) * area / 2));
                            y.Low = (int)(size / 2 - area + (float)(Math.Sin((x - (size / 2 - area)) / (area * 2) * Math.PI) * area / 2));
                            color[(int)x + (int)y.High * temp.Width] = innerColor;
                            color[(int)x + (int)y.Low * temp.Width] = innerColor;
                            color[(int)(x + (int)(y.High + 1) * temp.Width)] = new Color(innerColor.R / 255f, innerColor.G / 255f, innerColor.B / 255f, .7f);
                            color[(int)(x + (int)(y.Low - 1) * temp.Width)] = new Color(innerColor.R / 255f, innerColor.G / 255f, innerColor.B / 255f, .7f);
                            color[(int)(x + (int)(y.High - 1) * temp.Width)] = new Color(innerColor.R / 255f, innerColor.G / 255f, innerColor.B / 255f, .7f);
                            color[(int)(x + (int)(y.Low + 1) * temp.Width)] = new Color(innerColor.R / 255f, innerColor.G / 255f, innerColor.B / 255f, .7f);

                            // Only columns more than size / 10 pixels (6 for size 64) inside both
                            // sides are filled, leaving the narrow ends as outline.
                            if (x - (size / 2 - area) > size / 10 && size / 2 + area - x > size / 10)
                            {
                                //top fill
                                for (int j = (int)y.Low + 2; color[(int)x + j * temp.Width] == default(Color); j++)
                                {
                                    Vector2 current1 = new Vector2(x - size / 2, j - size / 2);
                                    cValue = 1 - current1.Length() / area;
                                    cValue += .2f;
                                    color[(int)x + j * temp.Width] = new Color(innerColor.R / 255f, innerColor.G / 255f, innerColor.B / 255f, cValue);
                                }
                                //bottom fill
                                for (int j = (int)y.High - 2; color[(int)x + j * temp.Width] == default(Color); j--)
                                {
                                    Vector2 current1 = new Vector2(x - size / 2, j - size / 2);
                                    cValue = 1 - current1.Length() / area;
                                    cValue += .2f;
                                    color[(int)x + j * temp.Width] = new Color(innerColor.R / 255f, innerColor.G / 255f, innerColor.B / 255f, cValue);
                                }
                            }
                        }
                    }
                }

                //Star
                float starIncrement = (1f - (float)t / tex.Length) * MathHelper.Pi * 2;
                // The line's angle is (1 - t / 15) × 2π, so each frame turns it 24° from the
                // previous one and the line rotates as the animation plays; r spans the whole
                // diameter.
                for (int r = size / 2 - 1; r > -size / 2; r--)
                {
                    int curX = (int)(Math.Sin(starIncrement) * r) + size / 2;
                    int curY = (int)(Math.Cos(starIncrement) * r) + size / 2 - 1;
                    // Sets the four pixels around each point at 0.7 alpha rather than the point
                    // itself, giving a line about three pixels wide.
                    color[curX + 1 + curY * temp.Width] = new Color(starColor.R / 255f, starColor.G / 255f, starColor.B / 255f, .7f);
                    color[curX - 1 + curY * temp.Width] = new Color(starColor.R / 255f, starColor.G / 255f, starColor.B / 255f, .7f);
                    color[curX + (curY + 1) * temp.Width] = new Color(starColor.R / 255f, starColor.G / 255f, starColor.B / 255f, .7f);
                    color[curX + (curY - 1) * temp.Width] = new Color(starColor.R / 255f, starColor.G / 255f, starColor.B / 255f, .7f);
                }
                // Each frame gets its own Texture2D and colour array, so frames share no pixel
                // data.
                temp.SetData<Color>(color);
                tex[t] = temp;
            }
            return tex;
        }
    }
}
