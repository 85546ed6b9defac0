/*
 * Draws one of three screens, chosen by Animations.gameMenu: a loading screen with a hint and a
 * progress or start prompt, a results screen, or the running game. The results branch also raises
 * the stored records, adds wins and totals, grants awards into playerData and saves each player
 * once, with the Saved flag keeping that work to a single pass. The game branch renders each
 * player's scene into that player's own render target, adds flash and blur effects there, and then
 * composites all targets onto the back buffer, rotated by CurrentRotation plus rot, under a
 * heads-up display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace Catch_A_Cold
{
    public partial class VirusStage : DrawableGameComponent
    {
        /// <summary>
        /// Called once per frame. Every branch pairs each spriteBatch.Begin with an End before the
        /// next Begin or before the render target changes.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Loading screen: the load graphic, then the hint lines, then one prompt line directly
            // below the last hint line.
            if (Animations.gameMenu == GameMenu.Loading)
            {
                GraphicsDevice.Clear(Color.Black);
                // Immediate sorting draws each sprite at the moment it is submitted, in call
                // order. NonPremultiplied blending treats texture colours as straight alpha.
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

                // Drawn before any text so the hint and prompt lines appear over it.
                loadScreen.Draw(spriteBatch, Game.Content, view);

                // The hint is chosen only while PreGameHint is null and is reused on later frames,
                // so the text stays the same for every frame of one loading screen.
                if (PreGameHint == null)
                {
                    List<String> hints = new List<string>();
                    if (Animations.GameType == GameType.TwoPlayer || Animations.GameType == GameType.XboxLiveHost || Animations.GameType == GameType.XboxLiveJoin || Animations.SinglePlayerLevel != SinglePlayerLevel.I)
                    {
                        hints.Add("White Blood Cells are bad, avoid them.");
                        hints.Add("If you see white, it means you were flashed. It does not mean you are dead... yet.");
                        hints.Add("The wavy bar in the middle of the screen shows the position of you and your opponent.");
                        hints.Add("Collect the speed boosts the other players leave behind while vacuuming. Be careful, though. You might follow them right into a wall.");
                        hints.Add("While moving at high speeds, gently move the thumbstick to change direction.");
                        hints.Add("The vacuum is the most important item in the game.");
                        hints.Add("Sometimes one power up can turn the tables of the whole match.");
                        hints.Add("Power ups only last for as long as the power meter.");
                        hints.Add("Play on normal difficulty until you're up for a real challenge.");
                        // Mode hints are added on top of the general ones. For example, a Speedy
                        // game adds 2 hints to the 9 general ones, giving a pool of 11.
                        if (Animations.GameMode == Mode.Speedy)
                        {
                            hints.Add("Speedy mode is short and fast. One mistake can really cost you");
                            hints.Add("The major advantage in Speedy mode is less fluid friction causes you to maintain higher speeds easier.");
                        }
                        else if (Animations.GameMode == Mode.Sprint)
                        {
                            hints.Add("In order to collect power ups such as vacuums, the player needs to collect enough Red Blood Cells.");
                        }
                        else if (Animations.GameMode == Mode.Marathon)
                        {
                            hints.Add("Prepare yourself for a long game.");
                            hints.Add("Marathon mode is 10x as long as Sprint.");
                        }
                        else if (Animations.GameMode == Mode.Powerful)
                        {
                            hints.Add("Powerful mode has many, many power ups, DNA, Red Blood Cells, etc.");
                        }
                        else if (Animations.GameMode == Mode.Normal)
                        {
                            hints.Add("Filling your red blood cell meter will allow your virus to go faster.");
                        }
                    }
                    // Single-player games add a hint for their game type, and level III Shooter
                    // games add a second one.
                    if (Animations.GameType == GameType.SinglePlayer)
                    {
                        if (Animations.SinglePlayerGameType == SinglePlayerGameType.Shooter)
                        {
                            hints.Add("Use A button or the Right Thumbstick to fire your shots.");
                            if (Animations.SinglePlayerLevel == SinglePlayerLevel.III)
                            {
                                hints.Add("On higher difficulties, use your shots more wisely to win.");
                            }
                        }
                        else if (Animations.SinglePlayerGameType == SinglePlayerGameType.Blind)
                        {
                            hints.Add("Use the pickups to judge where you are more easily.");
                        }
                        else if (Animations.SinglePlayerGameType == SinglePlayerGameType.TopSpeed)
                        {
                            hints.Add("At extremely high speeds it is best to barely touch the thumbstick.");
                        }
                        else if (Animations.SinglePlayerGameType == SinglePlayerGameType.SizeMatters)
                        {
                            hints.Add("Ever wonder why you weren't just a little bit bigger or smaller?");
                        }
                    }
                    // random.Next treats its upper bound as exclusive, so with 11 hints the index
                    // falls between 0 and 10. The call needs at least one hint in the list.
                    PreGameHint = hints[random.Next(0, hints.Count)];
                }
                // Starts empty. When EndLoading is true no hint is drawn, and the prompt below
                // moves up to the top of the title-safe area because lsHints.Count is 0.
                List<String> lsHints = new List<string>();
                if (!EndLoading)
                {
                    // The hint is wrapped to the title-safe width, and each returned string is
                    // drawn on its own row.
                    lsHints = AmoebaForm.WordWrap(MessageFont, PreGameHint, view.TitleSafeArea.Width);
                }
                // Each line is centred at view.Width / 2 minus half its measured width. Row height
                // is the measured height of "Ay", so row i sits i line-heights below
                // TitleSafeArea.Y.
                for (int i = 0; i < lsHints.Count; i++)
                    spriteBatch.DrawString(MessageFont, lsHints[i], new Vector2(view.Width / 2 - MessageFont.MeasureString(lsHints[i]).X / 2, view.TitleSafeArea.Y + MessageFont.MeasureString("Ay").Y * i), Color.White);
                // Live games always show the percentage in place of "Press Start". The row offset
                // lsHints.Count * line height puts it just below the last hint line.
                if (Loading == true || Animations.GameType == GameType.XboxLiveJoin || Animations.GameType == GameType.XboxLiveHost)
                {
                    String pL = "Loading: " + loadPercent;
                    spriteBatch.DrawString(MessageFont, pL, new Vector2(view.Width / 2 - MessageFont.MeasureString(pL).X / 2, view.TitleSafeArea.Y + lsHints.Count * MessageFont.MeasureString("yA").Y), Color.White);
                }
                // For a local game, "Press Start" takes the place of the percentage once Loading
                // is false, in the same row.
                if (Loading == false && Animations.GameType != GameType.XboxLiveJoin && Animations.GameType != GameType.XboxLiveHost)
                {
                    String pS = "Press Start";
                    spriteBatch.DrawString(MessageFont, pS, new Vector2(view.Width / 2 - MessageFont.MeasureString(pS).X / 2, view.TitleSafeArea.Y + lsHints.Count * MessageFont.MeasureString("yA").Y), Color.White);
                }
                spriteBatch.End();
            }
            else if (Animations.gameMenu == GameMenu.GameOver)
            {
                // Results screen. Entries are revealed one at a time under the control of
                // GameOverStage, with player records and awards handled first.
                GraphicsDevice.Clear(Color.Black);
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
                // The end time is captured on the first frame of this screen, while it is still
                // zero, and kept afterwards, so the duration shown stays fixed.
                if (EndGameTime == TimeSpan.Zero)
                    EndGameTime = gameTime.TotalGameTime;
                TimeSpan trueGameTimeSpan = (EndGameTime - StartGameTime);
                // Drops the fraction so TimeSpan.ToString shows whole seconds. For example, 125.7
                // s becomes 00:02:05.
                trueGameTimeSpan = TimeSpan.FromSeconds((int)trueGameTimeSpan.TotalSeconds);
                // Live games append the local player's statistics to NetworkData as "^Name*value"
                // pairs. Only the host adds the game time.
                if (Animations.GameType == GameType.XboxLiveHost || Animations.GameType == GameType.XboxLiveJoin)
                {
                    if (Animations.GameType == GameType.XboxLiveHost)
                    {
                        NetworkData = NetworkData + "^GameTime*" + (int)trueGameTimeSpan.TotalSeconds;
                    }
                    NetworkData = NetworkData + "^DistanceTravelled*" + Player[0].Offset.X;
                    NetworkData = NetworkData + "^TopSpeed*" + Player[0].TopSpeed;
                    NetworkData = NetworkData + "^SurvivalStreak*" + Player[0].LongestSurvivalStreak;
                    NetworkData = NetworkData + "^PowersUsed*" + Player[0].PowerUpsUsed;
                    NetworkData = NetworkData + "^SecondsStunned*" + Player[0].SecondsStunned;
                }
                string eG = "End Game Results (" + trueGameTimeSpan.ToString() + ")";
                // The title is centred horizontally at the top of the title-safe area.
                spriteBatch.DrawString(MessageFont, eG, new Vector2(view.Width / 2 - MessageFont.MeasureString(eG).X / 2, view.TitleSafeArea.Y), Color.White);
                string text = "";
                // Scale for the entry being revealed: 10 * (GameOverCounterMax - GameOverCounter)
                // / GameOverCounterMax + 1. GameOverCounter at its maximum gives 1 and at 0 gives
                // 11. With a maximum of 60 and a counter of 30, the scale is 10 * 0.5 + 1 = 6.
                float textScale = (float)(10 * ((GameOverCounterMax - GameOverCounter) / (float)GameOverCounterMax) + 1f);
                // The outer loop handles both bookkeeping and drawing for each player j.
                for (int j = 0; j < Players; j++)
                {
                    // Record and award bookkeeping runs only while Saved is false. Saved is set
                    // further down after the last player, which stops this block from running
                    // again in later frames.
                    if (!Saved)
                    {
                        // Each record set in playerData is compared with player j. In Live and
                        // single-player games only slot 0 is used. In local multiplayer every slot
                        // is compared with every player, so each slot ends up holding the highest
                        // value reached by any player.
                        for (int i = 0; i < playerData.Length; i++)
                        {
                            if (i >= 1 && (Animations.GameType == GameType.XboxLiveHost || Animations.GameType == GameType.XboxLiveJoin || Animations.GameType == GameType.SinglePlayer))
                                continue;
                            // The whole record block is skipped when RBCCollected is null. The
                            // other record fields are used with no check of their own.
                            if (playerData[i].RBCCollected != null)
                            {
                                // A record is replaced only when strictly beaten, so a tie leaves
                                // the earlier holder's name in place.
                                if (playerData[i].RBCCollected.Score < Player[j].TotalRBCs)
                                {
                                    playerData[i].RBCCollected.Score = Player[j].TotalRBCs;
                                    // Without a signed-in gamer for this controller, the score is
                                    // still raised but the previous holder's name is kept.
                                    if (Gamer.SignedInGamers[Player[j].PlayerIndex] != null)
                                        playerData[i].RBCCollected.Player = Gamer.SignedInGamers[Player[j].PlayerIndex].Gamertag;
                                }
                                if (playerData[i].Deaths.Score < Player[j].Deaths)
                                {
                                    playerData[i].Deaths.Score = Player[j].Deaths;
                                    if (Gamer.SignedInGamers[Player[j].PlayerIndex] != null)
                                        playerData[i].Deaths.Player = Gamer.SignedInGamers[Player[j].PlayerIndex].Gamertag;
                                }
                                // Stored in the same units the results screen shows: divided by
                                // the 30 updates a second and labelled seconds.
                                if (playerData[i].SecondsStunned.Score < Player[j].SecondsStunned / 30)
                                {
                                    playerData[i].SecondsStunned.Score = Player[j].SecondsStunned / 30;
                                    if (Gamer.SignedInGamers[Player[j].PlayerIndex] != null)
                                        playerData[i].SecondsStunned.Player = Gamer.SignedInGamers[Player[j].PlayerIndex].Gamertag;
                                }
                                if (playerData[i].PowerUpsUsed.Score < Player[j].PowerUpsUsed)
                                {
                                    playerData[i].PowerUpsUsed.Score = Player[j].PowerUpsUsed;
                                    if (Gamer.SignedInGamers[Player[j].PlayerIndex] != null)
                                        playerData[i].PowerUpsUsed.Player = Gamer.SignedInGamers[Player[j].PlayerIndex].Gamertag;
                                }
                                if (playerData[i].DNACollected.Score < Player[j].TotalDNA)
                                {
                                    playerData[i].DNACollected.Score = Player[j].TotalDNA;
                                    if (Gamer.SignedInGamers[Player[j].PlayerIndex] != null)
                                        playerData[i].DNACollected.Player = Gamer.SignedInGamers[Player[j].PlayerIndex].Gamertag;
                                }
                                if (playerData[i].SurvivalStreak.Score < Player[j].LongestSurvivalStreak / 30)
                                {
                                    playerData[i].SurvivalStreak.Score = Player[j].LongestSurvivalStreak / 30;
                                    if (Gamer.SignedInGamers[Player[j].PlayerIndex] != null)
                                        playerData[i].SurvivalStreak.Player = Gamer.SignedInGamers[Player[j].PlayerIndex].Gamertag;
                                }
                                // Top speed is stored in the units the screen shows. A TopSpeed of
                                // 4.5 per update is stored as 135.
                                if (playerData[i].TopSpeed.Score < (int)(Player[j].TopSpeed * 30))
                                {
                                    playerData[i].TopSpeed.Score = (int)(Player[j].TopSpeed * 30);
                                    if (Gamer.SignedInGamers[Player[j].PlayerIndex] != null)
                                        playerData[i].TopSpeed.Player = Gamer.SignedInGamers[Player[j].PlayerIndex].Gamertag;
                                }
                            }
                        }
                        // Wins are counted only in games with more than one player. A one-player
                        // game never changes Wins here.
                        if (Player[j].Winner && Players > 1)
                            playerData[j].Wins += 1;
                        // Distance and time are running totals across games, added to the player's
                        // saved data.
                        playerData[j].DistanceTravelled += (int)Player[j].Offset.X;
                        playerData[j].SecondsPlayed += (int)trueGameTimeSpan.TotalSeconds;
                        // The four single-player mode awards are granted only for a one-player
                        // game on level III, and only for the game type that was played.
                        if (Players == 1)
                        {
                            if (Animations.SinglePlayerLevel == SinglePlayerLevel.III)
                            {
                                if (Animations.SinglePlayerGameType == SinglePlayerGameType.TopSpeed)
                                    playerData[j] = Awarded(playerData[j], "Top Speed");
                                if (Animations.SinglePlayerGameType == SinglePlayerGameType.Blind)
                                    playerData[j] = Awarded(playerData[j], "Blind");
                                if (Animations.SinglePlayerGameType == SinglePlayerGameType.Shooter)
                                    playerData[j] = Awarded(playerData[j], "Shooter");
                                if (Animations.SinglePlayerGameType == SinglePlayerGameType.SizeMatters)
                                    playerData[j] = Awarded(playerData[j], "Size Matters");
                            }
                        }
                        // More than one player earns "Lonely" and exactly one earns "Antisocial",
                        // so every game grants one of the two.
                        if (Players > 1)
                        {
                            playerData[j] = Awarded(playerData[j], "Lonely");
                        }
                        if (Players == 1)
                            playerData[j] = Awarded(playerData[j], "Antisocial");
                        if (Player[j].VacuumUsed)
                            playerData[j] = Awarded(playerData[j], "I'll take that");
                        if (Player[j].WBCHit)
                            playerData[j] = Awarded(playerData[j], "White Clouds");
                        if (Animations.Difficulty == Difficulty.Impossible)
                            playerData[j] = Awarded(playerData[j], "Insane");
                        if (Animations.GameMode == Mode.Marathon)
                            playerData[j] = Awarded(playerData[j], "Stamina");
                        if (Player[j].WallHit)
                            playerData[j] = Awarded(playerData[j], "Oops");
                        if (Player[j].Deaths == 0)
                            playerData[j] = Awarded(playerData[j], "Untouchable");
                        // The threshold applies to the streak after dividing by
                        // 30, the same value shown as "s Survival Streak".
                        if (Player[j].LongestSurvivalStreak / 30 > 500)
                            playerData[j] = Awarded(playerData[j], "Longevity");
                        if (Player[j].Winner && Player[j].PowerUpsUsed == 0 && Players > 1)
                            playerData[j] = Awarded(playerData[j], "Pure Talent");
                        // Flashed is read from the saved data, not from the current game.
                        if (playerData[j].Flashed > 100)
                            playerData[j] = Awarded(playerData[j], "Retinal Damage");
                        if (Animations.GameType == GameType.XboxLiveHost || Animations.GameType == GameType.XboxLiveJoin)
                            playerData[j] = Awarded(playerData[j], "Live Enabled");
                        // The win awards compare with ==, so each is granted on the game where the
                        // total reaches that exact count. For example, going from 4 wins to 5
                        // grants "Bronze Victor".
                        if (playerData[j].Wins == 1)
                            playerData[j] = Awarded(playerData[j], "Victor");
                        if (playerData[j].Wins == 5)
                            playerData[j] = Awarded(playerData[j], "Bronze Victor");
                        if (playerData[j].Wins == 10)
                            playerData[j] = Awarded(playerData[j], "Silver Victor");
                        if (playerData[j].Wins == 25)
                            playerData[j] = Awarded(playerData[j], "Gold Victor");
                        if (playerData[j].Wins == 50)
                            playerData[j] = Awarded(playerData[j], "Platinum Victor");
                        // These compare the raw per-update TopSpeed, not the displayed value. A
                        // threshold of 33 equals 990 nm/s on screen (33 * 30), and 500 equals
                        // 15000 nm/s.
                        if (Player[j].TopSpeed > 33)
                            playerData[j] = Awarded(playerData[j], "Speedy");
                        if (Player[j].TopSpeed > 133)
                            playerData[j] = Awarded(playerData[j], "Rapid");
                        if (Player[j].TopSpeed > 333)
                            playerData[j] = Awarded(playerData[j], "Zoomin'");
                        if (Player[j].TopSpeed > 500)
                            playerData[j] = Awarded(playerData[j], "Gone!");
                        // Cumulative distance in nanometres: 1,000,000 nm is a millimetre, and
                        // each further threshold is ten times larger, up to 1,000,000,000 nm, a
                        // metre. The largest threshold still fits in an int.
                        if (playerData[j].DistanceTravelled > 1000000)
                            playerData[j] = Awarded(playerData[j], "Millimeter");
                        if (playerData[j].DistanceTravelled > 10000000)
                            playerData[j] = Awarded(playerData[j], "Centimeter");
                        if (playerData[j].DistanceTravelled > 100000000)
                            playerData[j] = Awarded(playerData[j], "Decimeter");
                        if (playerData[j].DistanceTravelled > 1000000000)
                            playerData[j] = Awarded(playerData[j], "Meter");
                        // Saved becomes true with the last player's save, so Game1.Save runs once
                        // for each player on a results screen.
                        if (Saved == false)
                        {
                            // Saved is set before the last player's save call, inside the same
                            // check, so the last player is saved too.
                            if (j == Players - 1)
                                Saved = true;
                            Game1.Save(playerData[j], j);
                        }
                    }
                    // && binds tighter than ||. With one or two players every player gets a
                    // column. With more, the columns go to player 0, any winner, and, when player
                    // 0 won, the player whose PositionFromLast is 1.
                    if (Players <= 2 || j == 0 || Player[j].Winner || Player[0].Winner && Player[j].PositionFromLast == 1)
                    {
                        string winStatus = "Loser";
                        if (Player[j].Winner)
                            winStatus = "Winner";
                        string NA = "";
                        // The same line is shown under every player whenever NewAwards is set.
                        if (NewAwards)
                            NA = "New Awards Unlocked";
                        string PlayerName = "";
                        // Naming in a Live game: slot 0 is the local signed-in gamer and any other
                        // slot is the remote gamer in the session.
                        if (Animations.GameType == GameType.XboxLiveHost || Animations.GameType == GameType.XboxLiveJoin)
                        {
                            if (j == 0)
                            {
                                if (Gamer.SignedInGamers[Animations.playerIndex[j]] != null)
                                    PlayerName = Gamer.SignedInGamers[Animations.playerIndex[j]].Gamertag;
                                else PlayerName = "Player " + (j + 1);
                            }
                            else
                            {
                                if (Animations.networkSession.AllGamers.Count > 1)
                                {
                                    // Only the first two session entries are checked. The first
                                    // whose gamertag differs from the local player's is taken as
                                    // the opponent.
                                    for (int i = 0; i < 2; i++)
                                    {
                                        if (Animations.networkSession.AllGamers[i].Gamertag != Gamer.SignedInGamers[Animations.playerIndex[0]].Gamertag)
                                        {
                                            PlayerName = Animations.networkSession.AllGamers[i].Gamertag;
                                            break;
                                        }

                                    }
                                }
                                else
                                {
                                    // Once the session holds no more than one gamer, the name
                                    // comes from the first entry of PreviousGamers.
                                    PlayerName = Animations.networkSession.PreviousGamers[0].Gamertag;
                                }
                            }
                        }
                        else
                        {
                            // Local games use the gamertag of the signed-in controller, or "Player
                            // n" with a 1-based n.
                            if (Gamer.SignedInGamers[Animations.playerIndex[j]] != null)
                                PlayerName = Gamer.SignedInGamers[Animations.playerIndex[j]].Gamertag;
                            else PlayerName = "Player " + (j + 1);
                        }

                        // List order is reveal order. Stunned and streak values are divided by 30
                        // into seconds, and top speed is multiplied by 30 into nm/s.
                        string[] lsGameOverList = {PlayerName, 
                    (int)Player[j].Offset.X + "nm travelled",
                    Player[j].TotalRBCs + " RBC Collected",
                    Player[j].Deaths + " Deaths",
                    Player[j].SecondsStunned / 30 + "s Stunned",
                    Player[j].PowerUpsUsed + " Power Ups",
                    Player[j].TotalDNA + " DNA Collected",
                    Player[j].LongestSurvivalStreak / 30 + "s Survival Streak",
                    (int)(Player[j].TopSpeed * 30) + "nm/s Top Speed",
                    winStatus,
                    NA
                };
                        // Entries begin 100 px below the top of the title-safe area and each one
                        // is placed 40 px lower than the last.
                        int startingPoint = 100;
                        for (int i = 0; i < lsGameOverList.Length; i++)
                        {
                            // Entries with an index up to GameOverStage are shown. The entry equal
                            // to GameOverStage is drawn at textScale and earlier entries at scale
                            // 1. For example, at stage 3 the name, distance and RBC lines are
                            // drawn normally and Deaths is drawn scaled.
                            if (GameOverStage >= i)
                            {
                                text = lsGameOverList[i];
                                float textWidth = MessageFont.MeasureString(text).X;
                                float textHeight = MessageFont.MeasureString(text).Y;
                                if (GameOverStage == i)
                                {
                                    // Columns use integer division. With a title-safe width of
                                    // 1024 and two or more players, player 0 is centred at X+256
                                    // and every other player at X+768. A single player is centred
                                    // at X+512. The width and height are multiplied by the scale
                                    // so the text stays centred while it shrinks.
                                    spriteBatch.DrawString(MessageFont, text, new Vector2(view.TitleSafeArea.X + view.TitleSafeArea.Width / (Math.Min(Players, 2) * 2) + view.TitleSafeArea.Width / Math.Min(Players, 2) * Math.Min(j, 1) - textWidth * textScale / 2, view.TitleSafeArea.Y + startingPoint - textHeight / 2 * textScale), Animations.PlayerColor[j], 0, Vector2.Zero, textScale, SpriteEffects.None, 0);
                                }
                                else
                                    spriteBatch.DrawString(MessageFont, text, new Vector2(view.TitleSafeArea.X + view.TitleSafeArea.Width / (Math.Min(Players, 2) * 2) + view.TitleSafeArea.Width / Math.Min(Players, 2) * Math.Min(j, 1) - MessageFont.MeasureString(text).X / 2, view.TitleSafeArea.Y + startingPoint - textHeight / 2), Animations.PlayerColor[j]);
                                startingPoint += 40;
                            }
                        }
                    }
                }
                // Both items are centred 40 px above the bottom of the title-safe area. The text
                // is shifted right by half the button width and the button left by half the text
                // width, so the button's right edge meets the text's left edge.
                spriteBatch.DrawString(MessageFont, "Continue", new Vector2(view.TitleSafeArea.X + view.TitleSafeArea.Width / 2 + Animations.ButtonA.Width / 2 - MessageFont.MeasureString("Continue").X / 2, view.TitleSafeArea.Y + view.TitleSafeArea.Height - 40 - MessageFont.MeasureString("Continue").Y / 2), Color.Green);
                spriteBatch.Draw(Animations.ButtonA, new Vector2(view.TitleSafeArea.X + view.TitleSafeArea.Width / 2 - Animations.ButtonA.Width / 2 - MessageFont.MeasureString("Continue").X / 2, view.TitleSafeArea.Y + view.TitleSafeArea.Height - 40 - Animations.ButtonA.Height / 2), Color.Green);
                spriteBatch.End();
            }
            else
            {
                // Game view. Each player's scene is drawn into that player's RenderTarget first,
                // and the targets are placed on screen afterwards.
                for (int i = 0; i < Players; i++)
                {
                    // The first frame a player is Flashed, the target's pixels are copied into
                    // FlashTexture. The copy is taken before the target is redrawn below, so it
                    // holds the previous frame's scene.
                    if (Player[i].Flashed && Player[i].FlashTexture == null)
                    {
                        int[] pixels = new int[Player[i].RenderTarget.Width * Player[i].RenderTarget.Height];
                        Player[i].RenderTarget.GetData<int>(pixels);
                        Player[i].FlashTexture = new Texture2D(Game.GraphicsDevice, Player[i].RenderTarget.Width, Player[i].RenderTarget.Height);
                        Player[i].FlashTexture.SetData<int>(pixels);
                    }
                    // Each channel is (1 - c) * 2.25 + c * TimeTilRespawn / RespawnTime, with c
                    // being the player's colour channel divided by 256, and alpha is 0.1. The
                    // float Color constructor clamps to 0..1. For c = 0.8, the channel is 0.45 at
                    // ratio 0 and reaches 1 once the ratio passes about 0.69.
                    Color bgColor = new Color(
                    ((1f - (Animations.PlayerColor[i].R / 256f)) * 2.25f) + (Animations.PlayerColor[i].R / 256f) * Player[i].TimeTilRespawn / Player[i].RespawnTime,
                    ((1f - (Animations.PlayerColor[i].G / 256f)) * 2.25f) + (Animations.PlayerColor[i].G / 256f) * Player[i].TimeTilRespawn / Player[i].RespawnTime,
                    ((1f - (Animations.PlayerColor[i].B / 256f)) * 2.25f) + (Animations.PlayerColor[i].B / 256f) * Player[i].TimeTilRespawn / Player[i].RespawnTime,
                    .1f);
                    // Draw scene for each player individually
                    GraphicsDevice.SetRenderTarget(Player[i].RenderTarget);
                    // Clearing a render target sets its pixels directly, so the 0.1 alpha is
                    // written as is.
                    GraphicsDevice.Clear(bgColor);
                    // Captured after SetRenderTarget, so the viewport has the player target's
                    // size, and later layout and the blur texel size depend on it.
                    Viewport cView = Game.GraphicsDevice.Viewport;
                    // A player who has finished the game, or is between lives, is drawn into
                    // PreBlurTarget instead. That copy is blurred into RenderTarget further down.
                    if (Player[i].GameOver || Player[i].Winner || Player[i].Loser)
                    {
                        GraphicsDevice.SetRenderTarget(Player[i].PreBlurTarget);
                        GraphicsDevice.Clear(bgColor);
                    }
                    // Draws are composited in the order issued: bullets, then players, then
                    // pickups and plaque, then the background and meters.
                    spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
                    for (int j = 0; j < Bullets.Count; j++)
                    {
                        Bullets[j].Draw(spriteBatch, Player[i].Offset, false);
                    }
                    // Every player is drawn shifted by the difference from player i's Offset. For
                    // j equal to i the shift is zero, and the next line draws player i once more
                    // on top.
                    for (int j = 0; j < Players; j++)
                    {
                        Player[j].Draw(spriteBatch, Player[j].Stunned, Player[i].Offset - Player[j].Offset);
                    }
                    Player[i].Draw(spriteBatch, Player[i].Stunned, Vector2.Zero);
                    for (int j = 0; j < WBC.Count; j++)
                    {
                        WBC[j].Draw(spriteBatch, Player[i].Offset);
                    }
                    for (int j = 0; j < RBC.Count; j++)
                    {
                        RBC[j].Draw(spriteBatch, Player[i].Offset, false);
                    }
                    for (int j = 0; j < AminoAcids.Count; j++)
                    {
                        AminoAcids[j].Draw(spriteBatch, Player[i].Offset);
                    }
                    for (int j = 0; j < Trinities.Count; j++)
                    {
                        Trinities[j].Draw(spriteBatch, Player[i].Offset);
                    }
                    for (int j = 0; j < Vacuums.Count; j++)
                    {
                        Vacuums[j].Draw(spriteBatch, Player[i].Offset);
                    }
                    for (int j = 0; j < TimeStoppers.Count; j++)
                    {
                        TimeStoppers[j].Draw(spriteBatch, Player[i].Offset);
                    }
                    for (int j = 0; j < Switchers.Count; j++)
                    {
                        Switchers[j].Draw(spriteBatch, Player[i].Offset);
                    }
                    for (int j = 0; j < SpeedDrops.Count; j++)
                    {
                        SpeedDrops[j].Draw(spriteBatch, Player[i].Offset);
                    }
                    for (int j = 0; j < FastTurns.Count; j++)
                    {
                        FastTurns[j].Draw(spriteBatch, Player[i].Offset);
                    }
                    for (int j = 0; j < StunRods.Count; j++)
                    {
                        StunRods[j].Draw(spriteBatch, Player[i].Offset);
                    }
                    for (int j = 0; j < FlashMines.Count; j++)
                    {
                        FlashMines[j].Draw(spriteBatch, Player[i].Offset);
                    }
                    for (int j = 0; j < SmallPlaqueBlobs.Count; j++)
                    {
                        SmallPlaqueBlobs[j].Draw(spriteBatch, Player[i].Offset);
                    }
                    for (int j = 0; j < LargePlaqueBlobs.Count; j++)
                    {
                        LargePlaqueBlobs[j].Draw(spriteBatch, Player[i].Offset);
                    }
                    // After 300 frames of plaque launching the background is tinted orange. Its
                    // alpha (sin(frame / 4) + 1) / 8 + 0.25 pulses between 0.25 and 0.5, one cycle
                    // about every 25 frames (8π).
                    if (PlaqueLaunching && PlaqueLaunchingFrame > 300)
                    {
                        // A player in GameOver state passes Offset.X plus Position.X together with
                        // Position.X, while other players pass Offset and 0.
                        if (Player[i].GameOver)
                            background.Draw(spriteBatch, new Vector2(Player[i].Offset.X + Player[i].Position.X, Player[i].Offset.Y), Player[i].Position.X, new Color(1f, 200f / 255f, 0f, (float)(Math.Sin(PlaqueLaunchingFrame / 4f) + 1) / 8f + 0.25f));
                        else
                            background.Draw(spriteBatch, new Vector2(Player[i].Offset.X, Player[i].Offset.Y), 0f, new Color(1f, 200f / 255f, 0f, (float)(Math.Sin(PlaqueLaunchingFrame / 4f) + 1) / 8f + 0.25f));
                    }
                    else
                    {
                        if (Player[i].GameOver)
                            background.Draw(spriteBatch, new Vector2(Player[i].Offset.X + Player[i].Position.X, Player[i].Offset.Y), Player[i].Position.X, new Color(201f / 256, 176f / 256, 237f / 256));
                        else
                            background.Draw(spriteBatch, new Vector2(Player[i].Offset.X, Player[i].Offset.Y), 0f, new Color(201f / 256, 176f / 256, 237f / 256));
                    }
                    // The power meter appears only outside single-player from upgrade stage 2, and
                    // the RBC meter only up to stage 2, so both appear at stage 2.
                    if (Animations.GameType != GameType.SinglePlayer && Player[i].VirusUpgradeStage >= 2)
                        Player[i].PowerMeter.Draw(spriteBatch);
                    if (Player[i].VirusUpgradeStage <= 2)
                        Player[i].RBCMeter.Draw(spriteBatch);
                    string powerUpText = "";
                    float powerUpTime = 0f;
                    // Only one power-up name is shown, with Vacuum ahead of Time Stopper and Time
                    // Stopper ahead of Fast Turn.
                    if (Player[i].VacuumCounter > 0)
                    {
                        powerUpText = "Vacuum";
                        powerUpTime = Player[i].VacuumCounter;
                    }
                    else if (Player[i].TimeStopperCounter > 0)
                    {
                        powerUpText = "Time Stopper";
                        powerUpTime = Player[i].TimeStopperCounter;
                    }
                    else if (Player[i].FastTurnCounter > 0)
                    {
                        powerUpText = "Fast Turn";
                        powerUpTime = Player[i].FastTurnCounter;
                    }
                    // The scale is 8 * (MaxPowerCounter - time) / MaxPowerCounter + 1: 1 at full
                    // time, rising toward 9 as time runs out. With a maximum of 300 and a time of
                    // 150 it is 5.
                    float textScale = (float)(8 * (((float)(Player[i].MaxPowerCounter - powerUpTime)) / Player[i].MaxPowerCounter) + 1);
                    float textWidth = MessageFont.MeasureString(powerUpText).X;
                    float textHeight = MessageFont.MeasureString(powerUpText).Y;
                    int halfHeight = cView.TitleSafeArea.Height / 2;
                    if (powerUpTime > 0)
                    {
                        // Turned by -(CurrentRotation + rot) to cancel the rotation applied when
                        // the target is composited, so it reads upright on screen. rot is reset
                        // and recomputed only after this loop, so this pass uses the value left
                        // from the previous frame.
                        spriteBatch.DrawString(MessageFont, powerUpText, new Vector2(cView.TitleSafeArea.X + cView.TitleSafeArea.Width / 2, cView.TitleSafeArea.Y + halfHeight), Animations.PlayerColor[i], -(CurrentRotation + rot), new Vector2(textWidth / 2, textHeight / 2), textScale, SpriteEffects.None, 0);
                    }
                    spriteBatch.End();
                    // The flash has two layers: the grey copy of the frozen scene fading in, then
                    // a white overlay in the second half.
                    if (Player[i].Flashed && Player[i].FlashTexture != null)
                    {
                        float peak;
                        // peak rises along a sine over the first 70% of FlashDuration, then holds
                        // at 1. With FlashDuration 100 and FlashFrame 35, peak is sin(0.5 * π/2),
                        // about 0.71.
                        if (Player[i].FlashFrame > FlashDuration * .7f)
                            peak = 1f;
                        else
                            peak = (float)Math.Sin((Player[i].FlashFrame / (float)(FlashDuration * .7f)) * MathHelper.PiOver2);
                        effect.Parameters["Alpha"].SetValue(peak);
                        effect.CurrentTechnique = effect.Techniques["BlackandWhite"];
                        spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
                        // Applying the pass after Begin in Immediate mode makes the BlackandWhite
                        // technique shade the following Draw.
                        effect.CurrentTechnique.Passes[0].Apply();
                        // Multiplying the colour by peak scales alpha as well, so the frozen image
                        // fades in with it.
                        spriteBatch.Draw(Player[i].FlashTexture, new Rectangle(0, 0, cView.Width, cView.Height), new Color((1f), 1f, 1f) * peak);
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
                        // From half of FlashDuration onward the white layer rises from 0 to 1.
                        // With FlashDuration 100 and FlashFrame 75, peak is sin(25 / 50 * π/2),
                        // about 0.71.
                        if (Player[i].FlashFrame > FlashDuration / 2)
                        {
                            peak = (float)Math.Sin((Player[i].FlashFrame - FlashDuration / 2) / (float)(FlashDuration / 2) * MathHelper.PiOver2);
                            spriteBatch.Draw(FlashMine.WhiteFlash, new Rectangle(0, 0, cView.Width, cView.Height), new Color((1f), 1f, 1f) * peak);
                        }
                        spriteBatch.End();
                    }
                    // Separable blur: a horizontal pass from PreBlurTarget into BlurTarget1, a
                    // vertical pass into BlurTarget2, then a stretch back over RenderTarget.
                    // BlurAmount is RespawnTime / (BlurFrame / 5), so RespawnTime 120 and
                    // BlurFrame 60 give 10.
                    if (Player[i].GameOver || Player[i].Winner || Player[i].Loser)
                    {
                        effect.Parameters["BlurAmount"].SetValue(Player[i].RespawnTime / (Player[i].BlurFrame / 5f));
                        // Delta is one texel of the full-size target horizontally. The later pass
                        // sets it to one texel vertically.
                        effect.Parameters["Delta"].SetValue(new Vector2(1f / cView.Width, 0f));
                        effect.CurrentTechnique = effect.Techniques["Blur"];
                        GraphicsDevice.SetRenderTarget(Player[i].BlurTarget1);
                        GraphicsDevice.Clear(Color.White);
                        spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque);
                        effect.CurrentTechnique.Passes[0].Apply();
                        // The source fills a rectangle a quarter of the viewport's width and
                        // height. Drawing at reduced size widens the blur once the result is
                        // stretched back.
                        spriteBatch.Draw(Player[i].PreBlurTarget, new Rectangle(0, 0, cView.Width / 4, cView.Height / 4), Color.White);
                        spriteBatch.End();
                        GraphicsDevice.SetRenderTarget(Player[i].BlurTarget2);
                        GraphicsDevice.Clear(Color.White);
                        spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque);
                        effect.Parameters["Delta"].SetValue(new Vector2(0f, 1f / cView.Height));
                        effect.CurrentTechnique.Passes[0].Apply();
                        spriteBatch.Draw(Player[i].BlurTarget1, new Rectangle(0, 0, cView.Width / 4, cView.Height / 4), Color.White);
                        spriteBatch.End();
                        GraphicsDevice.SetRenderTarget(Player[i].RenderTarget);
                        GraphicsDevice.Clear(Color.White);
                        spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque);
                        // BlurTarget2 is stretched over the whole viewport and replaces the
                        // cleared RenderTarget.
                        spriteBatch.Draw(Player[i].BlurTarget2, new Rectangle(0, 0, cView.Width, cView.Height), Color.White);
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
                        // The status word's origin is its bottom centre, so it sits just above the
                        // middle of the title-safe area and turns with the view.
                        if (Player[i].Winner)
                        {
                            spriteBatch.DrawString(Kootenay, "Winner", new Vector2(cView.TitleSafeArea.X + cView.TitleSafeArea.Width / 2, cView.TitleSafeArea.Y + cView.TitleSafeArea.Height / 2), Color.White, -(CurrentRotation + rot), new Vector2(Kootenay.MeasureString("Winner").X / 2, Kootenay.MeasureString("Winner").Y), 1, SpriteEffects.None, 0);
                        }
                        else if (Player[i].Loser)
                        {
                            spriteBatch.DrawString(Kootenay, "Loser", new Vector2(cView.TitleSafeArea.X + cView.TitleSafeArea.Width / 2, cView.TitleSafeArea.Y + cView.TitleSafeArea.Height / 2), Color.White, -(CurrentRotation + rot), new Vector2(Kootenay.MeasureString("Loser").X / 2, Kootenay.MeasureString("Loser").Y), 1, SpriteEffects.None, 0);
                        }
                        else if (Player[i].GameOver)
                        {
                            spriteBatch.DrawString(Kootenay, Player[i].LoseString, new Vector2(cView.TitleSafeArea.X + cView.TitleSafeArea.Width / 2, cView.TitleSafeArea.Y + cView.TitleSafeArea.Height / 2), Color.White, -(CurrentRotation + rot), new Vector2(Kootenay.MeasureString(Player[i].LoseString).X / 2, Kootenay.MeasureString(Player[i].LoseString).Y), 1, SpriteEffects.None, 0);
                            // The countdown divides TimeTilRespawn by 30 into seconds. Its origin
                            // uses the width of "Respawn in 4" and a negative height, which places
                            // it under the status text.
                            spriteBatch.DrawString(MessageFont, "Respawn in " + (Player[i].TimeTilRespawn / 30), new Vector2(cView.TitleSafeArea.X + cView.TitleSafeArea.Width / 2, cView.TitleSafeArea.Y + cView.TitleSafeArea.Height / 2), Color.White, -(CurrentRotation + rot), new Vector2(MessageFont.MeasureString("Respawn in 4").X / 2, -Kootenay.MeasureString(Player[i].LoseString).Y), 1, SpriteEffects.None, 0);
                        }
                        spriteBatch.End();
                    }
                    if (isPaused)
                    {
                        spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
                        string pause = "Paused. Start to Continue or Back to Quit";
                        // For CurrentRotation in [π/2, π) or [3π/2, 2π), only the short word
                        // "Paused" is shown.
                        if (CurrentRotation >= 1f * MathHelper.PiOver2 && CurrentRotation < 2 * MathHelper.PiOver2)
                            pause = "Paused";
                        else if (CurrentRotation >= 3 * MathHelper.PiOver2 && CurrentRotation < 4 * MathHelper.PiOver2)
                            pause = "Paused";

                        spriteBatch.DrawString(MessageFont, pause, new Vector2(cView.Width / 2, cView.Height / 2), Color.White, -(CurrentRotation + rot), new Vector2(MessageFont.MeasureString(pause).X / 2, MessageFont.MeasureString(pause).Y / 2), 1, SpriteEffects.None, 0);
                        spriteBatch.End();
                    }
                }
                // Restores the back buffer so the player targets can be drawn to the screen.
                GraphicsDevice.SetRenderTarget(null);
                // Draw scene to screen
                GraphicsDevice.Clear(Color.Black);
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
                // rot is the extra angle of a switch in progress: (SwitchingTime - SwitchCount) /
                // SwitchingTime of a quarter turn (π/2), and 0 when no switch is running.
                rot = 0;
                if (SwitchCount > 0)
                {
                    rot = ((SwitchingTime - SwitchCount) / SwitchingTime) * MathHelper.PiOver2;
                }
                for (int i = 0; i < Players; i++)
                {
                    // The source rectangle is the title-safe region, shared by every player
                    // target.
                    RenderTarget2D temp = Player[i].RenderTarget;
                    // Only the title-safe part of each target is shown, the part its scene is placed
                    // in. On the Xbox 360 that is the central 80%, whose border leaves room for
                    // rotation without exposing the target's edges.
                    Rectangle targetVis = view.TitleSafeArea;
                    // Flipping both axes turns the image by a half turn. The two branches below
                    // choose which combinations of CurrentRotation (truncated to int) and rot get
                    // it.
                    SpriteEffects flipped = SpriteEffects.None;
                    if ((int)CurrentRotation > 0 && CurrentRotation + rot <= MathHelper.Pi)
                    {
                        if (rot > Math.PI / 4 || (int)CurrentRotation == 3)
                        {
                            flipped = SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically;
                        }
                    }
                    else if ((int)CurrentRotation >= 3 && CurrentRotation + rot <= 5.497787f)
                    {
                        if (rot != 0 || (int)CurrentRotation == 4)
                        {
                            flipped = SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically;
                        }
                    }
                    // Split screen: both targets are anchored at the centre of the title-safe
                    // area. Player 0 uses a bottom-centre origin and player 1 a top-centre origin,
                    // so they sit above and below the centre and turn around it together.
                    if (Players >= 2)
                    {
                        // Size is width * cos + height * sin by height / 2 * cos + width / 2 *
                        // sin. At angle 0 that gives the full width by half the height, and at π/2
                        // the full height by half the width.
                        if (i == 0)
                            spriteBatch.Draw(temp, new Rectangle(view.TitleSafeArea.X + targetVis.Width / 2, view.TitleSafeArea.Y + targetVis.Height / 2, (int)(view.TitleSafeArea.Width * Math.Cos(CurrentRotation + rot) + view.TitleSafeArea.Height * Math.Sin(CurrentRotation + rot)), (int)(view.TitleSafeArea.Height / 2 * Math.Cos(CurrentRotation + rot) + view.TitleSafeArea.Width / 2 * Math.Sin(CurrentRotation + rot))), targetVis, Color.White, CurrentRotation + rot, new Vector2(targetVis.Width / 2, targetVis.Height), flipped, 0);
                        else if (i == 1)
                            spriteBatch.Draw(Player[i].RenderTarget, new Rectangle(view.TitleSafeArea.X + targetVis.Width / 2, view.TitleSafeArea.Y + view.TitleSafeArea.Height / 2, (int)(view.TitleSafeArea.Width * Math.Cos(CurrentRotation + rot) + view.TitleSafeArea.Height * Math.Sin(CurrentRotation + rot)), (int)(view.TitleSafeArea.Height / 2 * Math.Cos(CurrentRotation + rot) + view.TitleSafeArea.Width / 2 * Math.Sin(CurrentRotation + rot))), targetVis, Color.White, CurrentRotation + rot, new Vector2(targetVis.Width / 2, 0), flipped, 0);
                    }
                    else
                        spriteBatch.Draw(temp, new Rectangle(view.TitleSafeArea.X + targetVis.Width / 2, view.TitleSafeArea.Y + targetVis.Height / 2, (int)(view.TitleSafeArea.Width * Math.Cos(CurrentRotation + rot) + view.TitleSafeArea.Height * Math.Sin(CurrentRotation + rot)), (int)(view.TitleSafeArea.Height * Math.Cos(CurrentRotation + rot) + view.TitleSafeArea.Width * Math.Sin(CurrentRotation + rot))), targetVis, Color.White, CurrentRotation + rot, new Vector2(targetVis.Width / 2, targetVis.Height / 2), flipped, 0);
                }
                // The distance meter is drawn for more than one player, turned with the views.
                if (Players != 1)
                    distanceMeter.Draw(spriteBatch, CurrentRotation + rot);
                // Single-player goals are drawn after the targets, unrotated, in white at 0.4
                // alpha.
                if (Animations.GameType == GameType.SinglePlayer)
                {
                    Color textColor = new Color(1f, 1f, 1f, 0.4f);
                    if (Animations.SinglePlayerGameType == SinglePlayerGameType.Shooter)
                    {
                        // Math.Max keeps the remaining count at zero once the target has been
                        // passed.
                        string lvlText = "Destroy: " + Math.Max(TargetWBCDestroy - Player[0].WBCKilled, 0) + " more WBCs";
                        spriteBatch.DrawString(MessageFont, lvlText, new Vector2(view.TitleSafeArea.X + view.TitleSafeArea.Width - MessageFont.MeasureString(lvlText).X, view.TitleSafeArea.Y + 20), textColor);
                    }
                    if (Animations.SinglePlayerGameType == SinglePlayerGameType.Blind)
                    {
                        string lvlText = "Survive for: " + (int)Math.Max(TargetBlindDistance - Player[0].CurrentSurvivalDistance, 0) + "nm";
                        spriteBatch.DrawString(MessageFont, lvlText, new Vector2(view.TitleSafeArea.X + view.TitleSafeArea.Width - MessageFont.MeasureString(lvlText).X, view.TitleSafeArea.Y + 20), textColor);
                    }
                    if (Animations.SinglePlayerGameType == SinglePlayerGameType.SizeMatters)
                    {
                        string lvlText = "Survive for: " + (int)Math.Max(TargetDistance - Player[0].CurrentSurvivalDistance, 0) + "nm";
                        spriteBatch.DrawString(MessageFont, lvlText, new Vector2(view.TitleSafeArea.X + view.TitleSafeArea.Width - MessageFont.MeasureString(lvlText).X, view.TitleSafeArea.Y + 20), textColor);
                    }
                    if (Animations.SinglePlayerGameType == SinglePlayerGameType.TopSpeed)
                    {
                        // Speeds are multiplied by 30 to get nm/s, the same conversion as the
                        // results screen.
                        string lvlText = "Top Speed: " + (int)(Player[0].TopSpeed * 30) + "nm/s";
                        string lvlText2 = "Speed: " + (int)(Player[0].Speed * 30) + "nm/s";
                        string lvlText3;
                        spriteBatch.DrawString(MessageFont, lvlText, new Vector2(view.TitleSafeArea.X, view.TitleSafeArea.Y + 20), textColor);
                        spriteBatch.DrawString(MessageFont, lvlText2, new Vector2(view.Width / 2 - MessageFont.MeasureString(lvlText2).X / 2 - 20, view.TitleSafeArea.Y + 20), textColor);
                        if (Animations.SinglePlayerLevel == SinglePlayerLevel.I || Animations.SinglePlayerLevel == SinglePlayerLevel.II || Animations.SinglePlayerLevel == SinglePlayerLevel.III && Player[0].Speed < TargetSpeed / 30f)
                        {
                            lvlText3 = "Target Speed: " + TargetSpeed + "nm/s";
                            spriteBatch.DrawString(MessageFont, lvlText3, new Vector2(view.TitleSafeArea.X + view.TitleSafeArea.Width - MessageFont.MeasureString(lvlText3).X, view.TitleSafeArea.Y + 20), textColor);
                        }
                        else if (Animations.SinglePlayerLevel == SinglePlayerLevel.III && Player[0].Speed >= TargetSpeed / 30f)
                        {
                            // TopSpeed.CurrentTime is divided by 30 and shown in whole seconds.
                            lvlText3 = "Hold Speed: " + (int)(TopSpeed.CurrentTime / 30f) + "s";
                            spriteBatch.DrawString(MessageFont, lvlText3, new Vector2(view.TitleSafeArea.X + view.TitleSafeArea.Width - MessageFont.MeasureString(lvlText3).X, view.TitleSafeArea.Y + 20), textColor);
                        }
                    }
                }
                // Drawn last in the composite, so it appears over the game views and the goals.
                frmSessionEnded.Draw(spriteBatch);
                spriteBatch.End();
            }
            // Lets the base DrawableGameComponent finish its own drawing after all three branches.
            base.Draw(gameTime);
        }
    }
}
