// Stand-in for XNA 4.0's Microsoft.Xna.Framework.GamerServices (Xbox LIVE sign-in, the Guide and
// the marketplace), which MonoGame lacks. Sign-in makes a local profile named after the OS user;
// the store answers unpaid, so the game stays in trial mode. Only the members the game calls.
using System;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("CatchACold.Tests")]

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public class Gamer
    {
        static SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        public string Gamertag { get; set; }
        public object Tag { get; set; }

        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }
    }

    public class GamerPrivileges
    {
        public bool AllowOnlineSessions { get; internal set; }
    }

    public class SignedInGamer : Gamer
    {
        public SignedInGamer()
        {
            Privileges = new GamerPrivileges();
        }

        public PlayerIndex PlayerIndex { get; internal set; }
        public GamerPrivileges Privileges { get; private set; }
    }

    public class SignedInGamerCollection
    {
        SignedInGamer[] gamers = new SignedInGamer[4];

        public SignedInGamer this[PlayerIndex index]
        {
            get { return gamers[(int)index]; }
        }

        internal void SignIn(SignedInGamer gamer)
        {
            gamers[(int)gamer.PlayerIndex] = gamer;
        }
    }

    public static class Guide
    {
        static bool isTrialMode = true;

        // No overlay is ever drawn over the game.
        public static bool IsVisible
        {
            get { return false; }
        }

        // Nothing can be bought here, so the game is unpaid; only a test may say otherwise.
        public static bool IsTrialMode
        {
            get { return isTrialMode; }
            internal set { isTrialMode = value; }
        }

        /// <summary>
        /// Signs a local profile in on the first PlayerIndex that has none. Sessions are served on
        /// this machine by the Net stand-in, so the profile may play online.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++)
            {
                if (Gamer.SignedInGamers[index] == null)
                {
                    SignedInGamer gamer = new SignedInGamer();
                    gamer.Gamertag = Environment.UserName;
                    gamer.PlayerIndex = index;
                    gamer.Privileges.AllowOnlineSessions = true;
                    Gamer.SignedInGamers.SignIn(gamer);
                    return;
                }
            }
        }

        /// <summary>
        /// The marketplace has nothing to sell here: the game stays in trial mode.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }
}
