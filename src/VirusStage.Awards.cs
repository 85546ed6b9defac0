/*
 * Grants a named award to a player, adding its definition from an embedded text resource the first
 * time the player gets it, and setting NewAwards when the award is newly achieved.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Catch_A_Cold
{
    public partial class VirusStage : DrawableGameComponent
    {
        public Player Awarded(Player playerData, string key)
        {
            bool found = false;
            int i = 0;
            // After the loop, i is the matching index if found, or Awards.Count if not, which is
            // the index the award added below receives.
            for (i = 0; i < playerData.Awards.Count; i++)
            {
                if (playerData.Awards[i].Title == key)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                // The resource holds one award per line as title;description; blank lines are
                // skipped and only the first line whose title equals key is added.
                System.IO.StreamReader awardReader = new System.IO.StreamReader(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("CatchACold.Awards.txt"));
                string awardData;
                string[] awardDataItems;
                while ((awardData = awardReader.ReadLine()) != null)
                {
                    if (awardData != "")
                    {
                        awardDataItems = awardData.Split(';');
                        if (awardDataItems[0] == key)
                        {
                            Award newAward = new Award();
                            newAward.Title = awardDataItems[0];
                            newAward.Description = awardDataItems[1];
                            playerData.Awards.Add(newAward);
                            break;
                        }
                    }
                }
                awardReader.Close();
            }
            // NewAwards is set only when the award was not achieved before, so granting an award a
            // second time sets nothing new.
            if (!playerData.Awards[i].Achieved)
            {
                NewAwards = true;
            }
            playerData.Awards[i].Achieved = true;
            return playerData;
        }

        public delegate void CompletedStage(Player[] player);
    }
}
