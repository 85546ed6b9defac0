/*
 * Builds and draws a horizontally scrolling pair of top and bottom border strips. The constructor
 * cuts one loaded texture into 100×64 tiles and keeps two sets of them: a vertically flipped set
 * for the top edge and an unflipped set for the bottom. Draw, and Recalc, which sets the same
 * Top/Bottom rectangles without drawing, turn a scroll offset into a tile index and lay tiles side
 * by side, wrapping through the set so the strip repeats. GenerateBackground separately draws a
 * wavy, speckled edge texture; its wave phase carries over between calls through LastTextureWave
 * and WaveHeight.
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
    class Background
    {
        /// <summary>
        /// Number of columns in one full sine period of the wave drawn by GenerateBackground; when
        /// the column counter reaches it, a new amplitude is chosen.
        /// </summary>
        int WaveWidth = 1600;
        int TotalWidth, TotalHeight;
        /// <summary>
        /// Size of each tile cut from the source texture, and also the horizontal step between
        /// drawn tiles.
        /// </summary>
        int TextureWidth, TextureHeight;
        public Texture2D[] TextureTop;
        public Texture2D[] TextureBottom;
        /// <summary>
        /// Column position within the current wave period, kept between GenerateBackground calls so
        /// consecutive generated textures continue the same wave.
        /// </summary>
        int LastTextureWave;
        Random random;

        public Texture2D Top;
        public Rectangle TopRect;
        public Texture2D Bottom;
        public Rectangle BottomRect;
        /// <summary>
        /// Wave amplitude in pixels for GenerateBackground; starts at 16 and is re-rolled at each
        /// new period.
        /// </summary>
        float WaveHeight;

        public Background(GraphicsDevice graphics, ContentManager Content)
        {
            random = new Random();
            TextureWidth = 100;
            TextureHeight = 64;
            WaveHeight = 16;
            Texture2D Texture = Content.Load<Texture2D>(@"Viral\Background\Texture");
            TotalWidth = Texture.Width;
            TotalHeight = Texture.Height;
            // One slot per whole tile; any remainder of width or height that does not fill a full
            // 100×64 tile is dropped, e.g. a 1000×128 texture gives 10 × 2 = 20 tiles.
            TextureTop = new Texture2D[TotalWidth / TextureWidth * (TotalHeight /TextureHeight)];
            TextureBottom = new Texture2D[TotalWidth / TextureWidth * (TotalHeight/TextureHeight)];
            int[] source = new int[TotalWidth * TotalHeight];
            Texture.GetData<int>(source);

            for (int y = 0; y < TotalHeight / TextureHeight; y++)
                for (int x = 0; x < TotalWidth / TextureWidth; x++)
                {
                    int[] destination = new int[TextureHeight * TextureWidth];
                    for (int xx = x * TextureWidth; xx < x * TextureWidth + TextureWidth; xx++)
                        for (int yy = y * TextureHeight; yy < y * TextureHeight + TextureHeight; yy++)
                            destination[(xx - x * TextureWidth) + (TextureHeight - 1 - (yy - y * TextureHeight)) * TextureWidth] = source[xx + yy * TotalWidth];

                    // Tiles are stored row-major at index x + y × tiles-per-row, so walking the
                    // array goes along one row and then continues into the next.
                    TextureTop[x + y * (TotalWidth / TextureWidth)] = new Texture2D(graphics, TextureWidth, TextureHeight);
                    TextureTop[x + y * (TotalWidth / TextureWidth)].SetData<int>(destination);
                }

            for (int y = 0; y < TotalHeight / TextureHeight; y++)
                for (int x = 0; x < TotalWidth / TextureWidth; x++)
                {
                    int[] destination = new int[TextureHeight * TextureWidth];
                    for (int xx = x * TextureWidth; xx < x * TextureWidth + TextureWidth; xx++)
                        for (int yy = y * TextureHeight; yy < y * TextureHeight + TextureHeight; yy++)
                            destination[(xx - x * TextureWidth) + ((yy - y * TextureHeight)) * TextureWidth] = source[xx + yy * TotalWidth];

                    TextureBottom[x + y * (TotalWidth / TextureWidth)] = new Texture2D(graphics, TextureWidth, TextureHeight);
                    TextureBottom[x + y * (TotalWidth / TextureWidth)].SetData<int>(destination);
                }

            Top = TextureTop[0];
            Bottom = TextureBottom[0];
            TopRect = new Rectangle(0, 0, TextureTop[0].Width, Top.Height);
            // The bottom strip starts flush with the bottom of the title-safe area.
            BottomRect = new Rectangle(0, graphics.Viewport.TitleSafeArea.Y + graphics.Viewport.TitleSafeArea.Height - Bottom.Height, Bottom.Width, Bottom.Height);
        }

        public void Recalc(Vector2 Offset, float x, Viewport view)
        {
            // One cycle of the strip is TextureTop.Length × TextureWidth pixels: mod is the offset
            // within the current cycle, y the whole cycles passed and z the tile at the left edge;
            // e.g. with 10 tiles (cycle 1000) and Offset.X 2350, mod is 350, y is 2 and z is 3.
            float mod = (int)Offset.X % (TextureTop.Length * TextureWidth);
            int y = (int)(Offset.X / (TextureTop.Length * TextureWidth));
            int z = (int)(mod / TextureWidth);
            int zz = z;
            // Keeps the array index inside the tile set, while z stays unwrapped so the screen
            // position below still uses the true tile number.
            if (zz > TextureTop.Length - 1)
                zz -= TextureTop.Length;
            Top = TextureTop[zz];
            // X is the tile's world position (z + cycles × length) × width, shifted by -Offset.X
            // and x, plus half a tile; in the example -2350 + 2300 + 50 leaves x.
            TopRect = new Rectangle(
                (int)(-Offset.X + x + (z + TextureTop.Length * y) * TextureWidth) + Top.Width / 2,
                view.TitleSafeArea.Y + -(int)Offset.Y + Top.Height / 2, 
                Top.Width,
                Top.Height);
            Bottom = TextureBottom[zz];
            BottomRect = new Rectangle(
                (int)(-Offset.X + x + (z + TextureTop.Length * y) * TextureWidth) + Bottom.Width / 2,
                (int)(view.TitleSafeArea.Y + view.TitleSafeArea.Height - TextureBottom[zz].Height - Offset.Y) + Bottom.Height / 2,
                Bottom.Width,
                Bottom.Height);
        }

        public void Draw(SpriteBatch sb, Vector2 Offset, float x, Color FillColor)
        {
            Viewport view = sb.GraphicsDevice.Viewport;
            float mod = (int)Offset.X % (TextureTop.Length * TextureWidth);
            int y = (int)(Offset.X / (TextureTop.Length * TextureWidth));
            int z = (int)(mod / TextureWidth);

            int zz = z;
            if (zz > TextureTop.Length - 1)
                zz -= TextureTop.Length;
            Top = TextureTop[zz];
            TopRect = new Rectangle(
                (int)(-Offset.X + x + (z + TextureTop.Length * y) * TextureWidth) + Top.Width / 2, 
                view.TitleSafeArea.Y + -(int)Offset.Y + Top.Height / 2,
                Top.Width,
                Top.Height);
            Bottom = TextureBottom[zz];
            BottomRect = new Rectangle(
                (int)(-Offset.X + x + (z + TextureTop.Length * y) * TextureWidth) + Bottom.Width / 2,
                (int)(view.TitleSafeArea.Y + view.TitleSafeArea.Height - TextureBottom[zz].Height - Offset.Y) + Bottom.Height / 2,
                Bottom.Width,
                Bottom.Height);
            // Covers four tiles before the left-edge tile through four past the screen width so
            // partial tiles at both edges are drawn; a 1280-wide view gives i from z - 4 to z +
            // 15, 20 tiles.
            for (int i = z - 4; i < z + view.Width / TextureWidth + 4; i++)
            {
                int j = i;
                // Maps i back into the array by adding or subtracting one cycle length (10 tiles:
                // i = -2 uses tile 8, i = 12 uses tile 2), while the position still uses i so
                // tiles keep advancing across the screen.
                if (i >= 0 && i < TextureTop.Length)
                    j = i;
                else if (i < 0)
                    j = i + TextureTop.Length;
                else
                    j -= TextureTop.Length;
                sb.Draw(
                    TextureTop[j],
                    new Vector2(-Offset.X + (i + TextureTop.Length * y) * TextureWidth + x, -Offset.Y + view.TitleSafeArea.Y), 
                    FillColor);
                // Bottom tiles sit with their lower edge on the bottom of the title-safe area;
                // both strips move vertically together by Offset.Y.
                sb.Draw(
                    TextureBottom[j], 
                    new Vector2(-Offset.X + (i + TextureTop.Length * y) * TextureWidth + x, view.TitleSafeArea.Y + view.TitleSafeArea.Height - TextureBottom[j].Height - Offset.Y), 
                    FillColor);
            }
            
        }

        /// <summary>
        /// Top here is the bool parameter, not the Texture2D field, and chooses whether speckles go
        /// above or below the wave line.
        /// </summary>
        public Texture2D GenerateBackground(GraphicsDevice graphics, int width, bool Top)
        {
            Texture2D t = new Texture2D(graphics, width, TextureHeight);
            Color[] color = new Color[t.Width * t.Height];
            Color c = Color.White;
            for (int x = 0; x < width; x ++)
            {
                if (LastTextureWave - WaveWidth == 0)
                {
                    // With the 64-pixel texture height, Next(16, 32) - 5 gives an amplitude from
                    // 11 to 26.
                    WaveHeight = random.Next(t.Height / 4, t.Height / 2) - 5;
                    LastTextureWave = 0;
                }
                // The sine is shifted a quarter period so each period starts at its lowest row:
                // phase 0 gives y = 5 and the half period gives 2 × WaveHeight + 5, at most 57,
                // inside the 64 rows.
                int y = (int)((Math.Sin(((float)LastTextureWave / WaveWidth - .25f) * Math.PI * 2) + 1) * WaveHeight) + 5;
                color[x + y * t.Width] = new Color(c.R / 256f, c.G / 256f, c.B / 256f, .5f);
                if (Top)
                {
                    for (int y1 = y; y1 >= 0; y1 --)
                        if (random.Next(0, 4) == 0)
                        {
                            float alpha = (float)(1 - Math.Pow((float)y1 / y, 2));
                            
                            color[x + y1 * t.Width] = new Color(c.R / 256f, c.G / 256f, c.B / 256f, alpha);
                        }
                }
                else
                {
                    for (int y1 = y + 1; y1 < t.Height; y1++)
                        if (random.Next(0, 4) == 0)
                        {
                            // Below the line alpha grows with distance, near 0 just under the wave
                            // and approaching 1 at the bottom row.
                            float alpha = (float)(1 - Math.Pow(1 - (float)(y1 - y) / (t.Height - y), 2));
                            color[x + y1 * t.Width] = new Color(c.R / 256f, c.G / 256f, c.B / 256f, alpha);
                        }
                }
                LastTextureWave ++;
            }
            t.SetData<Color>(color);
            return t;
        }
    }
}
