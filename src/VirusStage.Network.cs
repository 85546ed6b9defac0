/*
 * Places collectibles just past the right edge of the screen ahead of a player, and parses text
 * packets that copy spawns, pickups and player stats between networked players. Each Load method
 * adds its item to a shared list and, when the game type is XboxLiveHost, appends a
 * "^Tag*field*...*ID" record to NetworkData. ReadNetworkData splits incoming packets on '^' into
 * records and on '*' into fields, rebuilding spawned items with the sender's IDs so that later
 * "P*Tag*ID" pickup records can find them by ID. Player records index Player by the caller's ID,
 * and Offset and Rotation records pass through SmoothOffset and SmoothRotation so the remote
 * player is blended toward the reported state rather than moved at once.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;

namespace Catch_A_Cold
{
    /// <summary>
    /// Represents the local portion of the Virus stage.
    /// </summary>
    public partial class VirusStage : DrawableGameComponent
    {
        /// <summary>
        /// Load an RBC with a random position off screen.
        /// </summary>
        private void LoadRBC(GeneratedVirus You)
        {
            // The viewport's title-safe area sets both the spawn distance ahead of the player and
            // the vertical band the item may use.
            Viewport viewport = Game.GraphicsDevice.Viewport;
            // The item gets its ID at construction, and that ID goes into the host record so
            // clients can later match pickups to their own copy.
            RedBloodCell rbc = new RedBloodCell(Game.GraphicsDevice, random.Next(), Game.Content);
            // X is the player's offset plus 1.5 safe-area widths, which is off screen to the
            // right. For example, Offset.X 1000 and width 1152 give 2728. Y is drawn from the band
            // between the background's top strip and its mirror at the bottom, inset by the item's
            // height. With safe Y 36, height 648, top height 60 and item height 40, the band runs
            // from 136 up to 583, because the upper bound of Random.Next is exclusive. If the band
            // is inverted, Random.Next throws ArgumentOutOfRangeException.
            rbc.Position = new Vector2
            (
                ((You.Offset.X) + (viewport.TitleSafeArea.Width * 1.5f)),
                random.Next
                (
                    viewport.TitleSafeArea.Y + background.Top.Height + rbc.CollideRect.Height,
                    viewport.TitleSafeArea.Y + viewport.TitleSafeArea.Height -
                    (background.Top.Height + rbc.CollideRect.Height)
                )
            );
            // The item is added locally on every machine. Only the host also appends a record, and
            // each record starts with '^' so that several can build up in NetworkData and later
            // split apart cleanly.
            RBC.Add(rbc);
            if (Animations.GameType == GameType.XboxLiveHost)
                NetworkData += "^RBC*" + rbc.Position.X + "*" + rbc.Position.Y + "*" + rbc.ID;
        }

        /// <summary>
        /// Load an AminoAcid with a random position off screen.
        /// </summary>
        private void LoadAminoAcid(GeneratedVirus You)
        {
            // Uses the same placement as LoadRBC. Its "AminoAcid" record matches the AminoAcid
            // spawn branch in ReadNetworkData, with ID as the fourth field.
            Viewport viewport = Game.GraphicsDevice.Viewport;
            AminoAcid amino = new AminoAcid(Game.GraphicsDevice, random.Next(), Game.Content);
            amino.Position = new Vector2
            (
                ((You.Offset.X) + (viewport.TitleSafeArea.Width * 1.5f)),
                random.Next
                (
                    viewport.TitleSafeArea.Y + background.Top.Height + amino.CollideRect.Height,
                    viewport.TitleSafeArea.Y + viewport.TitleSafeArea.Height -
                    (background.Top.Height + amino.CollideRect.Height)
                )
            );
            AminoAcids.Add(amino);
            if (Animations.GameType == GameType.XboxLiveHost)
                NetworkData += "^AminoAcid*" + amino.Position.X + "*" + amino.Position.Y + "*" + amino.ID;
        }
        /// <summary>
        /// Spawns a Vacuum with the same off-screen placement and band as LoadRBC. The host record
        /// is "^Vacuum*x*y*ID".
        /// </summary>
        private void LoadVacuum(GeneratedVirus You)
        {
            Viewport viewport = Game.GraphicsDevice.Viewport;
            Vacuum vacuum = new Vacuum(Game.GraphicsDevice, random.Next(), Game.Content);
            vacuum.Position = new Vector2
            (
                ((You.Offset.X) + (viewport.TitleSafeArea.Width * 1.5f)),
                random.Next
                (
                    viewport.TitleSafeArea.Y + background.Top.Height + vacuum.CollideRect.Height,
                    viewport.TitleSafeArea.Y + viewport.TitleSafeArea.Height -
                    (background.Top.Height + vacuum.CollideRect.Height)
                )
            );
            Vacuums.Add(vacuum);
            if (Animations.GameType == GameType.XboxLiveHost)
                NetworkData += "^Vacuum*" + vacuum.Position.X + "*" + vacuum.Position.Y + "*" + vacuum.ID;
        }
        /// <summary>
        /// Spawns a TimeStopper ahead of the player in the safe band. On the host it appends
        /// "^TimeStopper*x*y*ID" for clients to rebuild.
        /// </summary>
        private void LoadTimeStopper(GeneratedVirus You)
        {
            Viewport viewport = Game.GraphicsDevice.Viewport;
            TimeStopper time = new TimeStopper(Game.GraphicsDevice, random.Next(), Game.Content);
            time.Position = new Vector2
            (
                ((You.Offset.X) + (viewport.TitleSafeArea.Width * 1.5f)),
                random.Next
                (
                    viewport.TitleSafeArea.Y + background.Top.Height + time.CollideRect.Height,
                    viewport.TitleSafeArea.Y + viewport.TitleSafeArea.Height -
                    (background.Top.Height + time.CollideRect.Height)
                )
            );
            TimeStoppers.Add(time);
            if (Animations.GameType == GameType.XboxLiveHost)
                NetworkData += "^TimeStopper*" + time.Position.X + "*" + time.Position.Y + "*" + time.ID;
        }
        /// <summary>
        /// Spawns a Switcher ahead of the player. Its record is read by the Switcher spawn branch,
        /// which reuses the sent ID.
        /// </summary>
        private void LoadSwitcher(GeneratedVirus You)
        {
            Viewport viewport = Game.GraphicsDevice.Viewport;
            Switcher swi = new Switcher(Game.GraphicsDevice, random.Next(), Game.Content);
            swi.Position = new Vector2
            (
                ((You.Offset.X) + (viewport.TitleSafeArea.Width * 1.5f)),
                random.Next
                (
                    viewport.TitleSafeArea.Y + background.Top.Height + swi.CollideRect.Height,
                    viewport.TitleSafeArea.Y + viewport.TitleSafeArea.Height -
                    (background.Top.Height + swi.CollideRect.Height)
                )
            );
            Switchers.Add(swi);
            if (Animations.GameType == GameType.XboxLiveHost)
                NetworkData += "^Switcher*" + swi.Position.X + "*" + swi.Position.Y + "*" + swi.ID;
        }
        /// <summary>
        /// Spawns a FastTurn ahead of the player with the same placement rules. The host record
        /// carries its position and ID.
        /// </summary>
        private void LoadFastTurn(GeneratedVirus You)
        {
            Viewport viewport = Game.GraphicsDevice.Viewport;
            FastTurn fast = new FastTurn(Game.GraphicsDevice, random.Next(), Game.Content);
            fast.Position = new Vector2
            (
                ((You.Offset.X) + (viewport.TitleSafeArea.Width * 1.5f)),
                random.Next
                (
                    viewport.TitleSafeArea.Y + background.Top.Height + fast.CollideRect.Height,
                    viewport.TitleSafeArea.Y + viewport.TitleSafeArea.Height -
                    (background.Top.Height + fast.CollideRect.Height)
                )
            );
            FastTurns.Add(fast);
            if (Animations.GameType == GameType.XboxLiveHost)
                NetworkData += "^FastTurn*" + fast.Position.X + "*" + fast.Position.Y + "*" + fast.ID;
        }
        /// <summary>
        /// Spawns a Trinity ahead of the player. The host sends "^Trinity*x*y*ID" so pickups can
        /// later be matched by ID on every machine.
        /// </summary>
        private void LoadTrinity(GeneratedVirus You)
        {
            Viewport viewport = Game.GraphicsDevice.Viewport;
            Trinity trinity = new Trinity(Game.GraphicsDevice, random.Next(), Game.Content);
            trinity.Position = new Vector2
            (
                ((You.Offset.X) + (viewport.TitleSafeArea.Width * 1.5f)),
                random.Next
                (
                    viewport.TitleSafeArea.Y + background.Top.Height + trinity.CollideRect.Height,
                    viewport.TitleSafeArea.Y + viewport.TitleSafeArea.Height -
                    (background.Top.Height + trinity.CollideRect.Height)
                )
            );
            Trinities.Add(trinity);
            if (Animations.GameType == GameType.XboxLiveHost)
                NetworkData += "^Trinity*" + trinity.Position.X + "*" + trinity.Position.Y + "*" + trinity.ID;
        }
        /// <summary>
        /// Spawns a StunRod ahead of the player in the safe band. The host record has the same
        /// layout as the other single-item records.
        /// </summary>
        private void LoadStunRod(GeneratedVirus You)
        {
            Viewport viewport = Game.GraphicsDevice.Viewport;
            StunRod stun = new StunRod(Game.GraphicsDevice, random.Next(), Game.Content);
            stun.Position = new Vector2
            (
                ((You.Offset.X) + (viewport.TitleSafeArea.Width * 1.5f)),
                random.Next
                (
                    viewport.TitleSafeArea.Y + background.Top.Height + stun.CollideRect.Height,
                    viewport.TitleSafeArea.Y + viewport.TitleSafeArea.Height -
                    (background.Top.Height + stun.CollideRect.Height)
                )
            );
            StunRods.Add(stun);
            if (Animations.GameType == GameType.XboxLiveHost)
                NetworkData += "^StunRod*" + stun.Position.X + "*" + stun.Position.Y + "*" + stun.ID;
        }
        /// <summary>
        /// Spawns a FlashMine. Its position is worked out before the object exists, because the
        /// constructor needs to know whether the mine is reflected.
        /// </summary>
        private void LoadFlashMine(GeneratedVirus You)
        {
            Viewport viewport = Game.GraphicsDevice.Viewport;
            // With no object yet, there is no CollideRect, so a fixed 32-pixel inset is used where
            // the other Load methods use the item's height.
            Vector2 flashPos = new Vector2
            (
                ((You.Offset.X) + (viewport.TitleSafeArea.Width * 1.5f)),
                random.Next
                (
                    viewport.TitleSafeArea.Y + background.Top.Height + 32,
                    viewport.TitleSafeArea.Y + viewport.TitleSafeArea.Height - (background.Top.Height + 32)
                )
            );
            // Reflect is true when the mine lies below the middle of the screen, meaning Y is
            // greater than half the safe-area height plus viewport.Y. For example, with height 648
            // and viewport.Y 0, Y 400 is past 324, so reflect is true.
            bool reflect = flashPos.Y > (viewport.TitleSafeArea.Height / 2) + viewport.Y;
            FlashMine flash = new FlashMine(Game.GraphicsDevice, random.Next(), reflect, Game.Content);
            flash.Position = flashPos;
            FlashMines.Add(flash);
            // The bool is written as text, which Convert.ToBoolean parses back in the FlashMine
            // spawn branch. This pushes the ID to the fifth field.
            if (Animations.GameType == GameType.XboxLiveHost)
                NetworkData += "^FlashMine*" + flash.Position.X + "*" + flash.Position.Y + "*" + reflect + "*" + flash.ID;
        }
        private void LoadSmallPlaqueBlob(GeneratedVirus You) { }
        private void LoadLargePlaqueBlob(GeneratedVirus You) { }

        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Reads a Network Packet Data.
        /// </summary>
        public void ReadNetworkData(string data, int ID)
        {
            // A packet that begins with '^' yields an empty first record. That record matches no
            // branch, so nothing happens for it.
            string[] Parameters = data.Split('^');
            for (int i = 0; i < Parameters.Length; i++)
            {
                // Param[0] is the record tag. For pickups it is "P", followed by the item tag in
                // Param[1] and its ID in Param[2].
                string[] Param = Parameters[i].Split('*');

                // Each record gets its own try, so one short or unparsable record is skipped
                // without dropping the rest of the packet.
                try
                {
                    //Player Died
                    if (Param[0].StartsWith("PlayerDied"))
                    {
                        // ID selects the sending player's slot in Player, and every
                        // player-targeted branch below uses that slot.
                        seGroundCollision.Play();
                        Player[ID].GameOver = true;
                    }

                    //Despawn Collectibles
                    else if (Param[0] == "P")
                    {
                        //RBC
                        if (Param[1].StartsWith("RBC"))
                        {
                            // The "P" test is exact equality, so tags that only begin with P, such
                            // as Position and PowersUsed, fall through to the spawn chain. A
                            // pickup marks every item with a matching ID as no longer collectible
                            // without removing it from the list. If no item matches, the player's
                            // stats still change.
                            foreach (RedBloodCell rbc in RBC)
                                if (rbc.ID == Convert.ToInt32(Param[2]))
                                    rbc.Collectible = false;

                            // The RBC total grows on every pickup, whatever the upgrade stage.
                            Player[ID].TotalRBCs++;

                            // Past stage 2, an RBC adds RedBloodCellBoost to speed. At stage 2 or
                            // below, it fills the attribute meter instead.
                            if (Player[ID].VirusUpgradeStage > 2)
                                Player[ID].Speed += RedBloodCellBoost;
                            else
                            {
                                //update the attribute progress bar
                                Player[ID].RBCMeter.Count += (100f / Player[ID].RequiredRBCs);
                                // Each RBC adds 100 divided by RequiredRBCs. With RequiredRBCs 4,
                                // each adds 25, and the fourth reaches 100, which resets the
                                // meter. Testing against 99 also completes the meter when float
                                // rounding leaves the sum just under 100, as with RequiredRBCs 3.
                                if (Player[ID].RBCMeter.Count >= 99f)
                                {
                                    Player[ID].RBCMeter.Count = 0f;
                                    // RBCCount holds 100 when the meter completes. Otherwise it
                                    // holds the meter value truncated to an int.
                                    Player[ID].RBCCount = 100;
                                }
                                else Player[ID].RBCCount = (int)Player[ID].RBCMeter.Count;
                            }
                        }

                        //WBC
                        else if (Param[1].StartsWith("WBC"))
                        {
                            // A WBC pickup freezes every matching cell in place and changes no
                            // player stat.
                            foreach (WhiteBloodCell wbc in WBC)
                                if (wbc.ID == Convert.ToInt32(Param[2]))
                                {
                                    wbc.Frozen = true;
                                    wbc.Velocity = Vector2.Zero;
                                }
                        }

                        //Trinity
                        else if (Param[1].StartsWith("Trinity"))
                        {
                            // Trinity adds power only from stage 2 on, because this test is >= 2,
                            // while the RBC branch switches at > 2.
                            foreach (Trinity t in Trinities)
                                if (t.ID == Convert.ToInt32(Param[2]))
                                    t.Collectible = false;

                            //post-virus power attr.
                            if (Player[ID].VirusUpgradeStage >= 2)
                            {
                                // Power and its meter rise by the same 5, which keeps them in
                                // step.
                                Player[ID].PowerMeter.Count += 5f;
                                Player[ID].Power += 5f;
                            }
                        }

                        //Vacuum
                        else if (Param[1].StartsWith("Vacuum"))
                        {
                            foreach (Vacuum v in Vacuums)
                                if (v.ID == Convert.ToInt32(Param[2]))
                                    v.Collectible = false;

                            // Vacuum, TimeStopper and FastTurn pickups each set their player flag
                            // and add PowerAddedFromPowers to both Power and the meter.
                            Player[ID].Vacuum = true;
                            Player[ID].PowerMeter.Count += PowerAddedFromPowers;
                            Player[ID].Power += PowerAddedFromPowers;
                        }

                        //TimeStopper
                        else if (Param[1].StartsWith("TimeStopper"))
                        {
                            // Same pattern as Vacuum: matching items stop being collectible, then
                            // the TimeStopper flag is set and power is added.
                            foreach (TimeStopper t in TimeStoppers)
                                if (t.ID == Convert.ToInt32(Param[2]))
                                    t.Collectible = false;

                            Player[ID].TimeStopper = true;
                            Player[ID].PowerMeter.Count += PowerAddedFromPowers;
                            Player[ID].Power += PowerAddedFromPowers;
                        }

                        //Switch
                        else if (Param[1].StartsWith("Switcher"))
                        {
                            // Switching is stage-wide state, not per player.
                            foreach (Switcher s in Switchers)
                                if (s.ID == Convert.ToInt32(Param[2]))
                                    s.Collectible = false;
                            // The timer starts only when no switch is running, so a second
                            // Switcher picked up during a switch does not extend it.
                            if (SwitchCount <= 0)
                            {
                                Switching = true;
                                SwitchCount = SwitchingTime;
                            }
                        }

                        //SpeedDrop
                        else if (Param[1].StartsWith("SpeedDrop"))
                        {
                            // Unlike the other pickups, the speed change happens inside the ID
                            // match. A SpeedDrop whose ID is not found changes nothing.
                            foreach (SpeedDrop s in SpeedDrops)
                            {
                                if (s.ID == Convert.ToInt32(Param[2]))
                                {
                                    s.Collectible = false;
                                    // Speed moves a quarter of the way toward the drop's
                                    // BoostAmount, plus 1.5. Speed 8 with boost 20 becomes 8 + 3 +
                                    // 1.5 = 12.5. Speed 20 with boost 8 becomes 20 − 3 + 1.5 =
                                    // 18.5. The player also takes the drop's rotation.
                                    Player[ID].Speed += (((s.BoostAmount - Player[ID].Speed) / 4) + 1.5f);
                                    Player[ID].Rotation = s.Rotation;
                                }
                            }
                        }

                        //FastTurn
                        else if (Param[1].StartsWith("FastTurn"))
                        {
                            // Matching FastTurns stop being collectible, and then the FastTurn
                            // flag and power bonus apply as for Vacuum.
                            foreach (FastTurn f in FastTurns)
                                if (f.ID == Convert.ToInt32(Param[2]))
                                    f.Collectible = false;

                            Player[ID].FastTurn = true;
                            Player[ID].PowerMeter.Count += PowerAddedFromPowers;
                            Player[ID].Power += PowerAddedFromPowers;
                        }

                        //StunRod
                        else if (Param[1].StartsWith("StunRod"))
                        {
                            // Matching StunRods stop being collectible, then the player is
                            // stunned.
                            foreach (StunRod s in StunRods)
                                if (s.ID == Convert.ToInt32(Param[2]))
                                    s.Collectible = false;

                            //Player "Stunned" gets TRUE
                            Player[ID].Stunned = true;
                            // A stun during a stun extends it. With 30 frames left and
                            // StunDuration 120, StunnedFrame becomes 150. Otherwise it starts
                            // fresh at StunDuration.
                            if (Player[ID].StunnedFrame > 0)
                                Player[ID].StunnedFrame += StunDuration;
                            else Player[ID].StunnedFrame = StunDuration;
                        }

                        //FlashMine
                        else if (Param[1].StartsWith("FlashMine"))
                        {
                            // Matching FlashMines stop being collectible, then the flash state is
                            // set on the player.
                            foreach (FlashMine f in FlashMines)
                                if (f.ID == Convert.ToInt32(Param[2]))
                                    f.Collectible = false;

                            //Player "Flashed" gets TRUE;
                            Player[ID].Flashed = true;
                            // Unlike stuns, a new flash does not stack: the frame count is reset
                            // to FlashDuration and the texture is cleared.
                            Player[ID].FlashTexture = null;
                            Player[ID].FlashFrame = FlashDuration;
                        }

                        //Amino Acids
                        else if (Param[1].StartsWith("AminoAcid"))
                        {
                            // Amino acid pickups raise the DNA total and add AminoAcidBoost to
                            // speed at every stage.
                            foreach (AminoAcid am in AminoAcids)
                                if (am.ID == Convert.ToInt32(Param[2]))
                                    am.Collectible = false;

                            Player[ID].TotalDNA++;
                            Player[ID].Speed += AminoAcidBoost;
                        }
                    }

                    //Spawn Collectibles
                    else
                    {
                        //RBC
                        if (Param[0].StartsWith("RBC"))
                        {
                            // Spawn records use the host's layout of x, y and ID. The sender's ID
                            // overwrites the locally built one so that later pickup records match
                            // this copy.
                            RedBloodCell rbc = new RedBloodCell(Game.GraphicsDevice, random.Next(), Game.Content);
                            rbc.Position = new Vector2(Convert.ToSingle(Param[1]), Convert.ToSingle(Param[2]));
                            rbc.ID = Convert.ToInt32(Param[3]);
                            RBC.Add(rbc);
                        }

                        //WBC
                        else if (Param[0].StartsWith("WBC"))
                        {
                            // WBC records are x*y*Param[3]*vx*vy*ID, with Param[3] passed to the
                            // constructor.
                            WhiteBloodCell wbc = new WhiteBloodCell(Game.GraphicsDevice, random.Next(), Convert.ToInt32(Param[3]), Game.Content);
                            wbc.Position = new Vector2(Convert.ToSingle(Param[1]), Convert.ToSingle(Param[2]));
                            // The animation is taken from StorageWBC at the cell's Waves minus 3,
                            // so Waves 3 uses index 0. An index outside StorageWBC throws, and the
                            // catch skips the record.
                            wbc.Animation = StorageWBC[wbc.Waves - 3].Animation;
                            wbc.Velocity = new Vector2(Convert.ToSingle(Param[4]), Convert.ToSingle(Param[5]));
                            wbc.ID = Convert.ToInt32(Param[6]);
                            WBC.Add(wbc);
                        }

                        //Trinity
                        else if (Param[0].StartsWith("Trinity"))
                        {
                            // Rebuilds a Trinity from x, y and ID. The random constructor argument
                            // is replaced by the sent ID right after.
                            Trinity trinity = new Trinity(Game.GraphicsDevice, random.Next(), Game.Content);
                            trinity.Position = new Vector2(Convert.ToSingle(Param[1]), Convert.ToSingle(Param[2]));
                            trinity.ID = Convert.ToInt32(Param[3]);
                            Trinities.Add(trinity);
                        }

                        //Vacuum
                        else if (Param[0].StartsWith("Vacuum"))
                        {
                            // Rebuilds a Vacuum at the sent position with the sender's ID.
                            Vacuum vacuum = new Vacuum(Game.GraphicsDevice, random.Next(), Game.Content);
                            vacuum.Position = new Vector2(Convert.ToSingle(Param[1]), Convert.ToSingle(Param[2]));
                            vacuum.ID = Convert.ToInt32(Param[3]);
                            Vacuums.Add(vacuum);
                        }

                        //TimeStopper
                        else if (Param[0].StartsWith("TimeStopper"))
                        {
                            // Rebuilds a TimeStopper at the sent position with the sender's ID.
                            TimeStopper time = new TimeStopper(Game.GraphicsDevice, random.Next(), Game.Content);
                            time.Position = new Vector2(Convert.ToSingle(Param[1]), Convert.ToSingle(Param[2]));
                            time.ID = Convert.ToInt32(Param[3]);
                            TimeStoppers.Add(time);
                        }

                        //Switcher
                        else if (Param[0].StartsWith("Switcher"))
                        {
                            // Rebuilds a Switcher at the sent position with the sender's ID.
                            Switcher swi = new Switcher(Game.GraphicsDevice, random.Next(), Game.Content);
                            swi.Position = new Vector2(Convert.ToSingle(Param[1]), Convert.ToSingle(Param[2]));
                            swi.ID = Convert.ToInt32(Param[3]);
                            Switchers.Add(swi);
                        }

                        //SpeedDrop
                        else if (Param[0].StartsWith("SpeedDrop"))
                        {
                            // SpeedDrop records are x*y*Param[3]*Param[4]*ID. Param[3] feeds two
                            // constructor arguments, and the color comes from the sending player's
                            // FillColor.
                            SpeedDrop speedDrop = new SpeedDrop
                            (
                                Game.GraphicsDevice,
                                random.Next(),
                                Game.Content,
                                Player[ID].FillColor,
                                Convert.ToSingle(Param[3]),
                                1,
                                Convert.ToSingle(Param[4]),
                                Convert.ToSingle(Param[3])
                            );
                            // The ID is in the sixth field here, not the fourth as for the simpler
                            // items.
                            speedDrop.Position = new Vector2(Convert.ToSingle(Param[1]), Convert.ToSingle(Param[2]));
                            speedDrop.ID = Convert.ToInt32(Param[5]);
                            SpeedDrops.Add(speedDrop);
                        }

                        //FastTurn
                        else if (Param[0].StartsWith("FastTurn"))
                        {
                            // Rebuilds a FastTurn from x, y and ID.
                            FastTurn fastTurn = new FastTurn(Game.GraphicsDevice, random.Next(), Game.Content);
                            fastTurn.Position = new Vector2(Convert.ToSingle(Param[1]), Convert.ToSingle(Param[2]));
                            fastTurn.ID = Convert.ToInt32(Param[3]);
                            FastTurns.Add(fastTurn);
                        }

                        //StunRod
                        else if (Param[0].StartsWith("StunRod"))
                        {
                            // Rebuilds a StunRod from x, y and ID.
                            StunRod stunRod = new StunRod(Game.GraphicsDevice, random.Next(), Game.Content);
                            stunRod.Position = new Vector2(Convert.ToSingle(Param[1]), Convert.ToSingle(Param[2]));
                            stunRod.ID = Convert.ToInt32(Param[3]);
                            StunRods.Add(stunRod);
                        }

                        //FlashMine
                        else if (Param[0].StartsWith("FlashMine"))
                        {
                            // Param[3] is the "True" or "False" text written by LoadFlashMine. Any
                            // other text throws FormatException and the record is skipped.
                            FlashMine flashMine = new FlashMine(Game.GraphicsDevice, random.Next(), Convert.ToBoolean(Param[3]), Game.Content);
                            flashMine.Position = new Vector2(Convert.ToSingle(Param[1]), Convert.ToSingle(Param[2]));
                            flashMine.ID = Convert.ToInt32(Param[4]);
                            FlashMines.Add(flashMine);
                        }

                        //Amino Acid
                        else if (Param[0].StartsWith("AminoAcid"))
                        {
                            //Init AminoAcid
                            AminoAcid amino = new AminoAcid(Game.GraphicsDevice, random.Next(), Game.Content);
                            //Its Position
                            amino.Position = new Vector2(Convert.ToSingle(Param[1]), Convert.ToSingle(Param[2]));
                            //Its ID
                            amino.ID = Convert.ToInt32(Param[3]);
                            //Add it
                            AminoAcids.Add(amino);
                        }

                        //TopSpeed
                        else if (Param[0].StartsWith("TopSpeed"))
                        {
                            // The stat records below overwrite the player's value with the
                            // sender's total rather than adding to it.
                            Player[ID].TopSpeed = Convert.ToSingle(Param[1]);
                        }

                        //SurvivalStreak
                        else if (Param[0].StartsWith("SurvivalStreak"))
                        {
                            // Overwrites the longest survival streak with the sent whole number.
                            Player[ID].LongestSurvivalStreak = Convert.ToInt32(Param[1]);
                        }

                        //PowersUsed
                        else if (Param[0].StartsWith("PowersUsed"))
                        {
                            // Overwrites the power-ups-used count with the sent whole number.
                            Player[ID].PowerUpsUsed = Convert.ToInt32(Param[1]);
                        }

                        //DistanceTravelled
                        else if (Param[0].StartsWith("DistanceTravelled"))
                        {
                            // DistanceTravelled sets Offset.X directly, with no smoothing, unlike
                            // the Offset record.
                            Player[ID].Offset.X = Convert.ToSingle(Param[1]);
                        }

                        //SecondsStunned
                        else if (Param[0].StartsWith("SecondsStunned"))
                        {
                            // Overwrites the seconds-stunned count with the sent whole number.
                            Player[ID].SecondsStunned = Convert.ToInt32(Param[1]);
                        }

                        //GameTime
                        else if (Param[0].StartsWith("GameTime"))
                        {
                            // The time must be whole seconds, because text with a fraction fails
                            // Convert.ToInt32 and the record is skipped.
                            NetworkTime = TimeSpan.FromSeconds(Convert.ToInt32(Param[1]));
                        }

                        //Position
                        else if (Param[0].StartsWith("Position"))
                        {
                            // Position only stores a target. SmoothRotation later compares the
                            // player's Y with EndPosY, so a Position record earlier in the same
                            // packet gives Rotation a fresh target.
                            Player[ID].EndPosX = Convert.ToSingle(Param[1]);
                            Player[ID].EndPosY = Convert.ToSingle(Param[2]);
                        }

                        //Offset
                        else if (Param[0].StartsWith("Offset"))
                        {
                            Vector2 endOffset = new Vector2(Convert.ToSingle(Param[1]), Convert.ToSingle(Param[2]));
                            // The reported offset goes through SmoothOffset rather than being
                            // assigned, so small gaps are closed by adjusting speed.
                            SmoothOffset(endOffset, ID);
                        }

                        //Rotation
                        else if (Param[0].StartsWith("Rotation"))
                        {
                            float endRotation = Convert.ToSingle(Param[1]);
                            // The rotation is stored as a target, and a large vertical gap may
                            // snap Y.
                            SmoothRotation(endRotation, ID);
                        }

                        //Speed
                        else if (Param[0].StartsWith("Speed"))
                        {
                            // SpeedDrop is tested earlier in the chain, so "SpeedDrop" records
                            // never reach this StartsWith("Speed") branch. Putting this branch
                            // first would capture them.
                            Player[ID].NetworkSpeed = Convert.ToSingle(Param[1]);
                        }

                        //Done Loading
                        else if (Param[0].StartsWith("DoneLoading"))
                        {
                            // Each DoneLoading record counts once, so a repeated record from the
                            // same player counts twice.
                            TotalReady++;
                        }
                    }
                }
                //A parameter with missing or malformed fields is skipped.
                catch (FormatException) { }
                catch (OverflowException) { }
                catch (IndexOutOfRangeException) { }
                catch (ArgumentOutOfRangeException) { }
            }
        }

        /// <summary>
        /// If the player is off by less than 300 horizontally, send the player to the correct offset gradually.
        /// If the player is off by more than 300, simply warp the player to location.
        /// </summary>
        public void SmoothOffset(Vector2 endOffset, int ID)
        {
            //Get difference of endOffset and player offset.
            Vector2 remnant = endOffset - Player[ID].Offset;

            //Warping
            if (remnant.Length() > 300)
                Player[ID].Offset = endOffset;

            //Smoothing
            else if (Math.Abs(endOffset.X - Player[ID].Offset.X) < 300)
            {
                // Inside the 300 limit, speed becomes the sender's speed plus a fifth of the X
                // gap. With NetworkSpeed 6 and the player 50 behind, speed is 16, so a player
                // behind speeds up and one ahead slows down. A negative result is replaced with
                // 2.0. The Y gap is not corrected here, and an X gap of exactly 300 with no Y gap
                // takes neither branch.
                Player[ID].Speed =
                        (Player[ID].NetworkSpeed + ((endOffset.X - Player[ID].Offset.X) / 5));

                //Clear fast backwards travel bug.
                if (Player[ID].Speed < 0) Player[ID].Speed = 2.0f;
            }
        }

        /// <summary>
        /// Set the player's end rotation; if the player is more than 100 below the end position,
        /// it just snaps the player to the end position.
        /// </summary>
        public void SmoothRotation(float endRotation, int ID)
        {
            // Only a player more than 100 below the target, meaning a larger Y, is snapped. Y 500
            // with EndPosY 380 snaps, while Y 300 with EndPosY 450 is left unchanged.
            Player[ID].EndRotation = endRotation;
            if (Player[ID].Position.Y - Player[ID].EndPosY > 100)
                Player[ID].Position.Y = Player[ID].EndPosY;
        }
    }
}
