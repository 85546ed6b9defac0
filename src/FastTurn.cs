/*
 * Models a drifting, spinning pickup. Its 20-frame animation is drawn in code once and shared by
 * every instance through the static Animation array. The constructor seeds a private Random from
 * Seed, so the turning direction and start angle repeat for the same seed. On each game update,
 * Update moves and turns the pickup, advances the frame, and returns true once a shrinking pickup
 * is small enough to drop. Draw renders the current frame centred on Position minus the camera
 * offset.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace Catch_A_Cold
{
    class FastTurn : GameObject
    {
        //Rectangle with the FastTurn's texture and position
        public Rectangle CollideRect { get { return new Rectangle((int)Position.X, (int)Position.Y, (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)); } }

        //The texture of the FastTurn
        public new Texture2D Texture { get { return Animation[Frame]; } }
        //n = Which frame should be displayed
        protected int Frame;
        ContentManager Content;

        public static Texture2D[] Animation;


        public FastTurn(GraphicsDevice graphics, int Seed, ContentManager Content)
        {
            sound = Content.Load<SoundEffect>(@"SoundEffects\PickUp_FastTurn");
            this.Content = Content;
            Scale = .5f;
            this.graphics = graphics;
            random = new Random(Seed);
            // A seeded coin flip picks the turning direction that Update uses.
            forward = random.Next(0, 2) == 0;
            // Only the first instance builds the frames, on its own graphics device, and later
            // instances reuse them.
            if (Animation == null)
            {

                Animation = new Texture2D[20];
                Animation = GenerateFastTurns(64);
            }

            // Picks a random start angle from 0 to 3.13 radians in steps of 0.01.
            Rotation = random.Next(0, 314) / 100f;
        }


        //Updates the FastTurn's animation and checks if the FastTurn has shrunk away
        public bool Update(bool TimeStopping)
        {
            if (!TimeStopping)
            {
                Position += Velocity;
                // Velocity decays by 10% each update, so a push of 10 drifts 10, 9, 8.1 and so on,
                // about 100 pixels in all.
                Velocity *= 0.9f;
                if (forward)
                    Rotation += 0.006f;
                else
                    Rotation -= 0.006f;
            }
            if (shrinking)
            {
                // Scale becomes half of scale on every update; once it drops under 0.2, the caller
                // gets true and the pickup is finished.
                Scale = scale * 0.5f;
                if (Scale < 0.2f) return true;
            }
            //Changes the frame of the FastTurn's animation so it can spin
            if (!Frozen && !TimeStopping && Animations.gameMenu != GameMenu.Paused)
            {
                Frame++;
                // The animation wraps after frame 19. Because the frames cover one full cosine
                // period, frame 0 follows frame 19 with no jump.
                if (Frame >= Animation.Length) Frame = 0;
            }

            return false;
        }

        //Draws the FastTurn
        public void Draw(SpriteBatch sb, Vector2 Offset)
        {

            sb.Draw(Texture, new Rectangle((int)(Position.X - Offset.X), (int)(Position.Y - Offset.Y), (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)), null, Color.White, Rotation, new Vector2(Texture.Width / 2, Texture.Height / 2), SpriteEffects.None, 0);
        }

        //Generates an Array of Textures for the FastTurn
        public Texture2D[] GenerateFastTurns(int size)
        {
            // Generator is indexed as y + x * Output.Width, so in both strokes below x selects the
            // row and y selects the column.
            Texture2D[] texture = new Texture2D[20];
            //Loop sets frame
            for (int frame = 0; frame < texture.Length; frame++)
            {
                Texture2D Output = new Texture2D(graphics, size, size);
                Color[] Generator = new Color[Output.Width * Output.Height];

                Color colora = new Color(200 / 255f, 45 / 255f, 1f, 1f);
                Color colorb = new Color(1, 120 / 255f, 60 / 255f, 1);
                float X = size / 5;
                while (X < (size - size / 5))
                {
                    // This is the first chevron's column: 2.25 columns per row away from the
                    // middle, plus an offset that runs from size/5 at frame 0 to 0 at frame 10 and
                    // back. For size 64, X runs from 12 to 52; X = 12 lands at column 45 plus up
                    // to 12, and the tip at X = 32 sits at column 0 plus the offset.
                    int y = (int)(Math.Abs(X - size / 2) * 2.25f + size / 5 * (float)((Math.Cos(frame / (float)(texture.Length) * Math.PI * 2) + 1) / 2));
                    for (int x = (int)(X - size / 8); x < (int)(X + size / 8); x++)
                    {
                        // Each stroke is 2*size/8 rows thick. Alpha is 1 on row X and falls
                        // linearly to 0 at size/8 rows away, and only the part above 0.35 may
                        // cover pixels already drawn.
                        float alpha = (1 - Math.Abs(X - x) / (size / 8));
                        if (Generator[y + x * Output.Width].A == 0 || alpha > 0.35f)
                        {

                            Generator[y + x * Output.Width] = new Color(colora.R / 255f, colora.G / 255f, colora.B / 255f, alpha);
                        }
                    }
                    X += .34f;
                }

                X = size / 5;
                while (X < (size - size / 5))
                {
                    // This mirrors the first chevron, measured from the far column, so the two
                    // tips point at each other and move closer together and apart again as the
                    // offset cycles.
                    int y = (int)(size - Math.Abs(X - size / 2) * 2.25f - (size) / 5 * (float)((Math.Cos(frame / (float)(texture.Length) * Math.PI * 2) + 1) / 2));
                    for (int x = (int)(X - size / 8); x < (int)(X + size / 8); x++)
                    {
                        float alpha = (1 - Math.Abs(X - x) / (size / 8));
                        // Where X is at or past the middle, the second color replaces only empty
                        // pixels, or faint ones (alpha byte under 90) with strong ones, so the
                        // first chevron's solid strokes stay on top there. In the other half it
                        // overwrites just as the first stroke did.
                        if (X >= size / 2 && (Generator[y + x * Output.Width].A < 90 && alpha > 0.35f || Generator[y + x * Output.Width].A == 0))
                        {
                            Generator[y + x * Output.Width] = new Color((colorb.R / 255f), (colorb.G / 255f), (colorb.B / 255f), alpha);
                        }
                        else if (X <= size / 2 && (alpha > 0.35f || Generator[y + x * Output.Width].A == 0))
                        {
                            Generator[y + x * Output.Width] = new Color(colorb.R / 255f, colorb.G / 255f, colorb.B / 255f, alpha);
                        }
                    }
                    X += .34f;
                }
                Output.SetData(Generator);
                texture[frame] = Output;
            }
            return texture;

        }
    }
}
