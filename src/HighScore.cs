/*
 * HighScore pairs a score with the name of the player who set it. Player groups one player's
 * record entries, running counters, unlock counters and award list. Its constructor zeroes every
 * counter and builds the award list from an embedded text resource, one award per non-blank line.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Catch_A_Cold
{
    public class HighScore
    {
        public int Score;
        public string Player;
    }

    public struct Player
    {
        public HighScore RBCCollected, Deaths, SecondsStunned, PowerUpsUsed, DNACollected, SurvivalStreak, TopSpeed;
        public int SecondsPlayed, DistanceTravelled, Wins, Flashed;
        public List<Award> Awards;
        public int TopSpeedUnlocked, SizeMattersUnlocked, BlindUnlocked, ShooterUnlocked;

        public Player(Random random, GraphicsDevice graphics)
        {
            this.RBCCollected = new HighScore();
            this.Deaths = new HighScore();
            this.SecondsStunned = new HighScore();
            this.PowerUpsUsed = new HighScore();
            this.DNACollected = new HighScore();
            this.SurvivalStreak = new HighScore();
            this.TopSpeed = new HighScore();
            this.TopSpeedUnlocked = 0;
            this.SizeMattersUnlocked = 0;
            this.BlindUnlocked = 0;
            this.ShooterUnlocked = 0;

            this.DistanceTravelled = 0;
            this.Wins = 0;
            this.Flashed = 0;
            this.SecondsPlayed = 0;
            Awards = new List<Award>();
            // The resource must be embedded under exactly this name, or no stream is returned and
            // the reader cannot be built.
            System.IO.StreamReader readAwardsStreamReader = new System.IO.StreamReader(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("CatchACold.Awards.txt"));
            string name; string[] Split;
            while ((name = readAwardsStreamReader.ReadLine()) != null)
            {
                if (name != "")
                {
                    // Each line is read as "title;description". A line without ';' throws when
                    // Split[1] is read, and any text after a second ';' is ignored. Example:
                    // "Speedster;Reach top speed" gives Title "Speedster" and Description "Reach
                    // top speed".
                    Split = name.Split(';');
                    Award a = new Award();
                    a.Title = Split[0];
                    a.Description = Split[1];
                    Awards.Add(a);
                }
            }
            readAwardsStreamReader.Close();
        }
    }
}
