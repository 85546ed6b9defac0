/*
 * Builds, moves and draws an animated pickup: a pale-blue pill crossed by a white spark, generated
 * pixel by pixel when the first rod is built and shared by all rods through the static Animation
 * array. The constructor picks a sound from the static difficulty, seeds its own generator, then
 * makes the frames if none exist yet. Update moves the rod, halves it while shrinking and advances
 * the frame, returning true only once Scale falls under 0.2.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Catch_A_Cold
{
  class StunRod : GameObject
  {
    public static Texture2D[] Animation;
    protected float Frame;
    public Rectangle CollideRect { get { return new Rectangle((int)Position.X, (int)Position.Y, (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)); } }
    public Texture2D Texture { get { return Animation[(int)Frame]; } }

    public StunRod(GraphicsDevice graphics, int Seed, Microsoft.Xna.Framework.Content.ContentManager Content)
    {
      // A difficulty outside these four leaves sound unchanged.
      if (Animations.Difficulty == Difficulty.Beginner)
        sound = Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("SoundEffects\\PickUp_StunRod_Easy");
      else if (Animations.Difficulty == Difficulty.Easy)
        sound = Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("SoundEffects\\PickUp_StunRod_Medium");
      else if (Animations.Difficulty == Difficulty.Normal)
        sound = Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("SoundEffects\\PickUp_StunRod_Hard");
      else if (Animations.Difficulty == Difficulty.Impossible)
        sound = Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("SoundEffects\\PickUp_StunRod_Expert");
      //just little shortcuts, these assignements
      this.graphics = graphics;
      // Set before the frames are made, since GenerateStunRod draws from this generator and
      // this.graphics; the first rod's Seed therefore shapes the shared animation.
      random = new Random(Seed);
      forward = random.Next(0, 2) == 0 ? true : false;

      // GenerateStunRod(32) returns 15 frames of 32 by 32 pixels, which become the array every rod
      // reads.
      if (Animation == null)
      {
        Animation = new Texture2D[30];
        Animation = GenerateStunRod(32);//generates however many
      }
      Velocity.X = -5f;
      Scale = 2f;
    }
    public bool Update(bool TimeStopping)
    {
      if (!TimeStopping)
      {
        Position += Velocity;
      }
      if (shrinking)
      {
        Scale = scale * .5f;
        if (Scale < 0.2f) return true;
      }
      if (!TimeStopping && Animations.gameMenu != GameMenu.Paused)
      {
        // Half a frame per update shows each of the 15 frames twice, a 30-update loop. The
        // animation holds during a time stop or a pause, while movement holds only for a time
        // stop.
        Frame += .5f;
        if (Frame >= Animation.Length) Frame = 0;
      }
      return false;
    }
    public void Draw(SpriteBatch sb, Vector2 Offset)
    {
      // The origin is given in texture pixels, (16,16) for a 32-pixel frame, so the frame is
      // scaled and rotated about its centre.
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
    /// generates the stunning rod sprite 
    /// </summary>
    /// <param name="size">integer, size</param>
    public Texture2D[] GenerateStunRod(int size)
    {
      // Always 15 frames. Ycolumns keeps each column's spark offset from the middle row, carried
      // from an even frame into the next odd one.
      Texture2D[] textures = new Texture2D[15];
      int[] Ycolumns = new int[size];//we need to remember where the sine wave was, since it moves

      for (int h = 0; h < textures.Length; h++)
      {
        //generating the blue backing
        float circleSize = size / 4;

        Texture2D texture = new Texture2D(graphics, size, size);

        Color[] colorData = new Color[texture.Width * texture.Height];

        Color c = new Color(.6f, .6f, 1f);

        // End caps: circleSize is size/4 by integer division, 8 for size 32. Each j from −4 to 0
        // marks an edge column on mirrored rows 16 + j and 16 − j: j = −4 gives column 3 on rows
        // 12 and 20, and j = 0 gives column 1 on row 16.
        for (int j = -(int)(circleSize / 2); j <= 0; j++)
        {
          //filled circle algorithm b^2=y^2+x^2
          //which also makes it into a pill
          float a = (float)Math.Pow(circleSize / 2, 2) - (float)Math.Pow(j, 2);
          int x = (int)Math.Sqrt(a) / 2;
          x = (int)(circleSize / 4 - x + 1);
          colorData[x + (j + size / 2) * texture.Width] = c;
          colorData[x + ((size / 2) - j) * texture.Width] = c;

          //anti-alias
          for (int i = size / 2 + j + 1; i < size / 2 - j - 1; i++)
          {
            float a1 = 1 - Math.Abs((size / 2) - i) / (float)(circleSize / 2);
            colorData[x + i * texture.Width] = new Color(c.R / 255f, c.G / 255f, c.B / 255f, a1);
          }
          x = (int)Math.Sqrt(Math.Pow(circleSize / 2, 2) - Math.Pow(j, 2)) / 2;
          x = (int)(size - (circleSize / 4 - x + 1))-1;//-1 because fence-post problem
          colorData[x + (j + size / 2) * texture.Width] = c;
          colorData[x + ((size / 2) - j) * texture.Width] = c;
          
          //anti-alias
          for (int i = size / 2 + j + 1; i < size / 2 - j - 1; i++)
          {
            float a1 = 1 - Math.Abs((size / 2) - i) / (float)(circleSize / 2);
            colorData[x + i * texture.Width] = new Color(c.R / 255f, c.G / 255f, c.B / 255f, a1);
          }
        }

        //fill in the fat line
        for (int x = (int)(circleSize / 4); x < size - circleSize / 4; x++)
        {
          Vector3 y3 = new Vector3(size / 2 + circleSize / 2 - 2, size / 2 - circleSize / 2 + 1, 0);
          colorData[x + (int)y3.X * texture.Width] = c;
          colorData[x + (int)(y3.X - 1) * texture.Width] = new Color(c.R / 255f, c.G / 255f, c.B / 255f, .5f);
          colorData[x + (int)(y3.X + 1) * texture.Width] = new Color(c.R / 255f, c.G / 255f, c.B / 255f, .5f);

          colorData[x + (int)y3.Y * texture.Width] = c;
          colorData[x + (int)(y3.Y - 1) * texture.Width] = new Color(c.R / 255f, c.G / 255f, c.B / 255f, .5f);
          colorData[x + (int)(y3.Y + 1) * texture.Width] = new Color(c.R / 255f, c.G / 255f, c.B / 255f, .5f);
          //anti-alias and gradient
          for (int i = (int)y3.Y + 2; i <= (int)y3.X - 2; i++)
          {
            float a1 = 1 - Math.Abs((size / 2) - i) / (float)(circleSize / 2);
            colorData[x + i * texture.Width] = new Color(c.R / 255f, c.G / 255f, c.B / 255f, a1);
          }
        }

        float speed = 1f;//speed of the spark, variable random
        int dir = 1;//the column of pixels on the way up/down

        // Even frames start a new spark path; odd frames redraw the path left by the frame before.
        if (h % 2 == 0)//2n+1 entry
          Ycolumns = new int[size];

        bool upDown = true;//important for half of the beginning to simulate a wave
        int prevYColumn = 0;//previous Y column
        for (float j = 0; j < size - 1; j += speed)
        {
          if (h % 2 == 0)//2n+1 entry
          {
            // One step in ten reverses the walk, picks a speed from 0.50 to 1.49 and may toggle
            // upDown. Odd frames keep speed 1 and leave upDown true.
            if (random.Next(0, 10) == 0)
            {
              dir = -dir;
              if (Ycolumns[(int)j] > circleSize/2 || Ycolumns[(int)j] < -circleSize/2) upDown = !upDown;//going up ==? [0] is above, going down  ==? [0] is below
              speed = random.Next(50, 150) / 100f;
            }
            Ycolumns[(int)j] = prevYColumn + dir;
            // Clamped to ±14 for size 32, which keeps the centre row within 2 to 30 so its up and
            // down neighbours stay inside the texture.
            if (Ycolumns[(int)j] >= size / 2 - 1) Ycolumns[(int)j] = size / 2 - 2;
            else if (Ycolumns[(int)j] <= -size / 2 + 1) Ycolumns[(int)j] = -size / 2 + 2;
            prevYColumn = Ycolumns[(int)j];
          }

          // With upDown false the spark is drawn only onto fully transparent pixels. A neighbour
          // gets colour c if it is transparent or, while upDown is true, if it is not already
          // white; && binds tighter than ||.
          if (upDown || colorData[(int)j + (Ycolumns[(int)j] + size / 2) * texture.Width] == new Color())
          {
            colorData[(int)j + (Ycolumns[(int)j] + size / 2) * texture.Width] = Color.White;//center
            if (upDown && colorData[(int)(j - 1) + (Ycolumns[(int)j] + size / 2) * texture.Width] != Color.White || colorData[(int)(j - 1) + (Ycolumns[(int)j] + size / 2) * texture.Width] == new Color())//one of 8 adjacents
              colorData[(int)(j - 1) + (Ycolumns[(int)j] + size / 2) * texture.Width] = c;//left
            if (upDown && colorData[(int)(j + 1) + (Ycolumns[(int)j] + size / 2) * texture.Width] != Color.White || colorData[(int)(j + 1) + (Ycolumns[(int)j] + size / 2) * texture.Width] == new Color())//one of 8 adjacents
              colorData[(int)(j + 1) + (Ycolumns[(int)j] + size / 2) * texture.Width] = c;//right
            if (upDown && colorData[(int)(j) + (Ycolumns[(int)j] + 1 + size / 2) * texture.Width] != Color.White || colorData[(int)(j) + (Ycolumns[(int)j] + 1 + size / 2) * texture.Width] == new Color())//one of 8 adjacents
              colorData[(int)(j) + (Ycolumns[(int)j] + 1 + size / 2) * texture.Width] = c;//up
            if (upDown && colorData[(int)(j) + (Ycolumns[(int)j] - 1 + size / 2) * texture.Width] != Color.White || colorData[(int)(j) + (Ycolumns[(int)j] - 1 + size / 2) * texture.Width] == new Color())//one of 8 adjacents
              colorData[(int)(j) + (Ycolumns[(int)j] - 1 + size / 2) * texture.Width] = c;//down
          }
          // Negating the offset draws the mirrored point on the other side of the middle row. The
          // next odd frame reads the negated value and flips it back.
          Ycolumns[(int)j] = -Ycolumns[(int)j];//flip sign

          if (upDown || colorData[(int)j + (Ycolumns[(int)j] + size / 2) * texture.Width] == new Color())
          {
            colorData[(int)j + (Ycolumns[(int)j] + size / 2) * texture.Width] = Color.White;//center
            if (upDown && colorData[(int)(j - 1) + (Ycolumns[(int)j] + size / 2) * texture.Width] != Color.White || colorData[(int)(j - 1) + (Ycolumns[(int)j] + size / 2) * texture.Width] == new Color())//one of 8 adjacents
              colorData[(int)(j - 1) + (Ycolumns[(int)j] + size / 2) * texture.Width] = c;//left
            if (upDown && colorData[(int)(j + 1) + (Ycolumns[(int)j] + size / 2) * texture.Width] != Color.White || colorData[(int)(j + 1) + (Ycolumns[(int)j] + size / 2) * texture.Width] == new Color())//one of 8 adjacents
              colorData[(int)(j + 1) + (Ycolumns[(int)j] + size / 2) * texture.Width] = c;//right
            if (upDown && colorData[(int)(j) + (Ycolumns[(int)j] + 1 + size / 2) * texture.Width] != Color.White || colorData[(int)(j) + (Ycolumns[(int)j] + 1 + size / 2) * texture.Width] == new Color())//one of 8 adjacents
              colorData[(int)(j) + (Ycolumns[(int)j] + 1 + size / 2) * texture.Width] = c;//up
            if (upDown && colorData[(int)(j) + (Ycolumns[(int)j] - 1 + size / 2) * texture.Width] != Color.White || colorData[(int)(j) + (Ycolumns[(int)j] - 1 + size / 2) * texture.Width] == new Color())//one of 8 adjacents
              colorData[(int)(j) + (Ycolumns[(int)j] - 1 + size / 2) * texture.Width] = c;//down
          }
        }

        texture.SetData(colorData);
        textures[h] = texture;
      }
      return textures;
    }
  }
}
