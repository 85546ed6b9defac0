/*
 * Moves one shared point along a bounded random walk, advanced by one call to ReturnNewPosition
 * per step. Acceleration, Velocity and Position are static, so every caller drives and reads the
 * same state; each call adds random jitter to acceleration, bounces off the vertical limits and
 * moves the position.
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
    class TopSpeed
    {

        public static Vector2 Acceleration = Vector2.Zero;
        public static Vector2 Velocity = Vector2.Zero;
        public static Vector2 Position = Vector2.Zero;

        public static int TopSpeedTime = 300;
        public static int CurrentTime = TopSpeedTime;

        public static Vector2 ReturnNewPosition(float VelocMult, float ymin, float ymax)
        {
            Random random = new Random();
            float velocity = 0;
            // Jitter bound per component: 0.5 on level I, 0.75 on level II, 0.75 on level III but
            // 0.5 once VelocMult exceeds 4, and 0 otherwise; with 0.5 each component gets a random
            // step from -0.50 to 0.50 in hundredths.
            if (Animations.SinglePlayerLevel == SinglePlayerLevel.I)
                velocity = .5f;
            else if (Animations.SinglePlayerLevel == SinglePlayerLevel.II)
                velocity = .75f;
            else if (Animations.SinglePlayerLevel == SinglePlayerLevel.III)
            {
                velocity = .75f;
                if (VelocMult > 4f)
                    velocity = .5f;
            }
            
            Acceleration += new Vector2(random.Next((int)(-velocity * 100), (int)(velocity * 100) + 1) / 100f,
                                        random.Next((int)(-velocity * 100), (int)(velocity * 100) + 1) / 100f);
            // Acceleration is capped at length 4 and velocity at 17, keeping their direction.
            if (Acceleration.Length() > 4f)
                Acceleration = OddsNEnds.NormalizeWithoutNA(Acceleration) * 4f;

            // Outside the limits Position.Y is clamped and Acceleration.Y is turned back towards
            // the range; velocity keeps its sign, so the point may take a few steps to turn
            // around.
            if (Position.Y < ymin)
            {
                Position.Y = ymin;
                if (Acceleration.Y < 0)
                    Acceleration.Y *= -1;
            }
            else if (Position.Y > ymax)
            {
                Position.Y = ymax;
                if (Acceleration.Y > 0)
                    Acceleration.Y *= -1;
            }
            Velocity += Acceleration;
            if (Velocity.Length() > 17f)
                Velocity = OddsNEnds.NormalizeWithoutNA(Velocity) * 17f;

            Position += Velocity * VelocMult;

            return Position;
        }
    }
}
