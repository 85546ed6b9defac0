/*
 * Gives the same pickup behaviour as Switcher, but at Scale 2 and with an animation built in code
 * rather than loaded. GenerateVacuum paints 30 small frames of coloured dots on spokes whose
 * radius shrinks frame by frame, the inner ring wrapping back to the outside, and Update steps one
 * frame per call so the dots stream toward the centre. The frames live in a static array shared by
 * all instances, built once on the first construction with that instance's graphics device.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Catch_A_Cold
{
    class Vacuum : GameObject
    {
        protected int Frame;
        public static Texture2D[] Animation;

        public Vacuum(GraphicsDevice graphics, int Seed, ContentManager Content)
        {
            sound = Content.Load<SoundEffect>("SoundEffects\\PickUp_Vacuum");
            this.graphics = graphics;
            random = new Random(Seed);
            // Spin direction comes from the seeded Random, so equal seeds give equal direction and
            // starting angle.
            forward = random.Next(0, 2) == 1;
            // GenerateVacuum creates textures on graphics, which is why it follows the assignment
            // above.
            if (Animation == null)
                Animation = GenerateVacuum(16);
            Scale = 2.0f;
            Rotation = random.Next(0, 314) / 100.0f;
            
        }

        public Rectangle CollideRect
        {
            get
            {
                return new Rectangle((int)Position.X, (int)Position.Y, (int)(Texture.Width * Scale), (int)(Texture.Height * Scale));
            }
        }

        public bool Update(bool TimeStopping)
        {
            if (!TimeStopping)
            {
                Position += Velocity;
                Velocity *= 0.9f;
                if (forward)
                {
                    Rotation += 0.006f;
                }
                else
                {
                    Rotation -= 0.006f;
                }
            }
            if (shrinking)
            {
                Scale = scale * 0.5f;
                if (Scale < 0.2f)
                    return true;
            }
            if (!Frozen && !TimeStopping || Animations.gameMenu == GameMenu.Paused)
            {
                Frame++;
                if (Frame >= Animation.Length)
                    Frame = 0;
            }
            return false;
        }

        public Texture2D Texture
        {
            get
            {
                return Animation[Frame];
            }
        }

        public void Draw(SpriteBatch sb, Vector2 Offset)
        {
            sb.Draw(Texture, new Rectangle((int)(Position.X - Offset.X), (int)(Position.Y - Offset.Y), (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)), null, Color.White, Rotation, new Vector2((Texture.Width / 2), (Texture.Height / 2)), SpriteEffects.None, 0);
        }

        public Texture2D[] GenerateVacuum(int size)
        {
            // Each frame is a separate size-by-size texture; pixels never written keep the default
            // Color, transparent black, so only the painted pixels show.
            Texture2D[] Anim = new Texture2D[30];
            for (int i = 0; i < Anim.Length; i++)
            {
                int k = i;
                Texture2D tex = new Texture2D(graphics, size, size);
                Color[] Col = new Color[tex.Width * tex.Height];
                Color back = new Color(100.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f, 1.0f);
                Color front = new Color(1.0f, 1.0f, 100.0f / 255.0f, 1.0f);
                // size / 20 is integer division; for size 16 it is 0, so this loop is skipped and
                // only the dots below are painted.
                for (float Distance = 1.0f; Distance < size / 20; Distance += 0.01f)
                {
                    for (float x = -Distance; x < Distance; x++)
                    {
                        int y = (int)Math.Sqrt(Math.Pow((double)Distance, 2) - Math.Pow((double)x, 2));
                        Col[(int)x + (size / 2)+ (y + (size / 2)) * tex.Width] = new Color((back.R + front.R) / 255.0f, (back.G + front.G) / 255.0f, (back.B + front.B) / 255.0f, 1.0f);
                        Col[(int)x + (size / 2) + (-y + (size / 2)) * tex.Width] = new Color((back.R + front.R) / 255.0f, (back.G + front.G) / 255.0f, (back.B + front.B) / 255.0f, 1.0f);
                    }
                }
                // tp steps 0, 40, ..., 320 degrees, giving nine spokes, each with an outer dot in
                // back colour and an inner dot in front colour.
                for (int tp = 0; tp < 360;tp+=40)
                {
                    // With size 16 the outer radius falls from 6 at k = 0 to 0 at k = 29: 6 * (1 -
                    // k / 30), truncated.
                    int radius = (int)((size / 2 - 2) * (1 - (k / (float)Anim.Length)));
                    // The inner dot sits size/4 pixels inside the outer one; when that would pass
                    // the centre it is moved out by size/2 - 2. At k = 15 the outer radius is 3,
                    // radius2 is -1 and becomes 5, so the inner ring reappears near the edge.
                    int radius2 = radius - (size / 4);
                    if (radius2 < 0)
                        radius2 += (size / 2 - 2);
                    // Cos and sin are truncated toward zero, so dots snap to whole pixels; the
                    // 40-degree spoke at radius 6 lands at (4, 3) from the centre.
                    int x = (int)(Math.Cos((tp * Math.PI) / 180.0) * radius);
                    int y = (int)(Math.Sin((tp * Math.PI) / 180.0) * radius);
                    // Each dot is a plus shape of five pixels, which needs radius + 1 to stay
                    // inside the frame; the centre 8 plus the largest radius 6 plus 1 is the edge
                    // pixel at 15.
                    Col[x + (size / 2) + (y + (size / 2)) * tex.Width] = back;
                    // The neighbours are rebuilt from back's bytes, giving the same opaque colour
                    // as the centre pixel.
                    Col[x + 1 + (size / 2) + (y + (size / 2)) * tex.Width] = new Color(back.R / 255.0f, back.G / 255.0f, back.B / 255.0f, 1.0f);
                    Col[x - 1 + (size / 2) + (y + (size / 2)) * tex.Width] = new Color(back.R / 255.0f, back.G / 255.0f, back.B / 255.0f, 1.0f);
                    Col[x + (size / 2) + (y + 1 + (size / 2)) * tex.Width] = new Color(back.R / 255.0f, back.G / 255.0f, back.B / 255.0f, 1.0f);
                    Col[x + (size / 2) + (y - 1 + (size / 2)) * tex.Width] = new Color(back.R / 255.0f, back.G / 255.0f, back.B / 255.0f, 1.0f);
                    x = (int)(Math.Cos((tp * Math.PI) / 180.0) * radius2);
                    y = (int)(Math.Sin((tp * Math.PI) / 180.0) * radius2);
                    Col[x + (size / 2) + (y + (size / 2)) * tex.Width] = front;
                    Col[x + 1 + (size / 2) + (y + (size / 2)) * tex.Width] = new Color(front.R / 255.0f, front.G / 255.0f, front.B / 255.0f, 1.0f);
                    Col[x - 1 + (size / 2) + (y + (size / 2)) * tex.Width] = new Color(front.R / 255.0f, front.G / 255.0f, front.B / 255.0f, 1.0f);
                    Col[x + (size / 2) + (y + 1 + (size / 2)) * tex.Width] = new Color(front.R / 255.0f, front.G / 255.0f, front.B / 255.0f, 1.0f);
                    Col[x + (size / 2) + (y - 1 + (size / 2)) * tex.Width] = new Color(front.R / 255.0f, front.G / 255.0f, front.B / 255.0f, 1.0f);
                }
                // SetData copies the whole array into the texture once every dot of this frame is
                // painted.
                tex.SetData(Col);
                Anim[i] = tex;
            }
            return Anim;
        }
    }
}
