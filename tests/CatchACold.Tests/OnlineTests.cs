/*
 * Runs StartUpScreen's CreateSession and JoinSession against a second NetworkSession opened in the
 * same process, then pumps the sessions' Update until the expected lobby state appears. Session
 * and match state live in static fields on Animations, so each test sets the fields it needs and
 * Dispose clears the session and SessionEnded before the next test. Tests run one at a time
 * because Play.cs turns off xUnit's test parallelization.
 */
using System;
using System.Threading;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace Catch_A_Cold.Tests
{
    /// <summary>
    /// The lobby handshake of StartUpScreen, between two sessions over the Net stand-in.
    /// </summary>
    public class OnlineTests : IDisposable
    {
        Game1 game = new Game1();
        StartUpScreen start;
        /// <summary>
        /// Holds the session the test opens itself: the joiner when StartUpScreen hosts, or the
        /// host when StartUpScreen joins.
        /// </summary>
        NetworkSession other;

        public OnlineTests()
        {
            start = new StartUpScreen(game, new Player[2]);
        }

        public void Dispose()
        {
            if (other != null)
                other.Dispose();
            if (Animations.networkSession != null)
                Animations.networkSession.Dispose();
            // Resets the static session so the next test's JoinSession or CreateSession starts
            // from nothing.
            Animations.networkSession = null;
            Animations.SessionEnded = false;
            game.Dispose();
        }

        static void PumpUntil(Func<bool> done, params NetworkSession[] sessions)
        {
            // Gives the sessions at most 200 rounds of 5 ms, about one second, to reach the
            // condition.
            for (int i = 0; i < 200 && !done(); i++)
            {
                foreach (NetworkSession session in sessions)
                    session.Update();
                Thread.Sleep(5);
            }
            // Checking again makes a timeout fail the test instead of returning quietly.
            Assert.True(done());
        }

        static string ReceiveRemote(NetworkSession session)
        {
            string data = null;
            PumpUntil(() =>
            {
                PacketReader reader = new PacketReader();
                // Packets from local gamers are skipped. The loop stops at the first remote
                // string, so later packets stay queued.
                while (data == null && session.LocalGamers[0].IsDataAvailable)
                {
                    NetworkGamer sender;
                    session.LocalGamers[0].ReceiveData(reader, out sender);
                    if (!sender.IsLocal)
                        data = reader.ReadString();
                }
                return data != null;
            }, session);
            return data;
        }

        [Fact]
        public void TheHostSendsItsSettingsToTheGamerWhoJoins()
        {
            Animations.GameType = GameType.XboxLiveHost;
            Animations.Difficulty = Difficulty.Easy;
            Animations.GameMode = Mode.Sprint;
            start.CreateSession();
            NetworkSession host = Animations.networkSession;
            host.Update();

            // The host must be the only PlayerMatch session that Find returns.
            using (AvailableNetworkSessionCollection found = NetworkSession.Find(NetworkSessionType.PlayerMatch, 1, null))
            {
                Assert.Equal(1, found.Count);
                other = NetworkSession.Join(found[0]);
            }
            // The joiner has to appear in the host's gamer list before the host's settings can be
            // read.
            PumpUntil(() => host.AllGamers.Count == 2, host);

            // Fields are joined by '^', and a field's name and values are split by '*'. The colour
            // is sent as R*G*B of player 0's colour.
            string expected = "^Difficulty*" + (int)Difficulty.Easy + "^GameMode*" + (int)Mode.Sprint + "^PlayerColor*" + Animations.PlayerColor[0].R + "*" + Animations.PlayerColor[0].G + "*" + Animations.PlayerColor[0].B;
            Assert.Equal(expected, ReceiveRemote(other));
        }

        [Fact]
        public void JoinSessionJoinsTheHostAndSendsItsColour()
        {
            Animations.GameType = GameType.XboxLiveJoin;
            // A host created here, for up to two gamers, gives JoinSession a session to find.
            other = NetworkSession.Create(NetworkSessionType.PlayerMatch, 1, 2);
            other.Update();

            start.JoinSession();

            Assert.NotNull(Animations.networkSession);
            // JoinSession keeps the host's gamertag in its HostName field.
            Assert.Equal(other.Host.Gamertag, Play.Field<string>(start, "HostName"));
            PumpUntil(() => other.AllGamers.Count == 2, other);
            Assert.Equal("^PlayerColor*" + Animations.PlayerColor[0].R + "*" + Animations.PlayerColor[0].G + "*" + Animations.PlayerColor[0].B, ReceiveRemote(other));
        }

        [Fact]
        public void JoinSessionWithNoHostSaysSoAndHoldsNoSession()
        {
            // No session exists, so Find returns nothing and no session is kept.
            start.JoinSession();
            Assert.Null(Animations.networkSession);
            Assert.Equal("No network sessions found.", Play.Field<string>(start, "NetworkStatus"));
        }

        [Fact]
        public void AGamerLeavingEndsTheMatchForTheOneLeft()
        {
            Animations.GameType = GameType.XboxLiveHost;
            Animations.SessionEnded = false;
            start.CreateSession();
            NetworkSession host = Animations.networkSession;
            host.Update();
            using (AvailableNetworkSessionCollection found = NetworkSession.Find(NetworkSessionType.PlayerMatch, 1, null))
                other = NetworkSession.Join(found[0]);
            PumpUntil(() => host.AllGamers.Count == 2, host);

            // Disposing the joiner drops it from the host's session. The host's next updates must
            // then set SessionEnded.
            other.Dispose();
            PumpUntil(() => Animations.SessionEnded, host);
            Assert.Equal(1, host.AllGamers.Count);
        }
    }
}
