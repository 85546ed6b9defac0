/*
 * Builds a small coloured dot with a random velocity of -3 to 2.99 per axis, a mass of 0 to 9, and
 * a 1 to 3 pixel texture whose alpha falls off with distance from the centre.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using static Catch_A_Cold.OddsNEnds;

namespace Catch_A_Cold
{
    class Spec
    {
        Vector2 Position;
        Vector2 Velocity;
        float Mass;
        Texture2D Texture;
        public Spec(Vector2 Position, Random random, GraphicsDevice graphics)
        {
            this.Position = Position;
            Velocity = new Vector2(random.Next(-300, 300) / 100f, random.Next(-300, 300) / 100f);
            Mass = random.Next(0, 10);
            // Mass is 0 to 9, so the side is 1 to 3 pixels.
            Texture = new Texture2D(graphics, (int)(Mass / 4f) + 1, (int)(Mass / 4f) + 1);
            Color[] Pixels = new Color[Texture.Width * Texture.Height];
            // Each channel is drawn from 0 to 2.99 and clamped to 1, so about two thirds of
            // channels come out at full strength.
            Color Temp = new Color(random.Next(0, 300) / 100f, random.Next(0, 300) / 100f, random.Next(0, 300) / 100f);
            for (int x = 0; x < Texture.Width; x++)
            {
                for (int y = 0; y < Texture.Height; y++)
                {
                    Pixels[x * Texture.Width + y] = new Color(Temp.R / 255f, Temp.G / 255f, Temp.B / 255f, (float)(Texture.Width - Math.Sqrt(Math.Pow(x - Texture.Width / 2f, 2) + Math.Pow(y - Texture.Height / 2, 2)))/ Texture.Width);
                }
            }
            Texture.SetData<Color>(Pixels);
        }
    }
}
