/*
 * Holds game-wide static state shared across the game: display scale, single-player mode and
 * level, the network session and its two gamer and player-index slots, per-player key and colour
 * tables, difficulty, storage devices, menu state and controller button textures. FindPlayerID
 * maps an input key string to a numbered player slot. It reuses the slot already holding that key,
 * or else claims the first empty one. The two message callbacks close a form and return a paused
 * game to play.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace Catch_A_Cold
{
    struct Animations
    {
        public static float ScaleFactor = 1;
        public static SinglePlayerGameType SinglePlayerGameType;
        public static SinglePlayerLevel SinglePlayerLevel;
        public static bool UseSockets, SessionEnded;
        public static Microsoft.Xna.Framework.Net.NetworkSession networkSession;
        public static Microsoft.Xna.Framework.GamerServices.Gamer[] gamer = new Microsoft.Xna.Framework.GamerServices.Gamer[2];
        public static Microsoft.Xna.Framework.PlayerIndex[] playerIndex = new Microsoft.Xna.Framework.PlayerIndex[2];
        public static string[] PlayerKeys;
        public static Color[] PlayerColor;
        public static Difficulty Difficulty;
        public static bool Controller;
        public static Microsoft.Xna.Framework.Storage.StorageDevice[] Storage;
        public static GameType GameType;
        public static Mode GameMode;
        public static int Stage;
        public static GameMenu gameMenu = GameMenu.Playing;
        public static Texture2D ButtonA, ButtonB, ButtonX, ButtonY;

        /// <summary>
        /// Slot 0 is never matched or assigned, so 0 means no slot was found or free. Both loops
        /// are bounded by PlayerColor.Length, so PlayerKeys must be at least that long. Example:
        /// PlayerColor has 3 entries and PlayerKeys is {x, "A", null}; key "A" returns 1, and key
        /// "B" is stored at index 2 and returns 2.
        /// </summary>
        public static int FindPlayerID(string Key)
        {
            int PlayerID = 0;
            bool Found = false;
            for (int i = 1; i < PlayerColor.Length;i++)
            {
                if (Key == PlayerKeys[i])
                {
                    PlayerID = i;
                    Found = true;
                    break;
                }
            }
            if (!Found)
            {
                for (int ID = 1; ID < PlayerColor.Length; ID++)
                {
                    if (PlayerKeys[ID] == null)
                    {
                        PlayerKeys[ID] = Key;
                        PlayerID = ID;
                        break;
                    }
                }
            }
            return PlayerID;
        }

        public static void Messages_Trigger_Close(AmoebaForm Parent)
        {
            Parent.Close();
        }

        /// <summary>
        /// Only Paused is switched back to Playing; any other menu state is left as it is.
        /// </summary>
        public static void Messages_OnClose(AmoebaForm Sender)
        {
            if (gameMenu == GameMenu.Paused)
                gameMenu = GameMenu.Playing;
        }
    }
}
