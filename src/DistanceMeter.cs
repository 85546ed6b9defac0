/*
 * Draws a progress bar, horizontal or vertical, with one colored triangle marker for each player.
 * The constructor builds a white triangle texture in code and loads the bar texture from content.
 * Before calling Draw, the caller sets Position and each TrianglePositions entry, which is a
 * fraction of the TitleSafeArea width or height. Draw expects the SpriteBatch to be already begun.
 * It ends and restarts the batch twice and leaves it begun in immediate mode with
 * non-premultiplied blending.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Catch_A_Cold
{
    class DistanceMeter
    {
        //Control over top color of rectangle
        public Color FillColor;

        protected Color StartColor;

        public Vector2 Position;

        public Texture2D Texture;

        protected float count;

        public float Count
        {
            get { return count; }

            set
            {
                count = value;
                // Any write to Count sets brighten to true, even when the value is unchanged, and
                // nothing in this class clears it.
                brighten = true;
            }
        }

        public bool brighten;

        protected GraphicsDevice graphics;

        // Change this to make the meter bigger/smaller
        public float Scale = 1;

        public int Total = 100;

        Texture2D Triangle;

        /// <summary>
        /// These colors are indexed by player alongside TrianglePositions. Draw also tints the two
        /// bar layers with entries 0 and 1, so at least two colors are needed.
        /// </summary>
        public Color[] TriangleColors;
        /// <summary>
        /// Holds one fraction per player, sized by the player count given to the constructor; 0
        /// puts a marker at the start of the bar and 1 at its end.
        /// </summary>
        public float[] TrianglePositions;

        /// <summary>
        /// The TitleSafeArea width is captured once at construction, and both marker spacing and
        /// the bar's source rectangle use it.
        /// </summary>
        int Width = 0;

        //Basic constructors
       
        
        public DistanceMeter(GraphicsDevice graphics, Color FillColor, int Players, Color[] Colors, ContentManager Content)
        {
            this.graphics = graphics;
            TriangleColors = Colors;
            TrianglePositions = new float[Players];
            // The marker texture is 16 pixels wide and 17 tall; see GeneratorTriangle.
            Triangle = GeneratorTriangle(16);
            this.FillColor = FillColor;
            StartColor = FillColor;
            Width = graphics.Viewport.TitleSafeArea.Width;
            if (Texture == null)
            {
                Texture = GenerateMeter(Width, Content);
            }

        }

        //Basic Draw method
        public virtual void Draw(SpriteBatch sb, float Rotation)
        {

            // Angles of pi and above are folded back by pi. At 0 the cosine terms pick the
            // horizontal layout, and at pi/2 the sine terms pick the vertical one.
            if (Rotation >= Math.PI) Rotation = Rotation - (float)Math.PI;
            Viewport view = sb.GraphicsDevice.Viewport;


            for (int i = 0; i < TrianglePositions.Length; i++)
            {

                int up = 1;

                // Even-indexed players sit on one side of the bar with an upright triangle, and
                // odd-indexed players sit on the other side with a flipped one.
                if (i % 2 == 0)
                {


                    
                    float x = (Position.X + TrianglePositions[i] * Width - Triangle.Width / 2) * (float)Math.Cos(Rotation) + (Texture.Height / 2 * up + view.TitleSafeArea.X + Width / 2) * (float)Math.Sin(Rotation);
                    float y = (view.TitleSafeArea.Y + TrianglePositions[i] * view.TitleSafeArea.Height - Triangle.Width / 2 - Triangle.Height) * (float)Math.Sin(Rotation) + (Position.Y - (Triangle.Height + Texture.Height / 2) * up) * (float)Math.Cos(Rotation);
                    
                    // The origin is the triangle's bottom centre, which is its point, so rotation
                    // pivots on the tip that touches the bar.
                    sb.Draw(Triangle, new Vector2(x + Triangle.Width / 2, y + Triangle.Height), null, TriangleColors[i], Rotation, new Vector2(Triangle.Width / 2, Triangle.Height), 1, SpriteEffects.None, 0);
                }
                else
                {
                    up = -1;

                    
                    float x = (Position.X + TrianglePositions[i] * Width - Triangle.Width / 2) * (float)Math.Cos(Rotation) + ((Texture.Height / 2 + Texture.Height / 2) * up + view.TitleSafeArea.X + Width / 2) * (float)Math.Sin(Rotation);
                    float y = (view.TitleSafeArea.Y + TrianglePositions[i] * view.TitleSafeArea.Height - Triangle.Width / 2) * (float)Math.Sin(Rotation) + (Position.Y - (Texture.Height/2 * up)) * (float)Math.Cos(Rotation);

                    // Once flipped, the tip is at the top, so the origin moves to the top centre
                    // to keep pivoting on it.
                    sb.Draw(Triangle, new Vector2(x + Triangle.Width / 2, y), null, TriangleColors[i], Rotation, new Vector2(Triangle.Width / 2, 0), 1, SpriteEffects.FlipVertically, 0);

                }
            }
            float height = (Width / 2 - Width / 2) * (float)Math.Cos(Rotation) + (view.TitleSafeArea.Height / 2 - view.TitleSafeArea.Height / 2) * (float)Math.Sin(Rotation);
            // This is the bar's length along its axis: the full TitleSafeArea width at rotation 0
            // and the full height at pi/2, later multiplied by Scale.
            float scale = Width * (float)Math.Cos(Rotation) + view.TitleSafeArea.Height * (float)Math.Sin(Rotation);

            sb.End();
            // Immediate mode sends each draw at once, so the sampler state set on the device next
            // applies to the bar draws that follow.
            sb.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

            SamplerState wrapSampler = new SamplerState();
            // Wrap addressing lets a source rectangle Width pixels wide tile the bar texture when
            // the texture is narrower than that.
            wrapSampler.AddressU = TextureAddressMode.Wrap;
            wrapSampler.AddressV = TextureAddressMode.Wrap;
            sb.GraphicsDevice.SamplerStates[0] = wrapSampler;
            
            // The bar is drawn twice about the same centre, once tinted with player 0's color and
            // once flipped vertically and tinted with player 1's.
            sb.Draw(Texture, new Rectangle((int)(Position.X + Width / 2 + height), (int)(Position.Y), (int)(scale * Scale), (int)(Texture.Height * Scale)), new Rectangle(0, 0, Width, Texture.Height), TriangleColors[0], Rotation, new Vector2((Width) / 2, Texture.Height / 2), SpriteEffects.None, 0);
            sb.Draw(Texture, new Rectangle((int)(Position.X + Width / 2 + height), (int)(Position.Y), (int)(scale * Scale), (int)(Texture.Height * Scale)), new Rectangle(0, 0, Width, Texture.Height), TriangleColors[1], Rotation, new Vector2((Width) / 2, Texture.Height / 2), SpriteEffects.FlipVertically, 0);

            sb.End();
            // The batch is begun again so the caller can keep drawing after Draw returns.
            sb.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

        }
        /// <summary>
        /// Builds a white triangle in a width by width+1 texture. Each column is filled from row 0
        /// down to twice (width/2 - |width/2 - x|) rows. For width 16, the column at x = 8 fills
        /// rows 0 to 15 while the edge columns get almost nothing, giving a flat top with the point
        /// at the bottom centre. The 0.3 and 0.5 steps keep any integer column or row from being
        /// skipped. The pixels are white so the tint in Draw sets the color.
        /// </summary>
        public Texture2D GeneratorTriangle(int width)
        {
            Texture2D Output = new Texture2D(graphics, width, width + 1);
            Color[] Generator = new Color[Output.Width * Output.Height];
            for (float x = 0; x < Output.Width - 1; x += .3f)
            {
                for (float y = 0; y < (int)(width / 2 - Math.Abs(width / 2 - x)); y += .5f)
                {
                    Generator[(int)x + ((int)(y * 2)) * Output.Width] = new Color(1f, 1f, 1f);

                }
            }
            Output.SetData(Generator);
            return Output;
        }
        public Texture2D GenerateMeter(int width, ContentManager Content)
        {
            // Loads the bar texture from the Wave2 content asset; Draw tiles it across Width.
            Texture2D Output = Content.Load<Texture2D>("Wave2");
            return Output;
        }
    }
}
