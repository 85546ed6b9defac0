using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Catch_A_Cold
{
  class Trinity : GameObject
  {
    /// <summary>
    /// X and Y are Position, the centre Draw puts the sprite on through its origin, which is how
    /// IsCollidingPerPixel reads a rectangle.
    /// </summary>
    public Rectangle CollideRect { get { return new Rectangle((int)Position.X, (int)Position.Y, (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)); } }
    public static Texture2D Texture;

    public Trinity(GraphicsDevice graphics, int Seed, Microsoft.Xna.Framework.Content.ContentManager Content)
    {
      sound = Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("SoundEffects\\PickUp_Trinity");
      Scale = .5f;

      //just little shortcuts, these assignements
      this.graphics = graphics;

      // The texture is static and loaded once, then shared by every Trinity.
      if (Texture == null)
        Texture = Content.Load<Texture2D>("Viral\\Trinity");

      random = new Random(Seed);
      forward = random.Next(0, 2) == 0 ? true : false;
      // The starting rotation is in 0.01 steps from 0 to 3.13 radians, roughly half a turn.
      Rotation = random.Next(0, 314) / 100f;
    }
    public bool Update(bool TimeStopping)
    {
      if (!TimeStopping)
      {
        Position += Velocity;
        // Velocity decays by 10% each update, so an impulse dies out geometrically. For example,
        // 10 becomes 9, then 8.1.
        Velocity *= 0.9f;
        if (forward)
          Rotation += 0.003f;
        else
          Rotation -= 0.003f;
      }
      if (shrinking)
      {
        // Scale halves on every update while shrinking, even when time is stopped, so the pickup
        // reports finished within a few frames. For example, 0.5 goes to 0.25, then 0.125, and
        // returns true.
        Scale = scale * .5f;
        if (Scale < 0.2f) return true;
      }
      return false;
    }
    public void Draw(SpriteBatch sb, Vector2 Offset)
    {
      sb.Draw(
        Texture,//texture
        new Rectangle((int)(Position.X - Offset.X), (int)(Position.Y - Offset.Y), (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)),//dest
        null,//src
        Color.White,//color modify
        Rotation,//rotation
        new Vector2(Texture.Width / 2, Texture.Height / 2),//origin
        SpriteEffects.None,//spriteeffects
        0f);//layer depth
    }

    /// <summary>
    /// generates a three beacons for trinities
    /// </summary>
    /// <param name="size">integer, size</param>
    public Texture2D GenerateTrinity(int size)
    {
      //size param must be odd, so that there is a center color intersection
      //otherwise the beacons will not align up

      Texture2D texture = new Texture2D(graphics, size + 1, size);

      // Pixels that are never written stay as default Color, which is transparent black.
      Color[] colorData = new Color[texture.Width * texture.Height];
      Color c;
      for (float j = 0; j < Math.PI; j += .01f)
      {
        // This is a three-petal rose curve, r = cos(3j). Sweeping j over 0 to π traces all three
        // petals once.
        float radius = (float)Math.Cos(j * 3) * (size / 2);
        int x = (int)(Math.Cos(j) * radius) + size / 2;
        int y = (int)(Math.Sin(j) * radius) + size / 2;

        //side 1
        if (j < Math.PI / 2)
        {
          c = new Color(0, 255, 255);
          if (j < Math.PI / 6)
          {
            for (Vector2 v2 = new Vector2(x - (size / 2), y - (size / 2)); v2.Y >= 0; v2.Y--)//first start half a side
            {
              float i = (float)(1.0f - ((v2.Y - 0) / (y - size / 2)));//alpha
              // The index assumes the point lies within the size×(size+1) buffer; points outside
              // it would throw.
              colorData[(int)v2.X + size / 2 + ((int)v2.Y + size / 2) * texture.Width] = new Color(c.R / 255f, c.G / 255f, c.B / 255f, i);
            }
          }
          else//now we treat it as lines
          {
            Vector2 start = new Vector2(x - (size / 2), y - (size / 2));
            Vector2 intersection = new Vector2((float)(Math.Sin(Math.PI / 6) * start.Y / Math.Sin(Math.PI / 3)), start.Y);
            if ((x) < intersection.X + size / 2)//initial goes down the first line, set as a triangle
            {
              for (int i = x; i < intersection.X + size / 2; i++)
              {
                float j1 = (float)Math.Abs(1f - ((float)(i - size / 2 - intersection.X) / (float)(x - size / 2 - intersection.X)));
                colorData[i + y * texture.Width] = new Color(c.R / 255f, c.G / 255f, c.B / 255f, j1);
              }
            }
            else//goes down the other line
            {
              for (int i = x; i >= intersection.X + size / 2; i--)
              {
                float j1 = (float)Math.Abs(1f - ((float)(intersection.X - (i - size / 2)) / (float)(intersection.X - (x - size / 2))));
                colorData[i + y * texture.Width] = new Color(c.R/255f, c.G/255f, c.B/255f, j1);
              }
            }
          }
        }
        else//side 2/3 collectively
        {
          c = new Color(255, 255, 0);
          //first partial side
          if (j > (5 * Math.PI) / 6f)
          {
            for (Vector2 v2 = new Vector2(x - (size / 2), y - (size / 2)); v2.Y <= 0; v2.Y++)//first start half a side
            {
              float i = (float)(1.0f - ((v2.Y - 0) / (y - size / 2)));//alpha
              colorData[(int)v2.X + size / 2 + ((int)v2.Y + size / 2) * texture.Width] = new Color(c.R / 255f, c.G / 255f, c.B / 255f, i);
            }
          }
          else//now we treat it as lines
          {
            Vector2 start = new Vector2(x - (size / 2), y - (size / 2));
            Vector2 intersection = new Vector2((float)(Math.Sin(-Math.PI / 6) * start.Y / Math.Sin(4 * Math.PI / 6)), start.Y);
            if ((x) < intersection.X + size / 2)//initial goes down the first line, set as a triangle
            {
              for (int i = x; i < intersection.X + size / 2; i++)
              {
                float j1 = (float)Math.Abs(1f - ((float)(i - size / 2 - intersection.X) / (float)(x - size / 2 - intersection.X)));
                colorData[i + y * texture.Width] = new Color(c.R / 255f, c.G / 255f, c.B / 255f, j1);
              }
            }
            else//goes down the other line
            {
              for (int i = x; i >= intersection.X + size / 2; i--)
              {
                float j1 = (float)Math.Abs(1f - ((float)(intersection.X - (i - size/2)) / (float)(intersection.X - (x - size / 2))));
                colorData[i + y * texture.Width] = new Color(c.R / 255f, c.G / 255f, c.B / 255f, j1);
              }
            }
          }
        }
      }

      texture.SetData(colorData);

      return texture;
    }
  }
}
