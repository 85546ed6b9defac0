/*
 * Moves a single hoop on a random walk and counts down to the next spawn, all in static state.
 * Spawn is called once per update. It jitters Acceleration by an amount set by the current
 * single-player level, clamps acceleration and velocity, bounces off vertical bounds, then moves
 * Position. It returns true once every SpawnTime calls.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace Catch_A_Cold
{
    class Hoops
    {
        public static int SpawnTime = 300;
        public static int CurrentTime = SpawnTime;
        public static Vector2 Acceleration, Velocity, Position;

        public static bool Spawn(float ymin, float ymax)
        {
            Random random = new Random();
            float sFactor = 0f;
            if (Animations.SinglePlayerLevel == SinglePlayerLevel.I)
                sFactor = 0.5f;
            else if (Animations.SinglePlayerLevel == SinglePlayerLevel.II)
                sFactor = 0.75f;
            else if (Animations.SinglePlayerLevel == SinglePlayerLevel.III)
                sFactor = 0.75f;

            Acceleration += new Vector2(random.Next((int)(-sFactor * 100), (int)(sFactor * 100f + 1) ) / 100f, random.Next((int)(-sFactor * 100), (int)(sFactor * 100f + 1)) / 100f);
            if (Acceleration.Length() > 4)
                Acceleration = OddsNEnds.NormalizeWithoutNA(Acceleration) * 4;
            // Only the acceleration's vertical sign is flipped here, so the position is pulled
            // back gradually rather than the velocity reversing at once.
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
            if (Velocity.Length() > 17)
                Velocity = OddsNEnds.NormalizeWithoutNA(Velocity) * 17;
            Position += Velocity;
            CurrentTime--;
            // CurrentTime starts at SpawnTime, so the first true comes on the 300th call.
            if (CurrentTime == 0)
            {
                CurrentTime = SpawnTime;
                return true;
            }
            return false;
        }
    }
}
