/*
 * Runs one frame of the virus race, with Animations.gameMenu as the state. Loading waits for the
 * players or a network ready handshake. Playing and Finished move the world forward. Paused waits
 * for a resume or exit, and GameOver steps the end text before calling MainMenu. Unless the Guide
 * is shown, each frame reads every player's input, then for each player in turn steers the virus,
 * tests it against every pickup and hazard list, and applies wall deaths and power drain. World
 * objects move only on the first player's pass, gated by AbleToUpdate, and events go into the
 * shared NetworkData string for the next frame's Xbox Live send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace Catch_A_Cold
{
    public partial class VirusStage : Microsoft.Xna.Framework.DrawableGameComponent
    {
        /// <summary>
        /// The order of the steps matters. Input is read near the top, but PrevGS and PrevKS are
        /// copied from it only at the very end. Every pressed-once check (Start, Escape, Back,
        /// Enter, A) compares this frame's state with last frame's, so moving that copy earlier
        /// would make each press invisible.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // The session-ended dialog is driven from here on every frame once the flag is set,
            // whatever the menu state. The rest of Update still runs afterwards in the same frame.
            if (Animations.SessionEnded)
            {
                if (Animations.gameMenu == GameMenu.Playing)
                {
                    // Moving from Playing to Paused makes the check above fail on later frames, so
                    // Show runs once when the session ends. This pause leaves isPaused false, so
                    // the pause handler further down does not let Start or Enter resume it.
                    Animations.gameMenu = GameMenu.Paused;
                    frmSessionEnded.Show();
                }

                // Only the first entry of Animations.playerIndex feeds the dialog, so in
                // two-player games the second pad cannot work it.
                frmSessionEnded.Update(GamePad.GetState(Animations.playerIndex[0]), Keyboard.GetState());
            }

            // The session is pumped before the Guide check, so it keeps running while the Guide
            // overlay hides the game. With UseSockets set, this method does no network traffic at
            // all.
            if (!Animations.UseSockets && (Animations.GameType == GameType.XboxLiveHost || Animations.GameType == GameType.XboxLiveJoin))
            {
                Animations.networkSession.Update();
            }

            // Set true at the start of each frame and false at the end of the first player's pass.
            // Item Update calls, culling and white cell wall bounces therefore run once per frame,
            // while player collisions run on every player's pass. With two players, each cell
            // moves once per frame, not twice.
            AbleToUpdate = true;
            
            // While the Guide is visible, none of the game runs and the input snapshot at the end
            // is not copied. Pressed-once checks then resume against the input saved before the
            // Guide opened.
            if (!Guide.IsVisible)
            {
                for (int i = 0; i < Players; i++)
                {
                    // Only this loop and the final snapshot copy check for empty player slots. The
                    // other loops index Player[i] directly for every i below Players.
                    if (this.Player[i] != null)
                    {
                        this.Player[i].gs = GamePad.GetState(this.Player[i].PlayerIndex);
                        this.Player[i].ks = Keyboard.GetState();
                    }
                }

                // The main block runs in any state but Loading. It also runs for one frame while
                // the state is still Loading, once loading has finished and firstGo is still set.
                // firstGo is cleared at the end of this block, so that extra pass happens once.
                if (Animations.gameMenu != GameMenu.Loading || (firstGo && !Loading))
                {
                    // GameOver has its own branch at the end of this block, so none of the win
                    // checks, network exchange or world updates run in that state.
                    if (Animations.gameMenu != GameMenu.GameOver)
                    {
                        // Each single-player mode compares a progress counter with its target. On
                        // success it raises the stored unlock for the current level, never
                        // lowering it, and sets Finished and Winner. These checks run in Finished
                        // too, so they repeat every frame until EndCounter moves the game to
                        // GameOver.
                        if (Animations.GameType == GameType.SinglePlayer)
                        {
                            if (Animations.SinglePlayerGameType == SinglePlayerGameType.TopSpeed)
                            {
                                if (TargetSpeed != 0 && this.Player[0].TopSpeedThisDeath > TargetSpeed / 30
                                    && Animations.SinglePlayerLevel != SinglePlayerLevel.III)
                                {   
                                    // Spieler hat das Ziel erreicht, wenn es nicht das letzte Level ist
                                    Animations.gameMenu = GameMenu.Finished;
                                    // Winner is set on every frame the condition holds, not just
                                    // the first, so it stays true while the state is Finished.
                                    this.Player[0].Winner = true;

                                    if (Animations.SinglePlayerLevel == SinglePlayerLevel.I && playerData[0].TopSpeedUnlocked < 1)
                                        playerData[0].TopSpeedUnlocked = 1;
                                    else if (Animations.SinglePlayerLevel == SinglePlayerLevel.II && playerData[0].TopSpeedUnlocked < 2)
                                        playerData[0].TopSpeedUnlocked = 2;
                                }
                                else if (Animations.SinglePlayerLevel == SinglePlayerLevel.III)
                                {
                                    // Level III compares the current Speed, not the best this
                                    // life. It must stay above the threshold for TopSpeedTime
                                    // frames in a row. Any frame at or below the threshold resets
                                    // the countdown. With TopSpeedTime 120 and a threshold of 100,
                                    // 120 straight frames above 100 are needed.
                                    if (this.Player[0].Speed > TargetSpeed / 30)
                                    {
                                        TopSpeed.CurrentTime--;

                                        // The countdown is held at 0, so a long stretch above the
                                        // threshold cannot push it negative.
                                        if (TopSpeed.CurrentTime < 0)
                                            TopSpeed.CurrentTime = 0;
                                    }
                                    else
                                        TopSpeed.CurrentTime = TopSpeed.TopSpeedTime;

                                    // This test runs on every frame the countdown sits at 0, so
                                    // Finished and Winner are set again until speed drops and the
                                    // countdown resets.
                                    if (TopSpeed.CurrentTime <= 0)
                                    {
                                        if (Animations.SinglePlayerLevel == SinglePlayerLevel.III && playerData[0].TopSpeedUnlocked < 3)
                                            playerData[0].TopSpeedUnlocked = 3;

                                        Animations.gameMenu = GameMenu.Finished;
                                        this.Player[0].Winner = true;
                                    }
                                }
                            }

                            // SizeMatters is won when survival distance reaches TargetDistance,
                            // with >= here. A second check further down uses > and only while
                            // Playing. That one sets Winner and Finished without changing the
                            // unlock.
                            if (Animations.SinglePlayerGameType == SinglePlayerGameType.SizeMatters)
                            {
                                // Unlike TopSpeed, every level of this mode, including III,
                                // records its unlock in this one branch.
                                if (this.Player[0].CurrentSurvivalDistance >= TargetDistance)
                                {
                                    if (Animations.SinglePlayerLevel == SinglePlayerLevel.I && playerData[0].SizeMattersUnlocked < 1)
                                        playerData[0].SizeMattersUnlocked = 1;
                                    else if (Animations.SinglePlayerLevel == SinglePlayerLevel.II && playerData[0].SizeMattersUnlocked < 2)
                                        playerData[0].SizeMattersUnlocked = 2;
                                    else if (Animations.SinglePlayerLevel == SinglePlayerLevel.III && playerData[0].SizeMattersUnlocked < 3)
                                        playerData[0].SizeMattersUnlocked = 3;

                                    Animations.gameMenu = GameMenu.Finished;
                                    this.Player[0].Winner = true;
                                }
                            }

                            // Blind mode has the same structure as SizeMatters but measures
                            // against its own TargetBlindDistance.
                            if (Animations.SinglePlayerGameType == SinglePlayerGameType.Blind)
                            {
                                if (this.Player[0].CurrentSurvivalDistance >= TargetBlindDistance)
                                {
                                    if (Animations.SinglePlayerLevel == SinglePlayerLevel.I && playerData[0].BlindUnlocked < 1)
                                        playerData[0].BlindUnlocked = 1;
                                    else if (Animations.SinglePlayerLevel == SinglePlayerLevel.II && playerData[0].BlindUnlocked < 2)
                                        playerData[0].BlindUnlocked = 2;
                                    else if (Animations.SinglePlayerLevel == SinglePlayerLevel.III && playerData[0].BlindUnlocked < 3)
                                        playerData[0].BlindUnlocked = 3;

                                    Animations.gameMenu = GameMenu.Finished;
                                    this.Player[0].Winner = true;
                                }
                            }

                            // WBCKilled goes up when a bullet hits a white cell in the white cell
                            // loop, so this mode is won by shooting, not distance.
                            if (Animations.SinglePlayerGameType == SinglePlayerGameType.Shooter)
                            {
                                if (this.Player[0].WBCKilled >= TargetWBCDestroy)
                                {
                                    if (Animations.SinglePlayerLevel == SinglePlayerLevel.I && playerData[0].ShooterUnlocked < 1)
                                        playerData[0].ShooterUnlocked = 1;
                                    else if (Animations.SinglePlayerLevel == SinglePlayerLevel.II && playerData[0].ShooterUnlocked < 2)
                                        playerData[0].ShooterUnlocked = 2;
                                    else if (Animations.SinglePlayerLevel == SinglePlayerLevel.III && playerData[0].ShooterUnlocked < 3)
                                        playerData[0].ShooterUnlocked = 3;

                                    Animations.gameMenu = GameMenu.Finished;
                                    this.Player[0].Winner = true;
                                }
                            }
                        }
                        
                        // Packet traffic below is for Xbox Live games using the platform session.
                        // With UseSockets set, these blocks are skipped.
                        if (Animations.GameType == GameType.XboxLiveHost || Animations.GameType == GameType.XboxLiveJoin)
                        {
                            if (!Animations.UseSockets)
                            {
                                #region New code
                                // This check is needed because the main block can run once while
                                // the state is still Loading. In that pass nothing is sent.
                                if (Animations.gameMenu != GameMenu.Loading) 
                                {
                                    foreach (LocalNetworkGamer gamer in Animations.networkSession.LocalGamers)
                                    {
                                        // Send the network info outward
                                        PacketWriter packetWriter = new PacketWriter();
                                        // Player 0 is the local player, and only its state is
                                        // appended. NetworkData may already hold event records
                                        // queued by the previous frame, such as a pickup ID.
                                        // Records start with ^ and fields are split by *, e.g.
                                        // "^Rotation*0.2".
                                        NetworkData += "^Position*" + this.Player[0].Position.X + "*" + this.Player[0].Position.Y;
                                        NetworkData += "^Offset*" + this.Player[0].Offset.X + "*" + this.Player[0].Offset.Y;
                                        NetworkData += "^Rotation*" + this.Player[0].Rotation;
                                        NetworkData += "^Speed*" + this.Player[0].Speed;
                                        // The whole string goes as one packet with
                                        // SendDataOptions.None. The buffer is then emptied. With
                                        // two local gamers, the second one's packet carries only
                                        // the state records, because the events were cleared after
                                        // the first send.
                                        packetWriter.Write(NetworkData);
                                        gamer.SendData(packetWriter, SendDataOptions.None);
                                        NetworkData = "";

                                        // Receive the networkinfo from the other player
                                        PacketReader packetReader = new PacketReader();
                                        // All pending packets are drained each frame. ReceiveData
                                        // fills the reader and reports the sender. Packets from
                                        // local gamers are dropped without being read.
                                        while (gamer.IsDataAvailable)
                                        {
                                            NetworkGamer networkGamer;

                                            gamer.ReceiveData(packetReader, out networkGamer);

                                            // This applies only to packets from remote gamers.
                                            if (!networkGamer.IsLocal)
                                            {
                                                // The sender's Tag string is mapped to a player
                                                // slot. Slot 0 is the local player, so a packet
                                                // mapped to 0 is read but not applied. Remote data
                                                // therefore cannot overwrite the local virus.
                                                int playernum = Animations.FindPlayerID(networkGamer.Tag as string);

                                                try
                                                {
                                                    // If reading or applying a packet throws, the empty
                                                    // catch drops that packet, and the loop goes on to
                                                    // the next one.
                                                    string data = packetReader.ReadString();

                                                    if (playernum != 0)
                                                        ReadNetworkData(data, playernum);
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                    }
                                }
                                #endregion
                            }
                        }

                        // In Finished the world keeps running while EndCounter counts down once
                        // per frame. When it reaches 0 or below, the state becomes GameOver.
                        // Starting from 120 gives 120 frames of Finished. This code does not reset
                        // EndCounter.
                        if (Animations.gameMenu == GameMenu.Finished)
                        {
                            EndCounter--;

                            if (EndCounter <= 0)
                                Animations.gameMenu = GameMenu.GameOver;
                        }

                        // This picks the player with the smallest Offset.X. Every cull test below
                        // removes an item only when its right edge is left of this offset, so
                        // nothing is removed while any player could still reach it.
                        int frontplayer = 0;
                        for (int i = 0; i < Players; i++)
                        {
                            // Cleared for every player each frame; nothing in this method sets it
                            // back to true.
                            this.Player[i].TooFarBehind = false;

                            // The distance meter position is a fraction of the race. For example,
                            // Offset.X 5000 with DistanceToWin 20000 puts the marker at 0.25.
                            distanceMeter.TrianglePositions[i] = this.Player[i].Offset.X / DistanceToWin;

                            if (this.Player[i].Offset.X < this.Player[frontplayer].Offset.X)
                            {
                                frontplayer = i;
                            }

                            // The race ends the first time, during Playing, that a player's
                            // Offset.X passes DistanceToWin. The player must not already be marked
                            // Winner or Loser, and a DistanceToWin of 0 turns this off. Setting
                            // Finished makes the test fail for the remaining players in the same
                            // loop.
                            if (Animations.gameMenu == GameMenu.Playing && this.Player[i].Offset.X > DistanceToWin && DistanceToWin != 0 && !this.Player[i].Loser
                                && !this.Player[i].Winner)
                            {
                                
                                seFinish.Play();

                                Animations.gameMenu = GameMenu.Finished;

                                // The opponent is player 1 when player 0 crossed, and player 0
                                // otherwise. The result is decided between the first two slots
                                // only.
                                int num = 0;
                                if (i == 0)
                                    num = 1;
                                else
                                    num = 0;

                                // The winner is decided by full world X (Offset plus on-screen
                                // Position), not by who crossed first. For example, a player who
                                // crossed at 20010 + 300 = 20310 loses to one at 19990 + 400 =
                                // 20390.
                                if (this.Player[i].Offset.X + this.Player[i].Position.X > this.Player[num].Offset.X + this.Player[num].Position.X)
                                {
                                    this.Player[i].Winner = true;
                                    this.Player[num].Loser = true;
                                }   
                                else
                                {
                                    this.Player[i].Loser = true;
                                    this.Player[num].Winner = true;
                                }
                            }
                        }

                        // A pulse clock runs from 0 to PulsatingTime * 2 and wraps. With
                        // PulsatingTime 30 it takes the values 0 through 60, a 61-frame cycle.
                        CurrentPulseTime++;
                        if (CurrentPulseTime > PulsatingTime * 2)
                            CurrentPulseTime = 0;

                        for (int i = 0; i < Players; i++)
                        {
                            #region New Code
                            // Input is read again here, so each pass uses the newest state even
                            // though the snapshot near the top already exists.
                            this.Player[i].gs = GamePad.GetState(this.Player[i].PlayerIndex);
                            this.Player[i].ks = Keyboard.GetState();

                            Viewport view = base.Game.GraphicsDevice.Viewport;

                            // Music starts once any player reaches upgrade stage 1 and the player
                            // is stopped. The next song waits TimeBeforeNextPlay milliseconds
                            // after StartTime, or starts at once if StartTime is 0. Songs rotate
                            // through ViralSong in order and wrap to the first.
                            if (this.Player[i].VirusUpgradeStage >= 1 && MediaPlayer.State == MediaState.Stopped && !IsPlayingSong)
                            {
                                // StartTime keeps being moved forward while a song plays, so the
                                // wait counts from the last frame the song was heard. With a 5000
                                // ms gap, a song that stops at 60000 ms lets the next start after
                                // 65000 ms.
                                if ((gameTime.TotalGameTime.TotalMilliseconds > StartTime + TimeBeforeNextPlay) || StartTime == 0)
                                {
                                    StartTime = (int)gameTime.TotalGameTime.TotalMilliseconds;
                                    IsPlayingSong = true;

                                    MediaPlayer.Play(ViralSong[CurrentSong]);

                                    CurrentSong++;
                                    if (CurrentSong >= ViralSong.Length)
                                        CurrentSong = 0;
                                }
                            }
                            else if (MediaPlayer.State == MediaState.Playing)
                            {
                                // IsPlayingSong is true from the Play call until the player
                                // reports Playing. This blocks a second Play call on a frame where
                                // the state still reads Stopped.
                                StartTime = (int)gameTime.TotalGameTime.TotalMilliseconds;
                                IsPlayingSong = false;
                            }

                            // World updates run in every state but Paused, so items keep moving
                            // and colliding during Finished and during the one pass made while
                            // Loading.
                            if (Animations.gameMenu != GameMenu.Paused)
                            {
                                // The start time is recorded once, on the first pass after firstGo
                                // has been cleared. A non-zero StartGameTime stops later passes
                                // from overwriting it.
                                if (StartGameTime == TimeSpan.Zero && !firstGo)
                                    StartGameTime = gameTime.TotalGameTime;

                                // TotalTime and HintFrames change once per player pass, so with
                                // two players they move by 2 each frame.
                                TotalTime++;

                                HintFrames--;

                                // The virus's own Update receives its current upgrade stage, which
                                // decides the abilities and pickup effects below.
                                this.Player[i].Update(this.Player[i].VirusUpgradeStage);

                                // Each item list below follows the same pattern. First the vacuum
                                // pull for items ahead of the player. Then the collision test for
                                // locally controlled players. Then, on the first pass only, the
                                // item's own Update and culling. In Xbox Live games, slots above 0
                                // skip the collision part.
                                for (int k = 0; k < RBC.Count; k++)
                                {
                                    // Player Vacuuming
                                    if (this.Player[i].Vacuuming && this.Player[i].Offset.X < RBC[k].Position.X)
                                    {
                                        // A vacuuming player pulls any item right of its Offset.X.
                                        // The item's velocity points at the player's world
                                        // position, at twice the player's speed. At Speed 10 the
                                        // cell closes in at 20 units per frame.
                                        Vector2 rnewpos = this.Player[i].Position + this.Player[i].Offset - RBC[k].Position;
                                        rnewpos.Normalize();

                                        RBC[k].Velocity = rnewpos * this.Player[i].Speed * 2;
                                    }

                                    // Player Collision Detection
                                    if (i >= 1 && (Animations.GameType == GameType.XboxLiveHost || Animations.GameType == GameType.XboxLiveJoin))
                                    {
                                    }
                                    else
                                    {
                                        // A cheap broad-phase test runs first, comparing the
                                        // centre distance with the sum of the half widths. Only
                                        // items that pass get the per-pixel test.
                                        if ((RBC[k].Position - this.Player[i].Offset - this.Player[i].Position).Length() < this.Player[i].Rect.Width / 2 + RBC[k].CollideRect.Width / 2)
                                        {
                                            // Items are kept in world coordinates, while the
                                            // player's Rect is on screen. Subtracting Offset moves
                                            // the item into screen space. A CollideRect at X 1200
                                            // with Offset.X 1000 is tested at screen X 200.
                                            Rectangle screenRect = new Rectangle((int)(RBC[k].CollideRect.X - this.Player[i].Offset.X), (int)(RBC[k].CollideRect.Y - this.Player[i].Offset.Y), RBC[k].CollideRect.Width, RBC[k].CollideRect.Height);

                                            // Only a cell still marked Collectible can be taken,
                                            // so a cell already picked up this frame by either
                                            // player is ignored. The last argument of the
                                            // per-pixel test depends on Vacuuming for this kind of
                                            // item.
                                            if (RBC[k].Collectible && OddsNEnds.IsCollidingPerPixel(this.Player[i].Texture, this.Player[i].Rect, this.Player[i].Rotation, RedBloodCell.Texture, screenRect, 0, !this.Player[i].Vacuuming))
                                            {
                                                // Virus can run faster
                                                if (this.Player[i].VirusUpgradeStage > 2)
                                                {
                                                    // After upgrade stage 2, cells give speed instead of
                                                    // progress, except in the Blind single-player mode,
                                                    // where they give nothing.
                                                    if (!(Animations.GameType == GameType.SinglePlayer && Animations.SinglePlayerGameType == SinglePlayerGameType.Blind))
                                                        this.Player[i].Speed += RedBloodCellBoost;
                                                }
                                                else
                                                {
                                                    // Each cell adds 100 / RequiredRBCs to the meter.
                                                    // With RequiredRBCs 10, the tenth cell reaches 100.
                                                    this.Player[i].RBCMeter.Count += 100f / this.Player[i].RequiredRBCs;
                                                    // The test uses 99, not 100, so float steps still
                                                    // trigger evolution. Three steps of 33.33 add up to
                                                    // 99.99, not 100. Evolving sets RBCCount to 100 and
                                                    // empties the meter.
                                                    if (this.Player[i].RBCMeter.Count >= 99)
                                                    {
                                                        this.Player[i].RBCMeter.Count = 0;
                                                        // Virus Evolution
                                                        this.Player[i].RBCCount = 100;
                                                    }
                                                    else
                                                        this.Player[i].RBCCount = (int)this.Player[i].RBCMeter.Count;
                                                }

                                                // Marking the cell as taken stops a second pickup.
                                                // The stats counter and network record are skipped
                                                // once the race is Finished.
                                                RBC[k].Collectible = false;
                                                if (Animations.gameMenu != GameMenu.Finished)
                                                {
                                                    this.Player[i].TotalRBCs++;
                                                    // The pickup is queued as a ^P record with the
                                                    // cell's ID, and it goes out with the next frame's
                                                    // state packet.
                                                    NetworkData += "^P*RBC*" + RBC[k].ID;
                                                }
                                            }
                                        }
                                    }

                                    // RedBloodCell Updating
                                    if (AbleToUpdate)
                                    {
                                        // An Update return of true means the cell is to be
                                        // removed. TimeStopping is the flag collected from all
                                        // players during the previous pass.
                                        if (RBC[k].Update(TimeStopping))
                                            RBC.Remove(RBC[k]);
                                        else
                                        {
                                            // Cells behind the rearmost player's Offset.X are
                                            // removed, keeping the list from growing as the screen
                                            // scrolls.
                                            if (RBC[k].CollideRect.Right < this.Player[frontplayer].Offset.X)
                                            {
                                                RBC.Remove(RBC[k]);
                                            }
                                        }
                                    }
                                }//Update RBC stuff

                                // The bullet cooldown drops once per player pass. Shooting
                                // requires 0 or below and reloads MaxBulletCounter, so the shot
                                // rate is one per MaxBulletCounter passes.
                                BulletCounter--;

                                // White cells damage a player on contact, and bullets freeze them
                                // and count kills. The bounce off floor and ceiling runs on the
                                // first pass only, and there is no Collectible test before the
                                // damage is applied.
                                for (int k = 0; k < WBC.Count; k++)
                                {
                                    // Player Collision Detection
                                    if (i >= 1 && (Animations.GameType == GameType.XboxLiveHost || Animations.GameType == GameType.XboxLiveJoin))
                                    {
                                    }
                                    else
                                    {
                                        // The same broad-phase distance test as the cells, before
                                        // the per-pixel check.
                                        if ((WBC[k].Position - this.Player[i].Offset - this.Player[i].Position).Length() < this.Player[i].Rect.Width / 2 + WBC[k].CollideRect.Width / 2)
                                        {
                                            Rectangle screenRect = new Rectangle((int)(WBC[k].CollideRect.X - this.Player[i].Offset.X), (int)(WBC[k].CollideRect.Y - this.Player[i].Offset.Y), WBC[k].CollideRect.Width, WBC[k].CollideRect.Height);

                                            // The white cell's own rotation is passed to the
                                            // per-pixel test, unlike the red cells, which always
                                            // use 0.
                                            if (OddsNEnds.IsCollidingPerPixel(this.Player[i].Texture, this.Player[i].Rect, this.Player[i].Rotation, WBC[k].Texture, screenRect, WBC[k].Rotation, false))
                                            {
                                                if (Animations.gameMenu != GameMenu.Finished)
                                                    this.Player[i].WBCHit = true;

                                                // Damage is taken even when the race is Finished;
                                                // only the WBCHit flag and the network record are
                                                // held back then. Stopping and freezing the cell
                                                // keeps it where it hit.
                                                this.Player[i].Hits -= WBC[k].Damage;
                                                WBC[k].Velocity = Vector2.Zero;
                                                WBC[k].Frozen = true;

                                                if (Animations.gameMenu != GameMenu.Finished)
                                                    NetworkData += "^P*WBC*" + WBC[k].ID;
                                            }
                                        }

                                        if (AbleToUpdate)
                                        {
                                            // Each bullet that overlaps freezes the cell and adds
                                            // a kill for the player of this pass. Only the last
                                            // bullet found is removed afterwards, which stops the
                                            // list being changed inside its own foreach.
                                            Bullet bullettoremove = null;

                                            foreach (Bullet aBullet in Bullets)
                                            {
                                                // Bullets and white cells are both in world
                                                // coordinates, so this test uses their rects
                                                // directly without subtracting Offset.
                                                if ((WBC[k].Position - aBullet.Position).Length() < aBullet.CollideRect.Width / 2 + WBC[k].CollideRect.Width / 2)
                                                {
                                                    if (OddsNEnds.IsCollidingPerPixel(Bullet.Texture, aBullet.CollideRect, aBullet.Rotation, WBC[k].Texture, WBC[k].CollideRect, WBC[k].Rotation, false))
                                                    {
                                                        WBC[k].Collectible = false;
                                                        this.Player[i].WBCKilled++;
                                                        bullettoremove = aBullet;
                                                        WBC[k].Velocity = Vector2.Zero;
                                                        WBC[k].Frozen = true;
                                                    }
                                                }
                                            }

                                            if (bullettoremove != null)
                                                Bullets.Remove(bullettoremove);
                                        }
                                    }

                                    //WBC bounce from hitting walls
                                    if (AbleToUpdate)
                                    {
                                        
                                        // A cell entering the floor band, which starts
                                        // background.Bottom.Height above the title-safe bottom, is
                                        // tested against the floor tile under it. On a hit, its
                                        // vertical velocity flips and it is pushed three steps
                                        // along the new velocity, clear of the tile.
                                        if (WBC[k].Position.Y + WBC[k].CollideRect.Height / 2 > view.TitleSafeArea.Y + view.TitleSafeArea.Height - background.Bottom.Height)
                                        {
                                            // The tile index comes from world X divided by tile
                                            // width. With X 1700, width 400 and three tiles, move
                                            // is 4 and tile 4 % 3 = 1 is used. Its test rect is
                                            // centred at X 4 * 400 + 200 = 1800.
                                            int move = (int)WBC[k].Position.X / background.Bottom.Width;
                                            Texture2D tile = background.TextureBottom[move % background.TextureBottom.Length];

                                            if (OddsNEnds.IsCollidingPerPixel(tile, new Rectangle((move * tile.Width) + tile.Width / 2,
                                                view.TitleSafeArea.Y + view.TitleSafeArea.Height - (tile.Height / 2), tile.Width,
                                                tile.Height), 0, WBC[k].Texture, WBC[k].CollideRect, WBC[k].Rotation, false))
                                            {
                                                WBC[k].Velocity.Y *= -1;
                                                WBC[k].Position = WBC[k].Position + (WBC[k].Velocity * 3);
                                            }                      
                                        }
                                        else if (WBC[k].Position.Y - WBC[k].CollideRect.Height / 2 < view.TitleSafeArea.Y + background.Top.Height)
                                        {
                                            int move = (int)WBC[k].Position.X / background.Bottom.Width;
                                            // The ceiling tile is picked from TextureTop using
                                            // TextureBottom.Length as the modulus, so TextureTop
                                            // must have at least as many entries as TextureBottom.
                                            Texture2D tile = background.TextureTop[move % background.TextureBottom.Length];

                                            if (OddsNEnds.IsCollidingPerPixel(tile, new Rectangle((move * tile.Width) + tile.Width / 2,
                                                view.TitleSafeArea.Y + tile.Height / 2, tile.Width, tile.Height), 0,
                                                WBC[k].Texture, WBC[k].CollideRect, WBC[k].Rotation, false))
                                            {
                                                WBC[k].Velocity.Y *= -1;
                                                WBC[k].Position = WBC[k].Position + (WBC[k].Velocity * 3);
                                            }

                                            
                                        }
                                    }

                                    // WBC Updating
                                    if (AbleToUpdate)
                                    {
                                        // White cells are culled the same way as red cells, by
                                        // their own Update or by falling behind the rearmost
                                        // player.
                                        if (WBC[k].Update(TimeStopping))
                                            WBC.Remove(WBC[k]);
                                        else
                                        {
                                            if (WBC[k].CollideRect.Right < this.Player[frontplayer].Offset.X)
                                            {
                                                WBC.Remove(WBC[k]);
                                            }
                                        }
                                    }
                                }//Update WBC stuff


                                // Update Bullet Stuff
                                if (AbleToUpdate)
                                {
                                    // Bullets move on the first pass only. This method removes a
                                    // bullet only when it hits a white cell.
                                    foreach (Bullet aBullet in Bullets)
                                    {
                                        aBullet.Update(TimeStopping);
                                    }//Update Bullet
                                }

                                // Trinities can be pulled and picked up at any stage. Below
                                // upgrade stage 2, the pickup uses up the item but adds no power.
                                for (int k = 0; k < Trinities.Count; k++)
                                {
                                    // Player Vacuuming
                                    if (this.Player[i].Vacuuming && this.Player[i].Offset.X < Trinities[k].Position.X)
                                    {
                                        Vector2 tnewpos = this.Player[i].Position + this.Player[i].Offset - Trinities[k].Position;
                                        tnewpos.Normalize();

                                        Trinities[k].Velocity = tnewpos * this.Player[i].Speed * 2;
                                    }

                                    // Player Collision Detection
                                    if (i >= 1 && (Animations.GameType == GameType.XboxLiveHost || Animations.GameType == GameType.XboxLiveJoin))
                                    {
                                    }
                                    else
                                    {
                                        if ((Trinities[k].Position - this.Player[i].Offset - this.Player[i].Position).Length() < this.Player[i].Rect.Width / 2 + Trinities[k].CollideRect.Width / 2)
                                        {
                                            Rectangle screenRect = new Rectangle((int)(Trinities[k].CollideRect.X - this.Player[i].Offset.X), (int)(Trinities[k].CollideRect.Y - this.Player[i].Offset.Y), Trinities[k].CollideRect.Width, Trinities[k].CollideRect.Height);

                                            if (Trinities[k].Collectible && OddsNEnds.IsCollidingPerPixel(this.Player[i].Texture, this.Player[i].Rect, this.Player[i].Rotation, Trinity.Texture, screenRect, 0, !this.Player[i].Vacuuming))
                                            {
                                                // At stage 2 or above, each one adds 5 to Power and
                                                // to the meter.
                                                if (this.Player[i].VirusUpgradeStage >= 2)
                                                {
                                                    this.Player[i].PowerMeter.Count += 5;
                                                    this.Player[i].Power += 5;
                                                }

                                                Trinities[k].Collectible = false;
                                                if (Animations.gameMenu != GameMenu.Finished)
                                                {
                                                    NetworkData += "^P*Trinity*" + Trinities[k].ID;
                                                }
                                            }
                                        }
                                    }

                                    if (AbleToUpdate)
                                    {
                                        if (Trinities[k].Update(TimeStopping))
                                            Trinities.Remove(Trinities[k]);
                                        else
                                        {
                                            if (Trinities[k].CollideRect.Right < this.Player[frontplayer].Offset.X)
                                                Trinities.Remove(Trinities[k]);
                                        }
                                    }
                                }//Update Trinity Stuff

                                // Vacuum items can be pulled by a vacuuming player at any stage,
                                // but only stage 2 or above can pick them up. A lower-stage player
                                // passes through and the item stays collectible.
                                for (int k = 0; k < Vacuums.Count; k++)
                                {
                                    // Player Vacuuming
                                    if (this.Player[i].Vacuuming && this.Player[i].Offset.X < Vacuums[k].Position.X)
                                    {
                                        Vector2 vnewpos = this.Player[i].Position + this.Player[i].Offset - Vacuums[k].Position;
                                        vnewpos.Normalize();

                                        Vacuums[k].Velocity = vnewpos * this.Player[i].Speed * 2;
                                    }

                                    // Player Collision Detection
                                    if (i >= 1 && (Animations.GameType == GameType.XboxLiveHost || Animations.GameType == GameType.XboxLiveJoin))
                                    {
                                    }
                                    else
                                    {
                                        if ((Vacuums[k].Position - this.Player[i].Offset - this.Player[i].Position).Length() < this.Player[i].Rect.Width / 2 + Vacuums[k].CollideRect.Width / 2)
                                        {
                                            Rectangle screenRect = new Rectangle((int)(Vacuums[k].CollideRect.X - this.Player[i].Offset.X), (int)(Vacuums[k].CollideRect.Y - this.Player[i].Offset.Y), Vacuums[k].CollideRect.Width, Vacuums[k].CollideRect.Height);

                                            // This stage test sits outside the per-pixel test, so
                                            // below stage 2 no collision work is done for this
                                            // item.
                                            if (this.Player[i].VirusUpgradeStage >= 2)
                                            {
                                                if (Vacuums[k].Collectible && OddsNEnds.IsCollidingPerPixel(this.Player[i].Texture, this.Player[i].Rect, this.Player[i].Rotation, Vacuums[k].Texture, screenRect, Vacuums[k].Rotation, !this.Player[i].Vacuuming))
                                                {
                                                    // Picking up sets Vacuum. This method reads
                                                    // Vacuuming for the pull and the drain but never
                                                    // sets it to true.
                                                    this.Player[i].Vacuum = true;
                                                    this.Player[i].PowerMeter.Count += PowerAddedFromPowers;
                                                    this.Player[i].Power += PowerAddedFromPowers;

                                                    Vacuums[k].Collectible = false;
                                                    if (Animations.gameMenu != GameMenu.Finished)
                                                    {
                                                        NetworkData += "^P*Vacuum*" + Vacuums[k].ID;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    if (AbleToUpdate)
                                    {
                                        if (Vacuums[k].Update(TimeStopping))
                                            Vacuums.Remove(Vacuums[k]);
                                        else
                                        {
                                            if (Vacuums[k].CollideRect.Right < this.Player[frontplayer].Offset.X)
                                                Vacuums.Remove(Vacuums[k]);
                                        }
                                    }
                                }//Update Vacuum Stuff

                                // Time stoppers follow the vacuum rules: pulled at any stage,
                                // taken only at stage 2 or above, adding PowerAddedFromPowers and
                                // setting the TimeStopper flag.
                                for (int k = 0; k < TimeStoppers.Count; k++)
                                {
                                    // Player Vacuuming
                                    if (this.Player[i].Vacuuming && this.Player[i].Offset.X < TimeStoppers[k].Position.X)
                                    {
                                        Vector2 vnewpos = this.Player[i].Position + this.Player[i].Offset - TimeStoppers[k].Position;
                                        vnewpos.Normalize();

                                        TimeStoppers[k].Velocity = vnewpos * this.Player[i].Speed * 2;
                                    }

                                    // Player Collision Detection
                                    if (i >= 1 && (Animations.GameType == GameType.XboxLiveHost || Animations.GameType == GameType.XboxLiveJoin))
                                    {
                                    }
                                    else
                                    {
                                        if ((TimeStoppers[k].Position - this.Player[i].Offset - this.Player[i].Position).Length() < this.Player[i].Rect.Width / 2 + TimeStoppers[k].CollideRect.Width / 2)
                                        {
                                            Rectangle screenRect = new Rectangle((int)(TimeStoppers[k].CollideRect.X - this.Player[i].Offset.X), (int)(TimeStoppers[k].CollideRect.Y - this.Player[i].Offset.Y), TimeStoppers[k].CollideRect.Width, TimeStoppers[k].CollideRect.Height);

                                            // Virus can stop time
                                            if (this.Player[i].VirusUpgradeStage >= 2)
                                            {
                                                if (TimeStoppers[k].Collectible && OddsNEnds.IsCollidingPerPixel(this.Player[i].Texture, this.Player[i].Rect, this.Player[i].Rotation, TimeStoppers[k].Texture, screenRect, 0, !this.Player[i].Vacuuming))
                                                {
                                                    // TimeStopper is the pickup flag. Time is frozen
                                                    // through the players' TimeStopping flags, which are
                                                    // collected after each pass into the TimeStopping
                                                    // value passed to every item Update.
                                                    this.Player[i].TimeStopper = true;
                                                    this.Player[i].PowerMeter.Count += PowerAddedFromPowers;
                                                    this.Player[i].Power += PowerAddedFromPowers;

                                                    TimeStoppers[k].Collectible = false;
                                                    if (Animations.gameMenu != GameMenu.Finished)
                                                    {
                                                        NetworkData += "^P*TimeStopper*" + TimeStoppers[k].ID;
                                                    }
                                                }
                                            }                                           
                                        }
                                    }

                                    if (AbleToUpdate)
                                    {
                                        if (TimeStoppers[k].Update(TimeStopping))
                                            TimeStoppers.Remove(TimeStoppers[k]);
                                        else
                                        {
                                            if (TimeStoppers[k].CollideRect.Right < this.Player[frontplayer].Offset.X)
                                                TimeStoppers.Remove(TimeStoppers[k]);
                                        }
                                    }
                                }//Update Time Stopper Stuff

                                // Switchers can be taken at any stage. Unlike the other items,
                                // they update with the Switching flag instead of TimeStopping.
                                for (int k = 0; k < Switchers.Count; k++)
                                {
                                    // Player Vacuuming
                                    if (this.Player[i].Vacuuming && this.Player[i].Offset.X < Switchers[k].Position.X)
                                    {
                                        Vector2 vnewpos = this.Player[i].Position + this.Player[i].Offset - Switchers[k].Position;
                                        vnewpos.Normalize();

                                        Switchers[k].Velocity = vnewpos * this.Player[i].Speed * 2;
                                    }

                                    // Player Collision Detection
                                    if (i >= 1 && (Animations.GameType == GameType.XboxLiveHost || Animations.GameType == GameType.XboxLiveJoin))
                                    {
                                    }
                                    else
                                    {
                                        if ((Switchers[k].Position - this.Player[i].Offset - this.Player[i].Position).Length() < this.Player[i].Rect.Width / 2 + Switchers[k].CollideRect.Width / 2)
                                        {
                                            Rectangle screenRect = new Rectangle((int)(Switchers[k].CollideRect.X - this.Player[i].Offset.X), (int)(Switchers[k].CollideRect.Y - this.Player[i].Offset.Y), Switchers[k].CollideRect.Width, Switchers[k].CollideRect.Height);

                                            if (Switchers[k].Collectible && OddsNEnds.IsCollidingPerPixel(this.Player[i].Texture, this.Player[i].Rect, this.Player[i].Rotation, Switchers[k].Texture, screenRect, 0, true))
                                            {
                                                // A switch starts only if the last one has run out.
                                                // A pickup during a switch uses up the item but does
                                                // not extend SwitchCount.
                                                if (SwitchCount <= 0)
                                                {
                                                    Switching = true;
                                                    SwitchCount = SwitchingTime;
                                                }

                                                Switchers[k].Collectible = false;
                                                if (Animations.gameMenu != GameMenu.Finished)
                                                    NetworkData += "^P*Switcher*" + Switchers[k].ID;
                                            }
                                        }
                                    }

                                    if (AbleToUpdate)
                                    {
                                        // Switchers and speed drops get Switching, while every
                                        // other item list gets TimeStopping.
                                        if (Switchers[k].Update(Switching))
                                            Switchers.Remove(Switchers[k]);
                                        else
                                        {
                                            if (Switchers[k].CollideRect.Right < this.Player[frontplayer].Offset.X)
                                                Switchers.Remove(Switchers[k]);
                                        }
                                    }
                                }//Update Switcher Stuff

                                // A player is never pulled toward or boosted by its own speed
                                // drops. The owner test wraps the pull and the collision, but the
                                // Update and culling below run for every drop.
                                for (int k = 0; k < SpeedDrops.Count; k++)
                                {
                                    // Player Vacuuming
                                    if (i != SpeedDrops[k].OwnerID)
                                    {
                                        if (this.Player[i].Vacuuming && this.Player[i].Offset.X < SpeedDrops[k].Position.X)
                                        {
                                            Vector2 vnewpos = this.Player[i].Position + this.Player[i].Offset - SpeedDrops[k].Position;
                                            vnewpos.Normalize();

                                            SpeedDrops[k].Velocity = vnewpos * this.Player[i].Speed * 2;
                                        }

                                        // Player Collision Detection
                                        if (i >= 1 && (Animations.GameType == GameType.XboxLiveHost || Animations.GameType == GameType.XboxLiveJoin))
                                        {
                                        }
                                        else
                                        {
                                            // A player with Immunity above 0 ignores drops
                                            // entirely.
                                            if (this.Player[i].Immunity <= 0 && (SpeedDrops[k].Position - this.Player[i].Offset - this.Player[i].Position).Length() < this.Player[i].Rect.Width / 2 + SpeedDrops[k].CollideRect.Width / 2)
                                            {
                                                Rectangle screenRect = new Rectangle((int)(SpeedDrops[k].CollideRect.X - this.Player[i].Offset.X), (int)(SpeedDrops[k].CollideRect.Y - this.Player[i].Offset.Y), SpeedDrops[k].CollideRect.Width, SpeedDrops[k].CollideRect.Height);

                                                // Can't do anything different, just slightly boosts speed
                                                if (SpeedDrops[k].Collectible && OddsNEnds.IsCollidingPerPixel(this.Player[i].Texture, this.Player[i].Rect, this.Player[i].Rotation, SpeedDrops[k].Texture, screenRect, 0, false))
                                                {
                                                    // A drop pulls speed a quarter of the way toward its
                                                    // BoostAmount, then adds 1.5. At Speed 100 and boost
                                                    // 120, speed becomes 100 + 5 + 1.5 = 106.5. A boost
                                                    // of 80 gives 100 - 5 + 1.5 = 96.5, so a low drop
                                                    // slows the player.
                                                    this.Player[i].Speed += (SpeedDrops[k].BoostAmount - this.Player[i].Speed) / 4 + 1.5f;

                                                    // A drop with PlayerRotation at or below -PiOver2
                                                    // leaves the player's heading alone. Any other value
                                                    // sets the heading directly.
                                                    if (SpeedDrops[k].PlayerRotation > -MathHelper.PiOver2)
                                                        this.Player[i].Rotation = SpeedDrops[k].PlayerRotation;

                                                    SpeedDrops[k].Collectible = false;
                                                    if (Animations.gameMenu != GameMenu.Finished)
                                                        NetworkData += "^P*SpeedDrop*" + SpeedDrops[k].ID;
                                                }
                                            }
                                        }
                                    }

                                    if (AbleToUpdate)
                                    {
                                        if (SpeedDrops[k].Update(Switching))
                                            SpeedDrops.Remove(SpeedDrops[k]);
                                        else
                                        {
                                            if (SpeedDrops[k].CollideRect.Right < this.Player[frontplayer].Offset.X)
                                                SpeedDrops.Remove(SpeedDrops[k]);
                                        }
                                    }
                                }//Update SpeedDrop Stuff

                                // If player is vacuuming, and the counter is done, create more speeddrops
                                if (i >= 1 && (Animations.GameType == GameType.XboxLiveHost || Animations.GameType == GameType.XboxLiveJoin))
                                {
                                }
                                else
                                {
                                    // A locally controlled, vacuuming player leaves a trail of
                                    // drops. One is placed at its world position whenever
                                    // SpeedDropCounter has run down, unless that player is out.
                                    if (this.Player[i].Vacuuming)
                                    {
                                        // This method only reloads SpeedDropCounter from
                                        // MaxSpeedDropCounter and never counts it down.
                                        if (this.Player[i].SpeedDropCounter <= 0 && !this.Player[i].GameOver)
                                        {

                                            SpeedDrop newspeeddrop = new SpeedDrop(base.Game.GraphicsDevice, random.Next(), base.Game.Content, Animations.PlayerColor[i],
                                                this.Player[i].Rotation, i, this.Player[i].Speed, this.Player[i].Rotation);

                                            // The drop is placed at Offset plus Position, the
                                            // player's world position, so other players meet it as
                                            // they scroll past.
                                            newspeeddrop.Position = this.Player[i].Offset + this.Player[i].Position;

                                            SpeedDrops.Add(newspeeddrop);
                                            this.Player[i].SpeedDropCounter = this.Player[i].MaxSpeedDropCounter;

                                            if (Animations.GameType == GameType.XboxLiveHost || Animations.GameType == GameType.XboxLiveJoin)
                                            {
                                                // Only in Xbox Live games is the new drop queued as
                                                // a ^SpeedDrop record with position, rotation, boost
                                                // and ID.
                                                NetworkData += "^SpeedDrop*" + newspeeddrop.Position.X + "*" + newspeeddrop.Position.Y +
                                                    "*" + newspeeddrop.Rotation + "*" + newspeeddrop.BoostAmount + "*" + newspeeddrop.ID;
                                            }
                                        }
                                    }
                                }

                                // Fast turns follow the vacuum rules: pulled at any stage, taken
                                // at stage 2 or above, setting FastTurn and adding
                                // PowerAddedFromPowers.
                                for (int k = 0; k < FastTurns.Count; k++)
                                {
                                    // Player Vacuuming
                                    if (this.Player[i].Vacuuming && this.Player[i].Offset.X < FastTurns[k].Position.X)
                                    {
                                        Vector2 vnewpos = this.Player[i].Position + this.Player[i].Offset - FastTurns[k].Position;
                                        vnewpos.Normalize();

                                        FastTurns[k].Velocity = vnewpos * this.Player[i].Speed * 2;
                                    }

                                    // Player Collision Detection
                                    if (i >= 1 && (Animations.GameType == GameType.XboxLiveHost || Animations.GameType == GameType.XboxLiveJoin))
                                    {
                                    }
                                    else
                                    {
                                        if ((FastTurns[k].Position - this.Player[i].Offset - this.Player[i].Position).Length() < this.Player[i].Rect.Width / 2 + FastTurns[k].CollideRect.Width / 2)
                                        {
                                            Rectangle screenRect = new Rectangle((int)(FastTurns[k].CollideRect.X - this.Player[i].Offset.X), (int)(FastTurns[k].CollideRect.Y - this.Player[i].Offset.Y), FastTurns[k].CollideRect.Width, FastTurns[k].CollideRect.Height);

                                            // As with the other power items, a lower-stage player
                                            // neither takes the item nor uses it up.
                                            if (this.Player[i].VirusUpgradeStage >= 2)
                                            {
                                                if (FastTurns[k].Collectible && OddsNEnds.IsCollidingPerPixel(this.Player[i].Texture, this.Player[i].Rect, this.Player[i].Rotation, FastTurns[k].Texture, screenRect, FastTurns[k].Rotation, !this.Player[i].Vacuuming))
                                                {
                                                    this.Player[i].FastTurn = true;
                                                    this.Player[i].PowerMeter.Count += PowerAddedFromPowers;
                                                    this.Player[i].Power += PowerAddedFromPowers;

                                                    FastTurns[k].Collectible = false;
                                                    if (Animations.gameMenu != GameMenu.Finished)
                                                    {
                                                        NetworkData += "^P*FastTurn*" + FastTurns[k].ID;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    if (AbleToUpdate)
                                    {
                                        if (FastTurns[k].Update(TimeStopping))
                                            FastTurns.Remove(FastTurns[k]);
                                        else
                                        {
                                            if (FastTurns[k].CollideRect.Right < this.Player[frontplayer].Offset.X)
                                                FastTurns.Remove(FastTurns[k]);

                                        }
                                    }
                                }//Update Fast Turn Stuff

                                // Stun rods cannot be pulled by a vacuum. Any locally controlled
                                // player who touches one is stunned.
                                for (int k = 0; k < StunRods.Count; k++)
                                {
                                    // Player Collision Detection
                                    if (i >= 1 && (Animations.GameType == GameType.XboxLiveHost || Animations.GameType == GameType.XboxLiveJoin))
                                    {
                                    }
                                    else
                                    {
                                        if ((StunRods[k].Position - this.Player[i].Offset - this.Player[i].Position).Length() < this.Player[i].Rect.Width / 2 + StunRods[k].CollideRect.Width / 2)
                                        {
                                            Rectangle screenRect = new Rectangle((int)(StunRods[k].CollideRect.X - this.Player[i].Offset.X), (int)(StunRods[k].CollideRect.Y - this.Player[i].Offset.Y), StunRods[k].CollideRect.Width, StunRods[k].CollideRect.Height);

                                            if (StunRods[k].Collectible && OddsNEnds.IsCollidingPerPixel(this.Player[i].Texture, this.Player[i].Rect, this.Player[i].Rotation, StunRods[k].Texture, screenRect, 0, false))
                                            {
                                                this.Player[i].Stunned = true;

                                                // Stuns stack. With StunDuration 60 and 20 frames
                                                // left, the total becomes 80, while a fresh stun
                                                // gets 60.
                                                if (this.Player[i].StunnedFrame > 0)
                                                    this.Player[i].StunnedFrame += StunDuration;
                                                else
                                                    this.Player[i].StunnedFrame = StunDuration;

                                                StunRods[k].Collectible = false;
                                                if (Animations.gameMenu != GameMenu.Finished)
                                                    NetworkData += "^P*StunRod*" + StunRods[k].ID;
                                            }
                                        }
                                    }

                                    if (AbleToUpdate)
                                    {
                                        if (StunRods[k].Update(TimeStopping))
                                            StunRods.Remove(StunRods[k]);
                                        else
                                        {
                                            if (StunRods[k].CollideRect.Right < this.Player[frontplayer].Offset.X)
                                                StunRods.Remove(StunRods[k]);
                                        }
                                    }
                                }//Update Stun Rod Stuff

                                // While stunned, players at stage 2 or above gain 0.2 power per
                                // pass, and the stun counts down. The steering code below ignores
                                // input and turns off all three abilities during a stun.
                                if (this.Player[i].Stunned)
                                {
                                    if (this.Player[i].VirusUpgradeStage >= 2)
                                    {
                                        this.Player[i].Power += .2f;
                                        this.Player[i].PowerMeter.Count += .2f;
                                    }

                                    this.Player[i].StunnedFrame--;

                                    if (this.Player[i].StunnedFrame <= 0)
                                        this.Player[i].Stunned = false;
                                }

                                // Flash mines use distance tests only, without a per-pixel check,
                                // and cannot be pulled by a vacuum.
                                for (int k = 0; k < FlashMines.Count; k++)
                                {
                                    // Player Collision Detection
                                    if (i >= 1 && (Animations.GameType == GameType.XboxLiveHost || Animations.GameType == GameType.XboxLiveJoin))
                                    {
                                    }
                                    else
                                    {
                                        if ((FlashMines[k].Position - this.Player[i].Offset - this.Player[i].Position).Length() < this.Player[i].Rect.Width / 2 + FlashMines[k].CollideRect.Width / 2)
                                        {
                                            // A player already flashed cannot be flashed again
                                            // until FlashFrame runs out. A second mine during a
                                            // flash stays collectible.
                                            if (!this.Player[i].Flashed && FlashMines[k].Collectible
                                                && (this.Player[i].Position + this.Player[i].Offset - FlashMines[k].Position).Length() < FlashMines[k].Texture.Width * 4)
                                            {
                                                this.Player[i].Flashed = true;
                                                this.Player[i].FlashTexture = null;
                                                // Unlike stuns, flashes do not stack. A new flash
                                                // always starts from the full FlashDuration, and
                                                // FlashTexture is cleared.
                                                this.Player[i].FlashFrame = FlashDuration;

                                                FlashMines[k].Collectible = false;
                                                // The stats counter goes up even when the race is
                                                // Finished; only the network record is held back
                                                // then.
                                                playerData[i].Flashed++;

                                                if (Animations.gameMenu != GameMenu.Finished)
                                                    NetworkData += "^P*FlashMine*" + FlashMines[k].ID;
                                            }
                                        }
                                    }

                                    if (AbleToUpdate)
                                    {
                                        if (FlashMines[k].Update(TimeStopping))
                                            FlashMines.Remove(FlashMines[k]);
                                        else
                                        {
                                            if (FlashMines[k].CollideRect.Right < this.Player[frontplayer].Offset.X)
                                                FlashMines.Remove(FlashMines[k]);
                                        }
                                    }
                                }//Update Flash Mine Stuff

                                // FlashFrame counts down once per pass. At 0 or below, the flash
                                // ends and FlashTexture is cleared again.
                                if (this.Player[i].Flashed)
                                {
                                    this.Player[i].FlashFrame--;

                                    if (this.Player[i].FlashFrame <= 0)
                                    {
                                        this.Player[i].Flashed = false;
                                        this.Player[i].FlashTexture = null;
                                    }
                                }

                                // Large plaque has no remote-slot skip, so every player, including
                                // remote slots in Xbox Live games, is tested. A hit ends that
                                // player's run.
                                for (int k = 0; k < LargePlaqueBlobs.Count; k++)
                                {
                                    // Plaque Blob Collision Detection
                                    if ((LargePlaqueBlobs[k].Position - this.Player[i].Offset - this.Player[i].Position).Length() < this.Player[i].Rect.Width / 2 + LargePlaqueBlobs[k].CollideRect.Width / 2)
                                    {
                                        Rectangle screenRect = new Rectangle((int)(LargePlaqueBlobs[k].CollideRect.X - this.Player[i].Offset.X), (int)(LargePlaqueBlobs[k].CollideRect.Y - this.Player[i].Offset.Y), LargePlaqueBlobs[k].CollideRect.Width, LargePlaqueBlobs[k].CollideRect.Height);

                                        // The per-pixel test uses CollideText for this blob, not
                                        // Texture.
                                        if (LargePlaqueBlobs[k].Collectible && OddsNEnds.IsCollidingPerPixel(this.Player[i].Texture, this.Player[i].Rect, this.Player[i].Rotation, LargePlaqueBlobs[k].CollideText, screenRect, LargePlaqueBlobs[k].Rotation, false))
                                        {
                                            this.Player[i].GameOver = true;
                                            LargePlaqueBlobs[k].Velocity = Vector2.Zero;
                                            LargePlaqueBlobs[k].Frozen = true;
                                        }
                                    }

                                    if (AbleToUpdate)
                                    {
                                        if (LargePlaqueBlobs[k].Update(TimeStopping))
                                            LargePlaqueBlobs.Remove(LargePlaqueBlobs[k]);
                                        else
                                        {
                                            if (LargePlaqueBlobs[k].CollideRect.Right < this.Player[frontplayer].Offset.X)
                                            {
                                                LargePlaqueBlobs.Remove(LargePlaqueBlobs[k]);
                                                // A launch ends when the large blob falls behind the
                                                // rearmost player. This lets the random small-plaque
                                                // spawn below run again.
                                                PlaqueLaunching = false;
                                            }
                                        }
                                    }
                                }

                                // Small plaque kills on contact like large plaque, but it bounces
                                // off floor and ceiling, and only its own Update removes it.
                                for (int k = 0; k < SmallPlaqueBlobs.Count; k++)
                                {
                                    // Plaque Blob Collision Detection
                                    if ((SmallPlaqueBlobs[k].Position - this.Player[i].Offset - this.Player[i].Position).Length() < this.Player[i].Rect.Width / 2 + SmallPlaqueBlobs[k].CollideRect.Width / 2)
                                    {
                                        Rectangle screenRect = new Rectangle((int)(SmallPlaqueBlobs[k].CollideRect.X - this.Player[i].Offset.X), (int)(SmallPlaqueBlobs[k].CollideRect.Y - this.Player[i].Offset.Y), SmallPlaqueBlobs[k].CollideRect.Width, SmallPlaqueBlobs[k].CollideRect.Height);

                                        if (SmallPlaqueBlobs[k].Collectible && OddsNEnds.IsCollidingPerPixel(this.Player[i].Texture, this.Player[i].Rect, this.Player[i].Rotation, SmallPlaqueBlobs[k].Texture, screenRect, SmallPlaqueBlobs[k].Rotation, false))
                                        {
                                            this.Player[i].GameOver = true;
                                            SmallPlaqueBlobs[k].Frozen = true;
                                            SmallPlaqueBlobs[k].Velocity = Vector2.Zero;
                                        }
                                    }

                                    //Plaque bounce from hitting walls
                                    if (SmallPlaqueBlobs[k].Position.Y + SmallPlaqueBlobs[k].CollideRect.Height / 2 > view.TitleSafeArea.Y + view.TitleSafeArea.Height - background.Bottom.Height)
                                    {
                                        // The same tile lookup as the white cells. This bounce is
                                        // not gated by AbleToUpdate, so it is checked on every
                                        // player's pass.
                                        int move = (int)SmallPlaqueBlobs[k].Position.X / background.Bottom.Width;
                                        Texture2D tile = background.TextureBottom[move % background.TextureBottom.Length];

                                        if (OddsNEnds.IsCollidingPerPixel(tile, new Rectangle((move * tile.Width) + tile.Width / 2,
                                            view.TitleSafeArea.Y + view.TitleSafeArea.Height - (tile.Height / 2), tile.Width,
                                            tile.Height), 0, SmallPlaqueBlobs[k].Texture, SmallPlaqueBlobs[k].CollideRect, SmallPlaqueBlobs[k].Rotation, false))
                                        {
                                            SmallPlaqueBlobs[k].Velocity.Y *= -1;
                                            SmallPlaqueBlobs[k].Position = SmallPlaqueBlobs[k].Position + (SmallPlaqueBlobs[k].Velocity * 3);
                                        }
                                    }
                                    else if (SmallPlaqueBlobs[k].Position.Y - SmallPlaqueBlobs[k].CollideRect.Height / 2 < view.TitleSafeArea.Y + background.Top.Height)
                                    {
                                        int move = (int)SmallPlaqueBlobs[k].Position.X / background.Bottom.Width;
                                        Texture2D tile = background.TextureTop[move % background.TextureBottom.Length];

                                        if (OddsNEnds.IsCollidingPerPixel(tile, new Rectangle((move * tile.Width) + tile.Width / 2,
                                            view.TitleSafeArea.Y + tile.Height / 2, tile.Width, tile.Height), 0, SmallPlaqueBlobs[k].Texture, SmallPlaqueBlobs[k].CollideRect, SmallPlaqueBlobs[k].Rotation, false))
                                        {
                                            SmallPlaqueBlobs[k].Velocity.Y *= -1;
                                            SmallPlaqueBlobs[k].Position = SmallPlaqueBlobs[k].Position + (SmallPlaqueBlobs[k].Velocity * 3);
                                        }
                                    }

                                    // Small Blob Updating
                                    if (AbleToUpdate)
                                    {
                                        // Small blobs have no cull behind the rearmost player;
                                        // they leave the list only when Update returns true.
                                        if (SmallPlaqueBlobs[k].Update(TimeStopping))
                                            SmallPlaqueBlobs.Remove(SmallPlaqueBlobs[k]);
                                    }
                                }//Update Small Plaque Blob Stuff

                                // Amino acids can be pulled and taken at any stage, and each adds
                                // AminoAcidBoost to speed.
                                for (int k = 0; k < AminoAcids.Count; k++)
                                {
                                    // Player Vacuuming
                                    if (this.Player[i].Vacuuming && this.Player[i].Offset.X < AminoAcids[k].Position.X)
                                    {
                                        Vector2 vnewpos = this.Player[i].Position + this.Player[i].Offset - AminoAcids[k].Position;
                                        vnewpos.Normalize();

                                        AminoAcids[k].Velocity = vnewpos * this.Player[i].Speed * 2;
                                    }

                                    // Player Collision Detection
                                    if (i >= 1 && (Animations.GameType == GameType.XboxLiveHost || Animations.GameType == GameType.XboxLiveJoin))
                                    {
                                    }
                                    else
                                    {
                                        if ((AminoAcids[k].Position - this.Player[i].Offset - this.Player[i].Position).Length() < this.Player[i].Rect.Width / 2 + AminoAcids[k].CollideRect.Width / 2)
                                        {
                                            Rectangle screenRect = new Rectangle((int)(AminoAcids[k].CollideRect.X - this.Player[i].Offset.X), (int)(AminoAcids[k].CollideRect.Y - this.Player[i].Offset.Y), AminoAcids[k].CollideRect.Width, AminoAcids[k].CollideRect.Height);

                                            // The per-pixel test uses the animation frame being
                                            // shown, so the hit shape follows the animation. Frame
                                            // is cut to an int index.
                                            if (AminoAcids[k].Collectible && OddsNEnds.IsCollidingPerPixel(this.Player[i].Texture, this.Player[i].Rect, this.Player[i].Rotation,
                                                AminoAcid.Animation[(int)AminoAcids[k].Frame], screenRect, 0, !this.Player[i].Vacuuming))
                                            {
                                                // The speed boost applies even when the race is
                                                // Finished, while TotalDNA and the network record
                                                // stop then.
                                                this.Player[i].Speed += AminoAcidBoost;
                                                AminoAcids[k].Collectible = false;
                                                if (Animations.gameMenu != GameMenu.Finished)
                                                {
                                                    this.Player[i].TotalDNA++;
                                                    NetworkData += "^P*AminoAcid*" + AminoAcids[k].ID;
                                                }
                                            }
                                        }
                                    }

                                    if (AbleToUpdate)
                                    {
                                        if (AminoAcids[k].Update(TimeStopping))
                                            AminoAcids.Remove(AminoAcids[k]);
                                        else
                                        {
                                            if (AminoAcids[k].CollideRect.Right < this.Player[frontplayer].Offset.X)
                                            {
                                                AminoAcids.Remove(AminoAcids[k]);
                                            }
                                        }
                                    }
                                }//Update Amino Acid Stuff

                                //Tell background about moving
                                background.Recalc(this.Player[i].Offset, this.Player[i].Position.X, view);

                                //Check player collisions with walls and ground
                                if (this.Player[i].Rect.Top < view.TitleSafeArea.Y || this.Player[i].Rect.Bottom > view.TitleSafeArea.Y + view.TitleSafeArea.Height)
                                {
                                    // A rect crossing the top or bottom of the title-safe area
                                    // ends the run at once, without a pixel test. Remote slots in
                                    // Xbox Live games are skipped, and WallHit is not set once the
                                    // race is Finished.
                                    if (!this.Player[i].GameOver)
                                    {
                                        if (!(i >= 1 && (Animations.GameType == GameType.XboxLiveHost || Animations.GameType == GameType.XboxLiveJoin)))
                                        {
                                            seGroundCollision.Play();
                                            this.Player[i].GameOver = true;
                                            if (Animations.gameMenu != GameMenu.Finished)
                                                this.Player[i].WallHit = true;
                                        }
                                    }
                                }
                                else if (this.Player[i].Rect.Center.Y + this.Player[i].Rect.Width / 2 * (float)Math.Sin(MathHelper.ToRadians(22.5f)) > view.TitleSafeArea.Y + view.TitleSafeArea.Height - background.BottomRect.Height)
                                {
                                    // Near the floor band, the reach is half the width times sin
                                    // 22.5 degrees, about 0.383. A virus 80 wide reaches about 15
                                    // pixels past its centre. The run then ends only if the
                                    // per-pixel test against background.Bottom returns false.
                                    if (this.Player[i].Rect.Center.Y <= view.TitleSafeArea.Y + view.TitleSafeArea.Height 
                                        && !OddsNEnds.IsCollidingPerPixel(this.Player[i].Texture, this.Player[i].Rect, this.Player[i].Rotation,
                                            background.Bottom, background.BottomRect, 0, false) && !this.Player[i].GameOver)
                                    {
                                        if (!(i >= 1 && (Animations.GameType == GameType.XboxLiveHost || Animations.GameType == GameType.XboxLiveJoin)))
                                        {
                                            seGroundCollision.Play();
                                            this.Player[i].GameOver = true;
                                            if (Animations.gameMenu != GameMenu.Finished)
                                                this.Player[i].WallHit = true;
                                        }
                                    }
                                }
                                else if (this.Player[i].Rect.Center.Y - this.Player[i].Rect.Width / 2 * (float)Math.Sin(MathHelper.ToRadians(22.5f)) < view.TitleSafeArea.Y + background.Top.Height)
                                {
                                    // The ceiling case mirrors the floor. The centre must still be
                                    // inside the title-safe top, and the run ends only when the
                                    // per-pixel test against background.Top returns false.
                                    if (this.Player[i].Rect.Center.Y >= view.TitleSafeArea.Y &&
                                        !OddsNEnds.IsCollidingPerPixel(this.Player[i].Texture, this.Player[i].Rect, this.Player[i].Rotation,
                                            background.Top, background.TopRect, 0, false) && !this.Player[i].GameOver)
                                    {
                                        if (!(i >= 1 && (Animations.GameType == GameType.XboxLiveHost || Animations.GameType == GameType.XboxLiveJoin)))
                                        {
                                            seGroundCollision.Play();
                                            this.Player[i].GameOver = true;
                                            if (Animations.gameMenu != GameMenu.Finished)
                                                this.Player[i].WallHit = true;
                                        }
                                    }
                                }

                                //Change PowerMeter
                                if (this.Player[i].Vacuuming)
                                {
                                    // Active abilities drain Power once per pass and copy it into
                                    // the meter, which also brings the meter back in line after
                                    // pickups. At 0.1 per pass, a Power of 10 lasts 100 passes of
                                    // vacuuming. Power is held at 0 and the ability ends.
                                    this.Player[i].Power -= 0.1f;
                                    this.Player[i].PowerMeter.Count = this.Player[i].Power;
                                    if (this.Player[i].Power <= 0) { this.Player[i].Power = 0; this.Player[i].Vacuuming = false; }
                                }
                                if (this.Player[i].FastTurning)
                                {
                                    this.Player[i].Power -= 0.05f;
                                    this.Player[i].PowerMeter.Count = this.Player[i].Power;
                                    if (this.Player[i].Power <= 0) { this.Player[i].Power = 0; this.Player[i].FastTurning = false; }
                                }
                                if (this.Player[i].TimeStopping)
                                {
                                    this.Player[i].Power -= 0.05f;
                                    this.Player[i].PowerMeter.Count = this.Player[i].Power;
                                    if (this.Player[i].Power <= 0) { this.Player[i].Power = 0; this.Player[i].TimeStopping = false; }
                                }

                                // SwitchCount drops by 2 / Players on each pass, so 2 per frame
                                // whatever the player count. With two players, each pass takes 1
                                // off. It is not held at 0 here, which is why the pickup test
                                // checks <= 0.
                                SwitchCount -= (2f / Players);
                                if (SwitchCount == 0)
                                {
                                    // The rotation steps by 90 degrees only on a pass where
                                    // SwitchCount lands exactly on 0. SwitchingTime 300 with steps
                                    // of 1 gets there after 300 passes. The angle wraps back below
                                    // 360 degrees.
                                    CurrentRotation += MathHelper.ToRadians(90);
                                    if (CurrentRotation >= MathHelper.ToRadians(360))
                                        CurrentRotation -= MathHelper.ToRadians(360);
                                }
                            }
                            #endregion

                            // TimeStopping is collected from all players on every pass. Items
                            // updated on the first pass of a frame therefore see the value
                            // collected during the previous frame.
                            TimeStopping = false;
                            for (int k = 0; k < Players; k++)
                            {
                                if (this.Player[k].TimeStopping)
                                    TimeStopping = true;
                            }

                            if (Animations.gameMenu == GameMenu.Playing)
                            {
                                #region updating commands
                                // The steering multiplier is 4 on Beginner or Easy and 2.5
                                // otherwise. Fast turning raises it to 6 or 5, and single-player
                                // halves it. Normal single-player fast turning gives 5 / 2 = 2.5.
                                float playerconstant = 1;
                                if (Animations.Difficulty == Difficulty.Beginner || Animations.Difficulty == Difficulty.Easy)
                                    playerconstant = 4;
                                else
                                    playerconstant = 2.5f;

                                // FastTurning, not the FastTurn pickup flag, decides the larger
                                // multiplier.
                                if (this.Player[i].FastTurning)
                                {
                                    if (Animations.Difficulty == Difficulty.Beginner || Animations.Difficulty == Difficulty.Easy)
                                        playerconstant = 6;
                                    else
                                        playerconstant = 5;
                                }

                                // The centring branches below double this value again in
                                // single-player, so a straightening virus gets back the full
                                // two-player rate.
                                if (Animations.GameType == GameType.SinglePlayer)
                                    playerconstant /= 2;

                                // Only locally controlled players who are still in the race can
                                // steer, shoot or pause. A connected gamepad takes priority over
                                // the keyboard.
                                if (!(i >= 1 && (Animations.GameType == GameType.XboxLiveHost || Animations.GameType == GameType.XboxLiveJoin)) && !this.Player[i].GameOver)
                                {
                                    if (this.Player[i].gs.IsConnected)
                                    {
                                        if (Animations.GameType == GameType.SinglePlayer && Animations.SinglePlayerGameType == SinglePlayerGameType.Shooter)
                                        {
                                            // The A button fires forward. The bullet goes at Speed
                                            // + 30 along the heading, with the X part forced
                                            // positive by Abs. At Speed 20 and heading 0, the
                                            // velocity is (50, 0).
                                            if (this.Player[i].gs.IsButtonDown(Buttons.A))
                                            {
                                                if (BulletCounter <= 0)
                                                {
                                                    BulletCounter = MaxBulletCounter;
                                                    Bullet newbullet = new Bullet(base.Game.GraphicsDevice, random.Next(), base.Game.Content, new Color(this.Player[i].FillColor.R,
                                                        this.Player[i].FillColor.G, this.Player[i].FillColor.B, (byte)255));
                                                    // Because of the Abs on the cosine, bullets from
                                                    // this button never travel left.
                                                    newbullet.Velocity = new Vector2((this.Player[i].Speed + 30)
                                                        * (float)Math.Abs(Math.Cos(this.Player[i].Rotation)), (this.Player[i].Speed + 30) * (float)Math.Sin(this.Player[i].Rotation));
                                                    // The bullet starts at the nose, half the virus's
                                                    // width along its heading from its world position.
                                                    newbullet.Position = this.Player[i].Offset + new Vector2(this.Player[i].Position.X, this.Player[i].Position.Y) + new Vector2((this.Player[i].Rect.Width / 2)
                                                        * (float)Math.Cos(this.Player[i].Rotation), this.Player[i].Rect.Width / 2 * (float)Math.Sin(this.Player[i].Rotation));
                                                    newbullet.Rotation = this.Player[i].Rotation;

                                                    Bullets.Add(newbullet);

                                                    Bullet.Shoot.Play();
                                                }
                                            }
                                            else if (this.Player[i].gs.ThumbSticks.Right.Length() > .15f)
                                            {
                                                if (BulletCounter <= 0)
                                                {
                                                    // The right stick aims once pushed past 0.15. The
                                                    // direction is normalised, its X is forced to at
                                                    // least 0.15, and it is normalised again. A stick at
                                                    // (-0.5, 0.5) becomes (0.15, 0.707), then about
                                                    // (0.207, 0.978).
                                                    Vector2 newdir = OddsNEnds.NormalizeWithoutNA(this.Player[i].gs.ThumbSticks.Right);

                                                    // The test uses !(X > 0), not X <= 0, so an X that
                                                    // is not a number is also replaced with 0.15.
                                                    if (!(newdir.X > 0))
                                                    {
                                                        newdir.X = .15f;
                                                    }
                                                    newdir = OddsNEnds.NormalizeWithoutNA(newdir);

                                                    // Stick Y is positive when pushed up, while screen Y
                                                    // grows downward, so Y is flipped. The example above
                                                    // leaves at about (0.207, -0.978), nearly straight
                                                    // up.
                                                    newdir.Y *= -1;

                                                    BulletCounter = MaxBulletCounter;

                                                    Bullet newbullet = new Bullet(base.Game.GraphicsDevice, random.Next(), base.Game.Content, new Color(this.Player[i].FillColor.R,
                                                        this.Player[i].FillColor.G, this.Player[i].FillColor.B, (byte)255));

                                                    newbullet.Velocity = new Vector2((this.Player[i].Speed + 30) * newdir.X,
                                                        (this.Player[i].Speed + 30) * newdir.Y);

                                                    newbullet.Position = this.Player[i].Offset + new Vector2(this.Player[i].Position.X, this.Player[i].Position.Y) + new Vector2((this.Player[i].Rect.Width / 2)
                                                        * (float)Math.Cos(this.Player[i].Rotation), this.Player[i].Rect.Width / 2 * (float)Math.Sin(this.Player[i].Rotation));

                                                    // The bullet's rotation comes from its aim direction
                                                    // plus 90 degrees, not from the virus heading as
                                                    // with the A button.
                                                    newbullet.Rotation = OddsNEnds.ATan(newdir) + MathHelper.ToRadians(90);

                                                    Bullets.Add(newbullet);

                                                    Bullet.Shoot.Play();
                                                }
                                            }
                                        }

                                        // A stunned player gets no steering at all; the else
                                        // branch below instead turns off every active ability.
                                        if (!this.Player[i].Stunned)
                                        {
                                            // Steering is measured against CurrentRotation + rot.
                                            // At 0, cos is 1 and sin is 0, so stick X only slides
                                            // the virus sideways on screen and stick Y steers the
                                            // heading. At 90 degrees the two sticks swap roles.
                                            if (Math.Abs(this.Player[i].gs.ThumbSticks.Left.X) > .2f)
                                            {
                                                // Abs(x) / x is the sign of the stick. The virus
                                                // slides 5 units times the cosine of the angle, then
                                                // is clamped between half its width and twice its
                                                // width right of the title-safe edge. With Width 64
                                                // and an edge at 48, the range is 80 to 176.
                                                this.Player[i].Position.X += 5 * (float)(Math.Abs(this.Player[i].gs.ThumbSticks.Left.X) / this.Player[i].gs.ThumbSticks.Left.X) * (float)Math.Cos(CurrentRotation + rot);
                                                if (this.Player[i].Position.X < view.TitleSafeArea.X + this.Player[i].Width / 2f)
                                                    this.Player[i].Position.X = view.TitleSafeArea.X + this.Player[i].Width / 2f;
                                                else if (this.Player[i].Position.X > view.TitleSafeArea.X + this.Player[i].Width * 2)
                                                    this.Player[i].Position.X = view.TitleSafeArea.X + this.Player[i].Width * 2;

                                                // The heading changes by RotationAmount times the
                                                // stick sign, the multiplier and the sine of the
                                                // angle, so at angle 0 stick X does not turn the
                                                // virus.
                                                this.Player[i].Rotation -= this.Player[i].RotationAmount * Math.Abs(this.Player[i].gs.ThumbSticks.Left.X) / this.Player[i].gs.ThumbSticks.Left.X * playerconstant * (float)Math.Sin(CurrentRotation + rot);

                                                // Values below one millionth are set to exactly 0,
                                                // which keeps the Abs(r) / r sign division below
                                                // from working on a tiny remainder.
                                                if (Math.Abs(this.Player[i].Rotation) < 0.000001f)
                                                    this.Player[i].Rotation = 0;

                                                // The heading is capped at plus or minus 22.5
                                                // degrees, or 30 degrees on Beginner and Easy. The
                                                // sign is kept through Abs(r) / r.
                                                if (Animations.Difficulty != Difficulty.Beginner && Animations.Difficulty != Difficulty.Easy)
                                                {
                                                    if (Math.Abs(this.Player[i].Rotation) > MathHelper.ToRadians(22.5f))
                                                        this.Player[i].Rotation = (float)MathHelper.ToRadians(22.5f) * (Math.Abs(this.Player[i].Rotation) / this.Player[i].Rotation);
                                                }
                                                else
                                                {
                                                    if (Math.Abs(this.Player[i].Rotation) > MathHelper.ToRadians(30))
                                                        this.Player[i].Rotation = (float)MathHelper.ToRadians(30) * (Math.Abs(this.Player[i].Rotation) / this.Player[i].Rotation);
                                                }
                                            }
                                            else if (this.Player[i].Rotation != 0f && (float)Math.Abs(Math.Sin(CurrentRotation + rot)) > .5f)
                                            {
                                                if (Animations.GameType == GameType.SinglePlayer)
                                                    playerconstant *= 2;

                                                // With the stick centred and this axis steering
                                                // (|sin| above 0.5), the heading moves toward 0. The
                                                // step is RotationAmount times 22.5 degrees in
                                                // radians times the multiplier. With RotationAmount
                                                // 0.1 and multiplier 2.5, that is about 0.1 radians
                                                // per pass.
                                                this.Player[i].Rotation -= this.Player[i].RotationAmount * (float)((Math.Abs(this.Player[i].Rotation) / this.Player[i].Rotation) * (MathHelper.ToRadians(22.5f))) * playerconstant * (float)Math.Abs(Math.Sin(CurrentRotation + rot));
                                                // Near the end of centring, anything below 0.01
                                                // times the multiplier is set to exactly 0. Without
                                                // this, the fixed-size steps would swing past 0.
                                                if (Math.Abs(this.Player[i].Rotation) < 0.01f * playerconstant)
                                                    this.Player[i].Rotation = 0f;
                                            }

                                            if (Math.Abs(this.Player[i].gs.ThumbSticks.Left.Y) > .2f)
                                            {
                                                // Stick Y follows the same rules with sine and
                                                // cosine swapped. The slide uses minus the sine and
                                                // the turn uses the cosine, so at angle 0 stick Y
                                                // only turns.
                                                this.Player[i].Position.X += 5 * (float)((Math.Abs(this.Player[i].gs.ThumbSticks.Left.Y) / this.Player[i].gs.ThumbSticks.Left.Y) * (-(float)Math.Sin(CurrentRotation + rot)));
                                                if (this.Player[i].Position.X < view.TitleSafeArea.X + this.Player[i].Width / 2f)
                                                    this.Player[i].Position.X = view.TitleSafeArea.X + this.Player[i].Width / 2f;
                                                else if (this.Player[i].Position.X > view.TitleSafeArea.X + this.Player[i].Width * 2)
                                                    this.Player[i].Position.X = view.TitleSafeArea.X + this.Player[i].Width * 2;

                                                // The heading change for stick Y uses the same
                                                // multiplier, dead zone, near-zero cut and caps as
                                                // stick X.
                                                this.Player[i].Rotation -= this.Player[i].RotationAmount * Math.Abs(this.Player[i].gs.ThumbSticks.Left.Y) / this.Player[i].gs.ThumbSticks.Left.Y * playerconstant * (float)Math.Cos(CurrentRotation + rot);

                                                if (Math.Abs(this.Player[i].Rotation) < 0.000001f)
                                                    this.Player[i].Rotation = 0;

                                                if (Animations.Difficulty != Difficulty.Beginner && Animations.Difficulty != Difficulty.Easy)
                                                {
                                                    if (Math.Abs(this.Player[i].Rotation) > MathHelper.ToRadians(22.5f))
                                                        this.Player[i].Rotation = (float)MathHelper.ToRadians(22.5f) * (Math.Abs(this.Player[i].Rotation) / this.Player[i].Rotation);
                                                }
                                                else
                                                {
                                                    if (Math.Abs(this.Player[i].Rotation) > MathHelper.ToRadians(30))
                                                        this.Player[i].Rotation = (float)MathHelper.ToRadians(30) * (Math.Abs(this.Player[i].Rotation) / this.Player[i].Rotation);
                                                }
                                            }
                                            else if (this.Player[i].Rotation != 0f && (float)Math.Abs(Math.Cos(CurrentRotation + rot)) > .5f)
                                            {
                                                if (Animations.GameType == GameType.SinglePlayer)
                                                    playerconstant *= 2;

                                                this.Player[i].Rotation -= this.Player[i].RotationAmount * (float)((Math.Abs(this.Player[i].Rotation) / this.Player[i].Rotation) * (MathHelper.ToRadians(22.5f))) * playerconstant * (float)Math.Abs(Math.Cos(CurrentRotation + rot));
                                                if (Math.Abs(this.Player[i].Rotation) < 0.01f * playerconstant)
                                                    this.Player[i].Rotation = 0f;
                                            }
                                        }
                                        else
                                        {
                                            // Being stunned cancels vacuuming, fast turning and
                                            // time stopping, without refunding power.
                                            this.Player[i].Vacuuming = false;
                                            this.Player[i].FastTurning = false;
                                            this.Player[i].TimeStopping = false;
                                        }

                                        // Start pauses only on the frame it goes down. isPaused
                                        // marks this as a player pause, which the pause handler
                                        // below needs before it will resume.
                                        if (this.Player[i].gs.IsButtonDown(Buttons.Start) && this.Player[i].PrevGS.IsButtonUp(Buttons.Start))
                                        {
                                            Animations.gameMenu = GameMenu.Paused;
                                            isPaused = true;
                                        }
                                    }
                                    else
                                    {
                                        // Only player 1 can do this
                                        if ((i == 0 && (Animations.GameType == GameType.XboxLiveHost ||
                                            Animations.GameType == GameType.XboxLiveJoin || Animations.GameType == GameType.SinglePlayer))
                                            || (i == 1 && Animations.GameType == GameType.TwoPlayer))
                                        {
                                            // The keyboard drives slot 0 in Xbox Live and
                                            // single-player games, and slot 1 in two-player games.
                                            // So in two-player the keyboard stands in for the
                                            // second pad, and slot 0 gets no keyboard control.
                                            // Space fires at a fixed 50, not Speed + 30.
                                            if (Animations.GameType == GameType.SinglePlayer && Animations.SinglePlayerGameType == SinglePlayerGameType.Shooter)
                                            {
                                                if (this.Player[i].ks.IsKeyDown(Keys.Space))
                                                {
                                                    if (BulletCounter <= 0)
                                                    {
                                                        BulletCounter = MaxBulletCounter;
                                                        Bullet newbullet = new Bullet(base.Game.GraphicsDevice, random.Next(), base.Game.Content, new Color(this.Player[i].FillColor.R,
                                                            this.Player[i].FillColor.G, this.Player[i].FillColor.B, (byte)255));
                                                        // As with the A button, the cosine is made positive,
                                                        // so keyboard shots always go right.
                                                        newbullet.Velocity = new Vector2(50 * (float)Math.Abs(Math.Cos(this.Player[i].Rotation)), 50 * (float)Math.Sin(this.Player[i].Rotation));
                                                        newbullet.Position = this.Player[i].Offset + this.Player[i].Position + new Vector2(this.Player[i].Rect.Width / 2 * (float)Math.Cos(this.Player[i].Rotation),
                                                            this.Player[i].Rect.Width / 2 * (float)Math.Sin(this.Player[i].Rotation));
                                                        newbullet.Rotation = this.Player[i].Rotation;

                                                        Bullets.Add(newbullet);

                                                        Bullet.Shoot.Play();
                                                    }
                                                }
                                            }

                                            if (!this.Player[i].Stunned)
                                            {
                                                if (this.Player[i].ks.IsKeyDown(Keys.Left))
                                                {
                                                    // Left slides by minus 5 times the cosine and turns
                                                    // by plus the sine, the reverse of Right. The clamp
                                                    // and near-zero rules match the gamepad.
                                                    this.Player[i].Position.X -= 5 * (float)Math.Cos(CurrentRotation + rot);
                                                    if (this.Player[i].Position.X < view.TitleSafeArea.X + this.Player[i].Width / 2f)
                                                        this.Player[i].Position.X = view.TitleSafeArea.X + this.Player[i].Width / 2f;
                                                    else if (this.Player[i].Position.X > view.TitleSafeArea.X + this.Player[i].Width * 2)
                                                        this.Player[i].Position.X = view.TitleSafeArea.X + this.Player[i].Width * 2;

                                                    // At angle 0 the sine is 0, so Left and Right only
                                                    // slide the virus sideways. At 90 degrees they steer
                                                    // instead.
                                                    this.Player[i].Rotation += this.Player[i].RotationAmount * playerconstant * (float)Math.Sin(CurrentRotation + rot);

                                                    if (Math.Abs(this.Player[i].Rotation) < 0.000001f)
                                                        this.Player[i].Rotation = 0;

                                                    if (Animations.Difficulty != Difficulty.Beginner && Animations.Difficulty != Difficulty.Easy)
                                                    {
                                                        if (Math.Abs(this.Player[i].Rotation) > MathHelper.ToRadians(22.5f))
                                                            this.Player[i].Rotation = (float)MathHelper.ToRadians(22.5f) * (Math.Abs(this.Player[i].Rotation) / this.Player[i].Rotation);
                                                    }
                                                    else
                                                    {
                                                        if (Math.Abs(this.Player[i].Rotation) > MathHelper.ToRadians(30))
                                                            this.Player[i].Rotation = (float)MathHelper.ToRadians(30) * (Math.Abs(this.Player[i].Rotation) / this.Player[i].Rotation);
                                                    }
                                                }

                                                if (this.Player[i].ks.IsKeyDown(Keys.Right))
                                                {
                                                    // Right is the mirror of Left; its cap test checks
                                                    // only for Beginner.
                                                    this.Player[i].Position.X += 5 * (float)Math.Cos(CurrentRotation + rot);
                                                    if (this.Player[i].Position.X < view.TitleSafeArea.X + this.Player[i].Width / 2f)
                                                        this.Player[i].Position.X = view.TitleSafeArea.X + this.Player[i].Width / 2f;
                                                    else if (this.Player[i].Position.X > view.TitleSafeArea.X + this.Player[i].Width * 2)
                                                        this.Player[i].Position.X = view.TitleSafeArea.X + this.Player[i].Width * 2;

                                                    this.Player[i].Rotation -= this.Player[i].RotationAmount * playerconstant * (float)Math.Sin(CurrentRotation + rot);

                                                    if (Animations.Difficulty != Difficulty.Beginner)
                                                    {
                                                        if (Math.Abs(this.Player[i].Rotation) > MathHelper.ToRadians(22.5f))
                                                            this.Player[i].Rotation = (float)MathHelper.ToRadians(22.5f) * (Math.Abs(this.Player[i].Rotation) / this.Player[i].Rotation);
                                                    }
                                                    else
                                                    {
                                                        if (Math.Abs(this.Player[i].Rotation) > MathHelper.ToRadians(30))
                                                            this.Player[i].Rotation = (float)MathHelper.ToRadians(30) * (Math.Abs(this.Player[i].Rotation) / this.Player[i].Rotation);
                                                    }
                                                }
                                                else if (this.Player[i].Rotation != 0f && this.Player[i].ks.IsKeyUp(Keys.Right) && this.Player[i].ks.IsKeyUp(Keys.Left))
                                                {
                                                    if (Animations.GameType == GameType.SinglePlayer)
                                                        playerconstant *= 2;

                                                    // Centring for the Left and Right axis runs only
                                                    // when neither key is held, scaled by |sin| of the
                                                    // angle.
                                                    this.Player[i].Rotation -= this.Player[i].RotationAmount * (float)((Math.Abs(this.Player[i].Rotation) / this.Player[i].Rotation) * (MathHelper.ToRadians(22.5f))) * playerconstant * (float)Math.Abs(Math.Sin(CurrentRotation + rot));
                                                    if (Math.Abs(this.Player[i].Rotation) < 0.01f * playerconstant)
                                                        this.Player[i].Rotation = 0f;
                                                }

                                                if (this.Player[i].ks.IsKeyDown(Keys.Down) || this.Player[i].ks.IsKeyDown(Keys.Up))
                                                {
                                                    // When both Up and Down are held, Down wins, because
                                                    // the sign is set to -1 after the default of 1.
                                                    int sign = 1;
                                                    if (this.Player[i].ks.IsKeyDown(Keys.Down))
                                                        sign = -1;

                                                    // Up and Down use the stick Y formulas: the slide
                                                    // uses minus the sine and the turn uses the cosine,
                                                    // so at angle 0 these keys steer the heading.
                                                    this.Player[i].Position.X += 5 * sign * -(float)Math.Sin(CurrentRotation + rot);
                                                    if (this.Player[i].Position.X < view.TitleSafeArea.X + this.Player[i].Width / 2f)
                                                        this.Player[i].Position.X = view.TitleSafeArea.X + this.Player[i].Width / 2f;
                                                    else if (this.Player[i].Position.X > view.TitleSafeArea.X + this.Player[i].Width * 2)
                                                        this.Player[i].Position.X = view.TitleSafeArea.X + this.Player[i].Width * 2;

                                                    // The turn for Up and Down is RotationAmount times
                                                    // the sign, the multiplier and the cosine of the
                                                    // angle, capped the same way.
                                                    this.Player[i].Rotation -= this.Player[i].RotationAmount * sign * playerconstant * (float)Math.Cos(CurrentRotation + rot);

                                                    if (Math.Abs(this.Player[i].Rotation) < 0.000001f)
                                                        this.Player[i].Rotation = 0;

                                                    if (Animations.Difficulty != Difficulty.Beginner && Animations.Difficulty != Difficulty.Easy)
                                                    {
                                                        if (Math.Abs(this.Player[i].Rotation) > MathHelper.ToRadians(22.5f))
                                                            this.Player[i].Rotation = (float)MathHelper.ToRadians(22.5f) * (Math.Abs(this.Player[i].Rotation) / this.Player[i].Rotation);
                                                    }
                                                    else
                                                    {
                                                        if (Math.Abs(this.Player[i].Rotation) > MathHelper.ToRadians(30))
                                                            this.Player[i].Rotation = (float)MathHelper.ToRadians(30) * (Math.Abs(this.Player[i].Rotation) / this.Player[i].Rotation);
                                                    }
                                                }
                                                else if (this.Player[i].Rotation != 0f && this.Player[i].ks.IsKeyUp(Keys.Right) && this.Player[i].ks.IsKeyUp(Keys.Left))
                                                {
                                                    if (Animations.GameType == GameType.SinglePlayer)
                                                        playerconstant *= 2;

                                                    // This centring branch also checks Left and Right,
                                                    // not Up and Down. It uses |cos| of the angle, and
                                                    // the multiplier may already have been doubled by
                                                    // the branch above.
                                                    this.Player[i].Rotation -= this.Player[i].RotationAmount * (float)((Math.Abs(this.Player[i].Rotation) / this.Player[i].Rotation) * (MathHelper.ToRadians(22.5f))) * playerconstant * (float)Math.Abs(Math.Cos(CurrentRotation + rot));
                                                    if (Math.Abs(this.Player[i].Rotation) < 0.01f * playerconstant)
                                                        this.Player[i].Rotation = 0f;
                                                }
                                            }
                                            else
                                            {
                                                this.Player[i].Vacuuming = false;
                                                this.Player[i].FastTurning = false;
                                                this.Player[i].TimeStopping = false;
                                            }

                                            // Escape pauses on the frame it goes down and sets
                                            // isPaused, the same as Start on a gamepad.
                                            if (this.Player[i].ks.IsKeyDown(Keys.Escape) && this.Player[i].PrevKS.IsKeyUp(Keys.Escape))
                                            {
                                                Animations.gameMenu = GameMenu.Paused;
                                                isPaused = true;
                                            }
                                        }
                                    }
                                }
                                #endregion
                            }
                            else if (Animations.gameMenu == GameMenu.Paused)
                            {
                                // Handle paused game
                                if (isPaused)
                                {
                                    // Every player's pass checks for resume and exit, so any
                                    // player can unpause. A gamepad uses Start to resume and Back
                                    // to exit.
                                    if (this.Player[i].gs.IsConnected)
                                    {
                                        if (this.Player[i].gs.IsButtonDown(Buttons.Start) && this.Player[i].PrevGS.IsButtonUp(Buttons.Start))
                                        {
                                            isPaused = false;
                                            Animations.gameMenu = GameMenu.Playing;
                                        }
                                        else if (this.Player[i].gs.IsButtonDown(Buttons.Back) && this.Player[i].PrevGS.IsButtonUp(Buttons.Back))
                                        {
                                            // Leaving disposes any network session before MainMenu
                                            // is called with playerData. If nothing handles
                                            // MainMenu, the exit does nothing and the game stays
                                            // paused.
                                            if (MainMenu != null)
                                            {
                                                if (Animations.networkSession != null)
                                                    Animations.networkSession.Dispose();

                                                MainMenu(playerData);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The keyboard resumes with Enter and leaves the match with Escape.
                                        if (this.Player[i].ks.IsKeyDown(Keys.Enter) && this.Player[i].PrevKS.IsKeyUp(Keys.Enter))
                                        {
                                            isPaused = false;
                                            Animations.gameMenu = GameMenu.Playing;
                                        }
                                        else if (this.Player[i].ks.IsKeyDown(Keys.Escape) && this.Player[i].PrevKS.IsKeyUp(Keys.Escape))
                                        {
                                            if (MainMenu != null)
                                            {
                                                if (Animations.networkSession != null)
                                                    Animations.networkSession.Dispose();

                                                MainMenu(playerData);
                                            }
                                        }
                                    }
                                }
                            }

                            // Blur builds while a player is out or the race is Finished, and is
                            // held at BlurDuration.
                            if (this.Player[i].GameOver || Animations.gameMenu == GameMenu.Finished)
                            {
                                this.Player[i].BlurFrame++;
                                // ^PlayerDied is queued once, for slot 0, on the first blur frame,
                                // and only when that player died before the race finished.
                                if (i == 0 && this.Player[i].GameOver && this.Player[i].BlurFrame == 1 && !(Animations.gameMenu == GameMenu.Finished))
                                    NetworkData += "^PlayerDied";

                                // With BlurDuration 30, the counter stops at 30.
                                if (this.Player[i].BlurFrame > BlurDuration)
                                    this.Player[i].BlurFrame = BlurDuration;
                            }

                            // After the first pass, the item updates and culling above are skipped
                            // for the rest of this frame.
                            AbleToUpdate = false;
                        }

                        #region create new rbc, wbc, and genes stuff
                        // Rank the players, the one furthest ahead gets the hazards
                        int leadplayer = 0;
                        // Players are ranked by Offset.X. The leader gets PositionFromLast equal
                        // to Players, and the last player gets 1.
                        for (int i = 0; i < Players; i++)
                            this.Player[i].PositionFromLast = 0;

                        // Each round picks the furthest player not yet ranked. Ranked players hold
                        // a value above Players - place, so the test leaves them out.
                        for (int place = 0; place < Players; place++)
                        {
                            int best = -1;
                            for (int i = 0; i < Players; i++)
                            {
                                // With offsets 100, 300 and 200: round 0 gives player 1 the value
                                // 3, round 1 gives player 2 the value 2, and round 2 gives player
                                // 0 the value 1. leadplayer ends as 1.
                                if (this.Player[i].PositionFromLast < Players - place
                                    && (best == -1 || this.Player[i].Offset.X > this.Player[best].Offset.X))
                                {
                                    best = i;
                                    if (place == 0)
                                        leadplayer = i;
                                }
                            }

                            // Ranks are assigned by counting down, so the leader gets the highest
                            // value.
                            this.Player[best].PositionFromLast = Players - place;
                        }

                        // A joining Xbox Live machine spawns nothing here; its items come from the
                        // host. The host and local games spawn on every frame that is not paused.
                        if (Animations.GameType != GameType.XboxLiveJoin)
                        {
                            // Spawning also runs during Finished, because only Paused is left out.
                            if (Animations.gameMenu != GameMenu.Paused)
                            {
                                for (int i = 0; i < Players; i++)
                                {
                                    // Each player rolls separately for red cells, powers,
                                    // switchers and amino acids, so a second player doubles the
                                    // chances.
                                    GeneratedVirus ai = this.Player[i];

                                    // Each roll is 1 in (Chance × 20 / Speed), cut to an int.
                                    // NewRBCChance 50 at Speed 20 gives 1 in 50, and at Speed 40
                                    // it gives 1 in 25. If the product cuts to 0 or 1, Random.Next
                                    // returns 0 and an item spawns every frame.
                                    if (NewRBCChance != 0 && random.Next(0, (int)(NewRBCChance * (20 / ai.Speed))) == 0)
                                        LoadRBC(ai);

                                    // The power items are multiplayer only. Single-player modes
                                    // never spawn trinities, vacuums, time stoppers or fast turns.
                                    if (Animations.GameType != GameType.SinglePlayer)
                                    {
                                        if (TrinityChance != 0 && random.Next(0, (int)(TrinityChance * (20 / ai.Speed))) == 0)
                                            LoadTrinity(ai);

                                        if (VacuumChance != 0 && random.Next(0, (int)(VacuumChance * (20 / ai.Speed))) == 0)
                                            LoadVacuum(ai);

                                        if (TimeStopperChance != 0 && random.Next(0, (int)(TimeStopperChance * (20 / ai.Speed))) == 0)
                                            LoadTimeStopper(ai);

                                        if (FastTurnChance != 0 && random.Next(0, (int)(FastTurnChance * (20 / ai.Speed))) == 0)
                                            LoadFastTurn(ai);
                                    }

                                    // Switchers spawn everywhere except the single-player Shooter
                                    // mode.
                                    if (!(Animations.GameType == GameType.SinglePlayer && Animations.SinglePlayerGameType == SinglePlayerGameType.Shooter))
                                    {
                                        if (SwitcherChance != 0 && random.Next(0, (int)(SwitcherChance * (20 / ai.Speed))) == 0)
                                            LoadSwitcher(ai);
                                    }

                                    if (NewAminoAcidChance != 0 && random.Next(0, (int)(NewAminoAcidChance * (20 / ai.Speed))) == 0)
                                        LoadAminoAcid(ai);
                                }

                                // Shooter sets the white cell odds to 250 every frame and rolls
                                // twice for player 0. Level II adds two rolls, and levels III and
                                // Endless add three. This comes on top of the leader roll further
                                // down.
                                if (Animations.GameType == GameType.SinglePlayer && Animations.SinglePlayerGameType == SinglePlayerGameType.Shooter)
                                {
                                    // Setting this here means the leader roll later in the frame
                                    // uses 250 too. TopSpeed and SizeMatters set their own values.
                                    NewWBCChance = 250;
                                    if (NewWBCChance != 0 && random.Next(0, (int)(NewWBCChance * (20 / this.Player[0].Speed))) == 0)
                                        LoadWBC(this.Player[0]);

                                    if (NewWBCChance != 0 && random.Next(0, (int)(NewWBCChance * (20 / this.Player[0].Speed))) == 0)
                                        LoadWBC(this.Player[0]);

                                    if (Animations.SinglePlayerLevel == SinglePlayerLevel.II)
                                    {
                                        if (NewWBCChance != 0 && random.Next(0, (int)(NewWBCChance * (20 / this.Player[0].Speed))) == 0)
                                            LoadWBC(this.Player[0]);

                                        if (NewWBCChance != 0 && random.Next(0, (int)(NewWBCChance * (20 / this.Player[0].Speed))) == 0)
                                            LoadWBC(this.Player[0]);
                                    }
                                    else if (Animations.SinglePlayerLevel == SinglePlayerLevel.III || Animations.SinglePlayerLevel == SinglePlayerLevel.Endless)
                                    {
                                        if (NewWBCChance != 0 && random.Next(0, (int)(NewWBCChance * (20 / this.Player[0].Speed))) == 0)
                                            LoadWBC(this.Player[0]);

                                        if (NewWBCChance != 0 && random.Next(0, (int)(NewWBCChance * (20 / this.Player[0].Speed))) == 0)
                                            LoadWBC(this.Player[0]);

                                        if (NewWBCChance != 0 && random.Next(0, (int)(NewWBCChance * (20 / this.Player[0].Speed))) == 0)
                                            LoadWBC(this.Player[0]);
                                    }
                                }

                                if (Animations.GameType == GameType.SinglePlayer && Animations.SinglePlayerGameType == SinglePlayerGameType.Blind)
                                {
                                    // Blind counts its frames for the blink timer below.
                                    SinglePlayerFrame++;

                                    // Blind rolls six extra red cells per frame. The int is halved
                                    // after the cut, so NewRBCChance 50 at Speed 20 gives 50 / 2 =
                                    // 25 for 1-in-25 odds per roll.
                                    if (NewRBCChance != 0 && random.Next(0, (int)(NewRBCChance * (20 / this.Player[0].Speed)) / 2) == 0)
                                        LoadRBC(this.Player[0]);

                                    if (NewRBCChance != 0 && random.Next(0, (int)(NewRBCChance * (20 / this.Player[0].Speed)) / 2) == 0)
                                        LoadRBC(this.Player[0]);

                                    if (NewRBCChance != 0 && random.Next(0, (int)(NewRBCChance * (20 / this.Player[0].Speed)) / 2) == 0)
                                        LoadRBC(this.Player[0]);

                                    if (NewRBCChance != 0 && random.Next(0, (int)(NewRBCChance * (20 / this.Player[0].Speed)) / 2) == 0)
                                        LoadRBC(this.Player[0]);

                                    if (NewRBCChance != 0 && random.Next(0, (int)(NewRBCChance * (20 / this.Player[0].Speed)) / 2) == 0)
                                        LoadRBC(this.Player[0]);

                                    if (NewRBCChance != 0 && random.Next(0, (int)(NewRBCChance * (20 / this.Player[0].Speed)) / 2) == 0)
                                        LoadRBC(this.Player[0]);

                                    // IEEERemainder rounds to the nearest multiple, so the result
                                    // runs from -15 to 15. Frame 33 gives 3, which is shown. Frame
                                    // 47 gives 47 - 60 = -13, which is hidden.
                                    int blink = (int)Math.IEEERemainder(SinglePlayerFrame, 30d);

                                    if (Animations.SinglePlayerLevel == SinglePlayerLevel.I)
                                    {
                                        if (NewRBCChance != 0 && random.Next(0, (int)(NewRBCChance * (20 / this.Player[0].Speed)) / 2) == 0)
                                            LoadRBC(this.Player[0]);

                                        if (NewRBCChance != 0 && random.Next(0, (int)(NewRBCChance * (20 / this.Player[0].Speed)) / 2) == 0)
                                            LoadRBC(this.Player[0]);

                                        if (blink >= 0 && blink <= 5)
                                        {
                                            this.Player[0].FillColor = new Color(.2f, .2f, .2f, 1);
                                        }
                                        else
                                        {
                                            this.Player[0].FillColor = new Color(0, 0, 0, 0);
                                        }
                                    }
                                    else if (Animations.SinglePlayerLevel == SinglePlayerLevel.II)
                                    {
                                        if (NewRBCChance != 0 && random.Next(0, (int)(NewRBCChance * (20 / this.Player[0].Speed)) / 2) == 0)
                                            LoadRBC(this.Player[0]);

                                        if (NewWBCChance != 0 && random.Next(0, (int)(NewWBCChance * (20 / this.Player[0].Speed))) == 0)
                                            LoadWBC(this.Player[0]);

                                        // On level II, the virus shows as opaque black for
                                        // remainders 0 to 3, 4 frames in 30. The level adds a red
                                        // cell roll and a white cell roll.
                                        if (blink >= 0 && blink <= 3)
                                        {
                                            this.Player[0].FillColor = new Color(0, 0, 0, 255);
                                        }
                                        else
                                        {
                                            this.Player[0].FillColor = new Color(0, 0, 0, 0);
                                        }
                                    }
                                    else if (Animations.SinglePlayerLevel == SinglePlayerLevel.III || Animations.SinglePlayerLevel == SinglePlayerLevel.Endless)
                                    {
                                        if (NewWBCChance != 0 && random.Next(0, (int)(NewWBCChance * (20 / this.Player[0].Speed))) == 0)
                                            LoadWBC(this.Player[0]);

                                        if (NewWBCChance != 0 && random.Next(0, (int)(NewWBCChance * (20 / this.Player[0].Speed))) == 0)
                                            LoadWBC(this.Player[0]);

                                        // Levels III and Endless never show the virus, and add two
                                        // white cell rolls.
                                        this.Player[0].FillColor = new Color(0, 0, 0, 0);
                                    }
                                }

                                // TopSpeed sets the white cell odds to 200, then places speed
                                // drops ahead of the player. The loop repeats while the base odds
                                // value, NewAminoAcidChance × 20 / Speed / 6, is below 2 / g, so
                                // faster players get more drops per frame.
                                if (Animations.GameType == GameType.SinglePlayer && Animations.SinglePlayerGameType == SinglePlayerGameType.TopSpeed)
                                {
                                    NewWBCChance = 200;
                                    int spacing = 0;
                                    int g = 1;
                                    do
                                    {
                                        // inverseOdds is 2 divided by the base odds. With
                                        // NewAminoAcidChance 60 at Speed 100, the base is 2 and
                                        // inverseOdds is 1. At Speed 400 the base is 0.5: the loop
                                        // runs for g = 1, 2 and 3, then stops, because 0.5 < 2 / 4
                                        // is false.
                                        float inverseOdds = 2f / (NewAminoAcidChance * (20 / this.Player[0].Speed) / 6f);

                                        // Here too the int is divided by 6 after the cut. At Speed
                                        // 400 with chance 60, (int)3 / 6 is 0, so every pass of
                                        // the loop places a drop.
                                        if (NewAminoAcidChance != 0 && random.Next(0, (int)(NewAminoAcidChance * (20 / this.Player[0].Speed)) / 6) == 0)
                                        {
                                            SpeedDrop newspeeddrop = new SpeedDrop(base.Game.GraphicsDevice, random.Next(), base.Game.Content, Animations.PlayerColor[0], 0f, -1, 0f, 0f);
                                            // The boost is the larger of current speed and 80% of
                                            // the best this life, plus 9. Speed 150 with a best of
                                            // 200 gives max(150, 160) + 9 = 169.
                                            newspeeddrop.BoostAmount = Math.Max(this.Player[0].Speed, this.Player[0].TopSpeedThisDeath * .8f) + 9;

                                            if (Animations.SinglePlayerLevel != SinglePlayerLevel.I)
                                            {
                                                if (this.Player[0].Speed > 133.33333f)
                                                    newspeeddrop.BoostAmount += 4.5f;

                                                if (this.Player[0].Speed > 200f)
                                                    newspeeddrop.BoostAmount += 4.5f;
                                            }

                                            
                                            // Drops are placed half a screen past the right edge
                                            // of the title-safe area, plus the spacing of this
                                            // pass, so they scroll in from off-screen.
                                            newspeeddrop.Position.X = this.Player[0].Offset.X + this.view.TitleSafeArea.Width * 1.5f + spacing;
                                            // The height comes from TopSpeed.ReturnNewPosition,
                                            // given inverseOdds capped at 1 and a band kept clear
                                            // of ceiling and floor by the drop's own height.
                                            newspeeddrop.Position.Y = TopSpeed.ReturnNewPosition(Math.Min(inverseOdds, 1f), this.view.TitleSafeArea.Y + background.Top.Height + newspeeddrop.CollideRect.Height, this.view.TitleSafeArea.Y + this.view.TitleSafeArea.Height - (background.Top.Height + newspeeddrop.CollideRect.Height)).Y;

                                            SpeedDrops.Add(newspeeddrop);

                                            // Each new drop turns the drop placed before it to
                                            // face the new one, so the row of drops traces a path.
                                            // dx 300 and dy -100 give atan(-0.333), about -0.32
                                            // radians.
                                            if (SpeedDrops.Count > 1)
                                            {
                                                Vector2 newdir = new Vector2(newspeeddrop.CollideRect.Center.X - SpeedDrops[SpeedDrops.Count - 2].CollideRect.Center.X,
                                                    newspeeddrop.CollideRect.Center.Y - SpeedDrops[SpeedDrops.Count - 2].CollideRect.Center.Y);

                                                // The angle is stored both as the drop's drawn
                                                // Rotation and as the heading it gives the player on
                                                // pickup.
                                                SpeedDrops[SpeedDrops.Count - 2].Rotation = SpeedDrops[SpeedDrops.Count - 2].PlayerRotation = (float)Math.Atan((double)(newdir.Y / newdir.X));

                                                if (Animations.SinglePlayerLevel == SinglePlayerLevel.III)
                                                {
                                                    // On level III, drops do not take on the path angle.
                                                    // The -3 set here is over 22.5 degrees, so the next
                                                    // check sets it to 0, and pickups there level the
                                                    // virus.
                                                    SpeedDrops[SpeedDrops.Count - 2].PlayerRotation = -3f;
                                                    SpeedDrops[SpeedDrops.Count - 2].Rotation = 0f;
                                                }

                                                // Headings steeper than 22.5 degrees are set to 0.
                                                // dy -200 over dx 300 is about -0.59 radians, so
                                                // that drop levels the virus instead of tilting it.
                                                if (Math.Abs(SpeedDrops[SpeedDrops.Count - 2].PlayerRotation) > MathHelper.ToRadians(22.5f))
                                                    SpeedDrops[SpeedDrops.Count - 2].PlayerRotation = 0;
                                            }
                                        }

                                        // Each extra drop spawned this frame is shifted further
                                        // right. In the Speed 400 example, inverseOdds is 4, so each drop
                                        // sits 100*g units ahead of the first.
                                        spacing = g * (int)(this.Player[0].Speed / inverseOdds);
                                        g++;
                                    }
                                    while (NewAminoAcidChance * (20 / this.Player[0].Speed) / 6f < 2f / g);
                                }

                                // SizeMatters sets the white cell odds to 100 and, while the
                                // player is alive, sets the size for the level.
                                if (Animations.GameType == GameType.SinglePlayer && Animations.SinglePlayerGameType == SinglePlayerGameType.SizeMatters)
                                {
                                    NewWBCChance = 100;

                                    if (!this.Player[0].GameOver)
                                    {
                                        if (Animations.SinglePlayerLevel == SinglePlayerLevel.I)
                                        {
                                            this.Player[0].Scale = .6f;
                                            Animations.ScaleFactor = .6f;
                                        }
                                        else if (Animations.SinglePlayerLevel == SinglePlayerLevel.II)
                                        {
                                            this.Player[0].Scale = 1f;
                                            // Level II makes the global scale swing with total
                                            // game time, from 0.6 to 2.6 and back, a cycle of
                                            // about 6.28 seconds.
                                            Animations.ScaleFactor = 1.6f + (float)Math.Cos(gameTime.TotalGameTime.TotalSeconds);
                                        }
                                        else if (Animations.SinglePlayerLevel == SinglePlayerLevel.III)
                                        {
                                            this.Player[0].Scale = 1f;
                                            Animations.ScaleFactor = 2f;
                                        }

                                        // This also grants the win here without the unlock step
                                        // above. It is skipped once the race is finished or over,
                                        // so it fires only once.
                                        if (this.Player[0].CurrentSurvivalDistance > TargetDistance && Animations.gameMenu == GameMenu.Playing)
                                        {
                                            this.Player[0].Winner = true;
                                            Animations.gameMenu = GameMenu.Finished;
                                        }
                                    }
                                }

                                // White cells, stun rods, flash mines and plaque are rolled once
                                // per frame at the leader's speed. The player furthest ahead faces
                                // them and sets how often they appear.
                                GeneratedVirus lp = this.Player[leadplayer];

                                // In single-player, the leader roll for white cells stops once the
                                // best speed this life reaches 133.33333. Multiplayer always rolls
                                // it.
                                if (Animations.GameType != GameType.SinglePlayer || this.Player[0].TopSpeedThisDeath < 133.33333f)
                                {
                                    if (NewWBCChance != 0 && random.Next(0, (int)(NewWBCChance * (20 / lp.Speed))) == 0)
                                        LoadWBC(lp);
                                }

                                // Stun rods appear only in multiplayer, while flash mines can
                                // appear in any mode.
                                if (Animations.GameType != GameType.SinglePlayer)
                                {
                                    if (StunRodChance != 0 && random.Next(0, (int)(StunRodChance * (20 / lp.Speed))) == 0)
                                        LoadStunRod(lp);
                                }

                                // Flash mines use the same roll formula, scaled by the leader's
                                // speed.
                                if (FlashMineChance != 0 && random.Next(0, (int)(FlashMineChance * (20 / lp.Speed))) == 0)
                                    LoadFlashMine(lp);

                                // Small plaque either appears at random while no launch is under
                                // way, or during a launch every 30 frames. That
                                // second case only applies once the frame count is above
                                // 60 and no higher than 300.
                                if ((!PlaqueLaunching && PlaqueLaunchChance != 0 && random.Next(0, (int)(PlaqueLaunchChance * (20 / lp.Speed))) == 0)
                                    || (PlaqueLaunching && PlaqueLaunchingFrame % 30 == 0 && PlaqueLaunchingFrame != 0 && PlaqueLaunchingFrame > 60
                                        && PlaqueLaunchingFrame <= 300))
                                {
                                    LoadSmallPlaqueBlob(lp);
                                }

                                // PlaqueLaunchingFrame counts down once per frame. On the frame it
                                // reaches 0, one large blob is launched. Starting from 300, the
                                // launch window check above sees 300, 270 and so on down to 90,
                                // eight small blobs.
                                if (PlaqueLaunchingFrame > 0)
                                {
                                    PlaqueLaunchingFrame--;
                                    if (PlaqueLaunchingFrame == 0)
                                    {
                                        LoadLargePlaqueBlob(lp);
                                    }
                                }
                            }
                        }
                        #endregion
                    }
                    else if (Animations.gameMenu == GameMenu.GameOver)
                    {
                        // GameOverStage goes up by one, with a sound, each time the counter passes
                        // GameOverCounterMax. With a max of 10, that is every 11 frames, reaching
                        // stage 20 after 220 frames.
                        GameOverCounter++;
                        if (GameOverCounter > GameOverCounterMax)
                        {
                            GameOverCounter = 0;
                            GameOverStage++;

                            seEndGameText.Play();
                        }

                        for (int i = 0; i < Players; i++)
                        {
                            if (this.Player[i].gs.IsConnected)
                            {
                                // Only a fresh press counts. The first press before stage 20 jumps
                                // to stage 20, and the next press leaves.
                                if (this.Player[i].gs.IsButtonDown(Buttons.A) && this.Player[i].PrevGS.IsButtonUp(Buttons.A))
                                {
                                    // Leaving disposes the network session and then calls MainMenu
                                    // if something handles it.
                                    if (GameOverStage >= 20)
                                    {
                                        if (Animations.networkSession != null)
                                            Animations.networkSession.Dispose();

                                        if (MainMenu != null)
                                            MainMenu(playerData);
                                    }
                                    else
                                    {
                                        GameOverStage = 20;
                                        GameOverCounter = 0;
                                    }
                                }
                            }
                            else
                            {
                                // The keyboard check reads Keyboard.GetState directly, but still
                                // compares with PrevKS for the pressed-once test. Enter works like
                                // A.
                                if (Keyboard.GetState().IsKeyDown(Keys.Enter) && this.Player[i].PrevKS.IsKeyUp(Keys.Enter))
                                {
                                    if (GameOverStage >= 20)
                                    {
                                        if (Animations.networkSession != null)
                                            Animations.networkSession.Dispose();

                                        if (MainMenu != null)
                                            MainMenu(playerData);
                                    }
                                    else
                                    {
                                        GameOverStage = 20;
                                        GameOverCounter = 0;
                                    }
                                }
                            }
                        }
                    }

                    // Cleared after every run of the main block. This ends the single extra pass
                    // made at the end of loading, and allows the ready message below to be sent.
                    firstGo = false;
                }

                // While loading, packets from remote gamers are read and applied, but the outgoing
                // state packets are not sent. This is how the other machines' ready messages are
                // taken in.
                if (Animations.gameMenu == GameMenu.Loading)
                {
                    if (Animations.GameType == GameType.XboxLiveHost || Animations.GameType == GameType.XboxLiveJoin)
                    {
                        if (!Animations.UseSockets)
                        {
                            foreach (LocalNetworkGamer gamer in Animations.networkSession.LocalGamers)
                            {
                                // Receive the networkinfo from the other player
                                PacketReader packetReader = new PacketReader();
                                // Here, unlike in the main block, there is no catch and no test
                                // for slot 0.
                                while (gamer.IsDataAvailable)
                                {
                                    NetworkGamer networkGamer;

                                    gamer.ReceiveData(packetReader, out networkGamer);

                                    if (!networkGamer.IsLocal)
                                    {
                                        // Each packet's first string is passed to ReadNetworkData
                                        // for the slot mapped from the sender's Tag.
                                        string data = packetReader.ReadString();
                                        ReadNetworkData(data, Animations.FindPlayerID(networkGamer.Tag as string));
                                    }
                                }
                            }
                        }
                    }

                    //Load anything that needs to be loaded for this level/game
                    loadScreen.Update();

                    // Once loading has finished, local games wait for a press, and Xbox Live games
                    // wait until every slot is ready.
                    if (!Loading)
                    {
                        if (Animations.GameType != GameType.XboxLiveHost && Animations.GameType != GameType.XboxLiveJoin)
                        {
                            for (int i = 0; i < Players; i++)
                            {
                                if (this.Player[i].gs.IsConnected)
                                {
                                    // In local games, Start on any connected pad begins play, held
                                    // or not. Without a pad, Enter does the same.
                                    if (this.Player[i].gs.IsButtonDown(Buttons.Start))
                                    {
                                        Animations.gameMenu = GameMenu.Playing;
                                        this.Player[i].PrevGS = this.Player[i].gs;
                                    }
                                }
                                else
                                {
                                    if (this.Player[i].ks.IsKeyDown(Keys.Enter))
                                    {
                                        Animations.gameMenu = GameMenu.Playing;
                                        this.Player[i].PrevKS = this.Player[i].ks;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Xbox Live games start when TotalReady equals Players, so every slot
                            // has to be counted, including this machine's own.
                            if (TotalReady == Players)
                            {
                                Animations.gameMenu = GameMenu.Playing;
                            }
                        }

                        //send message saying that this player has finished loading
                        if (!firstGo && !YouReady && (Animations.GameType == GameType.XboxLiveHost || Animations.GameType == GameType.XboxLiveJoin))
                        {
                            // The ready message is sent once: YouReady blocks repeats, and firstGo
                            // must already be cleared. It goes reliably, and this machine counts
                            // itself in TotalReady.
                            if (!Animations.UseSockets)
                            {
                                foreach (LocalNetworkGamer gamer in Animations.networkSession.LocalGamers)
                                {
                                    // Send the network info outward
                                    PacketWriter packetWriter = new PacketWriter();
                                    // The message uses the same ^ record prefix as the game data,
                                    // so ReadNetworkData can take it on the same path.
                                    packetWriter.Write("^DoneLoading");
                                    // Reliable delivery is used because this message is sent only
                                    // once. The per-frame state packets use SendDataOptions.None.
                                    gamer.SendData(packetWriter, SendDataOptions.Reliable);
                                    YouReady = true;
                                    TotalReady++;
                                }
                            }
                        }
                    }
                }

                // Copying each player's input into the previous state at the end is what the
                // pressed-once checks rely on next frame.
                for (int i = 0; i < Players; i++)
                {
                    if (this.Player[i] != null)
                    {
                        // Empty slots are skipped here, as in the input read at the top.
                        this.Player[i].PrevKS = this.Player[i].ks;
                        this.Player[i].PrevGS = this.Player[i].gs;
                    }
                }
            }
            // The base DrawableGameComponent update runs last, after the stage's own logic, even
            // while the Guide is visible.
            base.Update(gameTime);
        }//Update
    }
}
