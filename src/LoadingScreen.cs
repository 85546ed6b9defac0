/*
 * Holds the animated state of a loading screen and draws one of four help images. Update cycles
 * the help image every 241 calls, ages and discards trail sprites, and moves eight coloured balls
 * with random speed changes, adding trail sprites behind them every other call. Draw shows only
 * the current help image; the balls and trails are kept but not drawn by it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Catch_A_Cold
{
    class LoadingScreen
    {
        public LoadingScreen(GraphicsDevice graphics, ContentManager Content)
        {
            this.graphics = graphics;
            r = new Random(Environment.TickCount);
            // A separate unseeded Random picks the first help image, 0 to 3, since Next excludes
            // its upper bound.
            HelpScreen = new Random().Next(0, 4);
            this.Texture = Content.Load<Texture2D>("Ball");
            this.effect = Content.Load<Effect>("Particle");
            for (int i = 0; i < Balls.Length; i++)
            {
                // Each colour channel is 158 to 254 out of 255, keeping the balls light; angles
                // step by a quarter turn, so they repeat after four and pairs of balls share a
                // starting angle.
                Balls[i] = new Ball(0.8f, i * (float)Math.PI / 2.0f, 5.0f, new Color(r.Next(158, 255) / 255.0f, r.Next(158, 255) / 255.0f, r.Next(158, 255) / 255.0f), Texture, effect);
            }
        }
        GraphicsDevice graphics;
        Texture2D Texture;
        Random r;
        Effect effect;
        Ball[] Balls = new Ball[8];
        List<Ball> BallShadows = new List<Ball>();
        float depth;
        int HelpScreen, frame, add = 0;

        public void Update()
        {
            frame++;
            if (frame > 60 * 4)
            {
                frame = 0;
                HelpScreen++;
                if (HelpScreen > 3)
                    HelpScreen = 0;
            }
            List<Ball> removalOrder = new List<Ball>();
            int j = 0;
            // Expired trail sprites are gathered first and removed afterwards, because removing
            // from a List inside its own foreach throws.
            foreach (Ball ball in BallShadows)
            {
                ball.Life += 1;
                if (ball.Life > ball.MaxLife)
                {
                    removalOrder.Add(ball);
                    j++;
                }
            }
            foreach (Ball ball in removalOrder)
            {
                BallShadows.Remove(ball);
            }
            for (int i = 0; i < Balls.Length; i++)
            {
                // While below seven times BallSize, Speed grows by 0, 1/6000 or 2/6000 times
                // Direction per call; Direction flips with a chance of 1 in 11, so the spin
                // wanders both ways.
                if (Balls[i].Speed < Balls[i].BallSize * 7.0f)
                    Balls[i].Speed += r.Next(0, 3) / 6000.0f * Balls[i].Direction;
                Balls[i].Angle += Balls[i].Speed * (r.Next(0, 100)) / 100.0f;
                int rand = r.Next(0, 11);
                if (rand == 1)
                {
                    Balls[i].Direction *= -1.0f;
                }
                Balls[i].Position = new Vector3(Balls[i].Position.X, Balls[i].Position.Y, Balls[i].Position.Z + 0.035f);
                float length = 0;
                // Trail sprites go at steps 1, 41, 81 and so on below length, each placed
                // j2/length of the way from Position back toward PrevPosition; at the minimum
                // length 2 a single sprite sits halfway.
                length = Math.Abs(Balls[i].Speed / Balls[i].BallSize);
                if (length < 2)
                    length = 2;
                if (add == 0)
                {
                    for (int j2 = 1; j2 < length; j2 += 40)
                    {
                        BallShadows.Add(new Ball(Balls[i].Position - (Balls[i].Position - Balls[i].PrevPosition) / length * j2, Balls[i].color, Texture, effect));
                    }
                }
            }
            // add alternates 0 and 1, so trails are added on every second call.
            add++;
            if (add > 1)
                add = 0;
            depth += 0.035f;
        }

        public void Draw(SpriteBatch sb, ContentManager Content, Viewport view)
        {
            // ContentManager caches assets by name, so loading here each frame returns the already
            // loaded texture; the image is anchored to the bottom-left of the title-safe area.
            Texture2D helpTexture = Content.Load<Texture2D>("LoadingHelpScreen" + HelpScreen);
            sb.Draw(helpTexture, new Vector2(view.TitleSafeArea.X, view.TitleSafeArea.Y + view.TitleSafeArea.Height - helpTexture.Height), Color.White);
        }
    }
}
