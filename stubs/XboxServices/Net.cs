// Stand-in for XNA 4.0's Microsoft.Xna.Framework.Net (Xbox LIVE sessions between consoles), which
// MonoGame lacks. A session is carried between two instances of the game on this machine over TCP
// on loopback (127.0.0.1); the port is the setting CATCHACOLD_NET_PORT, else 39390. The host
// listens, a joiner connects; packets are strings framed by length. Only the members the game calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType
    {
        PlayerMatch,
    }

    /// <summary>
    /// Only None and Reliable exist in this stub, while XNA also offers InOrder, ReliableInOrder
    /// and Chat.
    /// </summary>
    public enum SendDataOptions
    {
        None,
        Reliable,
    }

    /// <summary>
    /// This stub can write only strings, while XNA's PacketWriter is a BinaryWriter with writes for
    /// every primitive and vector type.
    /// </summary>
    public class PacketWriter
    {
        internal MemoryStream Stream = new MemoryStream();
        BinaryWriter writer;

        public PacketWriter()
        {
            writer = new BinaryWriter(Stream);
        }

        public void Write(string value)
        {
            writer.Write(value);
        }
    }

    /// <summary>
    /// This stub can read only strings, while XNA's PacketReader is a BinaryReader with the
    /// matching reads.
    /// </summary>
    public class PacketReader
    {
        BinaryReader reader = new BinaryReader(new MemoryStream(new byte[0]));

        internal void SetData(byte[] data)
        {
            reader = new BinaryReader(new MemoryStream(data));
        }

        public string ReadString()
        {
            return reader.ReadString();
        }
    }

    public class NetworkGamer : Gamer
    {
        internal NetworkGamer(string gamertag)
        {
            Gamertag = gamertag;
        }

        public bool IsLocal
        {
            get { return this is LocalNetworkGamer; }
        }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        NetworkSession session;
        internal Queue<KeyValuePair<NetworkGamer, byte[]>> Inbox = new Queue<KeyValuePair<NetworkGamer, byte[]>>();

        internal LocalNetworkGamer(string gamertag, NetworkSession session)
            : base(gamertag)
        {
            this.session = session;
        }

        public bool IsDataAvailable
        {
            get { return Inbox.Count > 0; }
        }

        /// <summary>
        /// Sends the packet to every gamer in the session, this machine's own gamers included, and
        /// empties the writer. Loopback TCP delivers every packet, so both options are reliable.
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            byte[] packet = data.Stream.ToArray();
            data.Stream.SetLength(0);
            session.Send(this, packet);
        }

        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            KeyValuePair<NetworkGamer, byte[]> packet = Inbox.Dequeue();
            sender = packet.Key;
            data.SetData(packet.Value);
            return packet.Value.Length;
        }
    }

    public class GamerCollection<T> : ReadOnlyCollection<T>
    {
        internal GamerCollection(IList<T> list)
            : base(list)
        {
        }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        public NetworkGamer Gamer { get; internal set; }
    }

    public class GamerLeftEventArgs : EventArgs
    {
        public NetworkGamer Gamer { get; internal set; }
    }

    public class NetworkSessionEndedEventArgs : EventArgs
    {
    }

    public class AvailableNetworkSession
    {
        internal string HostGamertag;
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> list)
            : base(list)
        {
        }

        public void Dispose()
        {
        }
    }

    public class NetworkSession : IDisposable
    {
        const byte Hello = 1, JoinRequest = 2, Data = 3;

        /// <summary>
        /// One TCP link to another instance and the gamer on its far end (null until it has joined).
        /// </summary>
        class Link
        {
            public TcpClient Client;
            public NetworkGamer Gamer;
            public List<byte> Received = new List<byte>();
        }

        TcpListener listener;
        int maxGamers;
        List<Link> links = new List<Link>();
        List<Link> pendingLinks = new List<Link>();
        List<NetworkGamer> allGamers = new List<NetworkGamer>();
        List<NetworkGamer> previousGamers = new List<NetworkGamer>();
        List<LocalNetworkGamer> localGamers = new List<LocalNetworkGamer>();
        List<NetworkGamer> joinedToRaise = new List<NetworkGamer>();
        bool started;

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        public bool AllowJoinInProgress { get; set; }
        public bool IsDisposed { get; private set; }
        public NetworkGamer Host { get; private set; }
        public GamerCollection<NetworkGamer> AllGamers { get; private set; }
        public GamerCollection<NetworkGamer> PreviousGamers { get; private set; }
        public GamerCollection<LocalNetworkGamer> LocalGamers { get; private set; }

        NetworkSession()
        {
            AllGamers = new GamerCollection<NetworkGamer>(allGamers);
            PreviousGamers = new GamerCollection<NetworkGamer>(previousGamers);
            LocalGamers = new GamerCollection<LocalNetworkGamer>(localGamers);
            LocalNetworkGamer local = new LocalNetworkGamer(LocalGamertag(), this);
            localGamers.Add(local);
            allGamers.Add(local);
            joinedToRaise.Add(local);
        }

        static int Port
        {
            get
            {
                int port;
                if (int.TryParse(Environment.GetEnvironmentVariable("CATCHACOLD_NET_PORT"), out port))
                    return port;
                return 39390;
            }
        }

        static string LocalGamertag()
        {
            for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++)
            {
                if (Gamer.SignedInGamers[index] != null)
                    return Gamer.SignedInGamers[index].Gamertag;
            }
            return Environment.UserName;
        }

        /// <summary>
        /// Hosts a session: listens on loopback and greets each caller with the host's gamertag.
        /// </summary>
        public static NetworkSession Create(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers)
        {
            NetworkSession session = new NetworkSession();
            session.maxGamers = maxGamers;
            session.AllowJoinInProgress = true;
            session.Host = session.localGamers[0];
            session.listener = new TcpListener(IPAddress.Loopback, Port);
            session.listener.Start();
            Thread accept = new Thread(session.AcceptLoop);
            accept.IsBackground = true;
            accept.Start();
            return session;
        }

        void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch
                {
                    return;
                }
                lock (pendingLinks)
                {
                    bool open = !IsDisposed && (!started || AllowJoinInProgress) && allGamers.Count < maxGamers;
                    if (!open)
                    {
                        client.Close();
                        continue;
                    }
                    Link link = new Link();
                    link.Client = client;
                    try
                    {
                        WriteFrame(link, Hello, localGamers[0].Gamertag);
                        pendingLinks.Add(link);
                    }
                    catch
                    {
                        client.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Looks for a host on this machine; the collection holds it if one answers and is open.
        /// </summary>
        public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, int maxLocalGamers, object searchProperties)
        {
            List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
            try
            {
                using (TcpClient client = Connect())
                {
                    AvailableNetworkSession available = new AvailableNetworkSession();
                    available.HostGamertag = ReadHello(client);
                    found.Add(available);
                }
            }
            catch (Exception)
            {
            }
            return new AvailableNetworkSessionCollection(found);
        }

        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            TcpClient client = Connect();
            string hostGamertag = ReadHello(client);
            NetworkSession session = new NetworkSession();
            Link link = new Link();
            link.Client = client;
            link.Gamer = new NetworkGamer(hostGamertag);
            session.WriteFrame(link, JoinRequest, session.localGamers[0].Gamertag);
            session.links.Add(link);
            session.Host = link.Gamer;
            session.allGamers.Insert(0, link.Gamer);
            session.joinedToRaise.Insert(0, link.Gamer);
            return session;
        }

        static TcpClient Connect()
        {
            TcpClient client = new TcpClient();
            client.Connect(IPAddress.Loopback, Port);
            client.ReceiveTimeout = 2000;
            return client;
        }

        static string ReadHello(TcpClient client)
        {
            BinaryReader reader = new BinaryReader(client.GetStream());
            reader.ReadInt32();
            if (reader.ReadByte() != Hello)
                throw new IOException("Not a session host.");
            return reader.ReadString();
        }

        public void StartGame()
        {
            started = true;
        }

        /// <summary>
        /// Pumps the links on the game's thread: takes in joiners, queues received packets for the
        /// local gamers, and raises GamerJoined, GamerLeft and SessionEnded.
        /// </summary>
        public void Update()
        {
            if (IsDisposed)
                return;
            List<NetworkGamer> joined = new List<NetworkGamer>(joinedToRaise);
            joinedToRaise.Clear();
            foreach (NetworkGamer gamer in joined)
                if (GamerJoined != null)
                    GamerJoined(this, new GamerJoinedEventArgs { Gamer = gamer });

            lock (pendingLinks)
            {
                for (int i = pendingLinks.Count - 1; i >= 0; i--)
                {
                    Link link = pendingLinks[i];
                    bool open = Pump(link);
                    if (link.Gamer != null || !open)
                        pendingLinks.RemoveAt(i);
                    if (link.Gamer != null)
                    {
                        links.Add(link);
                        allGamers.Add(link.Gamer);
                        if (GamerJoined != null)
                            GamerJoined(this, new GamerJoinedEventArgs { Gamer = link.Gamer });
                    }
                    if (!open)
                        link.Client.Close();
                }
            }

            for (int i = links.Count - 1; i >= 0; i--)
            {
                Link link = links[i];
                if (Pump(link))
                    continue;
                link.Client.Close();
                links.RemoveAt(i);
                allGamers.Remove(link.Gamer);
                previousGamers.Add(link.Gamer);
                if (GamerLeft != null)
                    GamerLeft(this, new GamerLeftEventArgs { Gamer = link.Gamer });
                // A joiner's session ends with its host.
                if (link.Gamer == Host && SessionEnded != null)
                    SessionEnded(this, new NetworkSessionEndedEventArgs());
            }
        }

        /// <summary>
        /// Reads what has arrived on a link and handles each whole frame. False once it is closed.
        /// </summary>
        bool Pump(Link link)
        {
            bool open = true;
            try
            {
                Socket socket = link.Client.Client;
                while (socket.Available > 0)
                {
                    byte[] buffer = new byte[socket.Available];
                    int read = socket.Receive(buffer);
                    for (int i = 0; i < read; i++)
                        link.Received.Add(buffer[i]);
                }
                if (socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0)
                    open = false;
            }
            catch (Exception)
            {
                open = false;
            }

            while (link.Received.Count >= 4)
            {
                int length = BitConverter.ToInt32(link.Received.ToArray(), 0);
                if (link.Received.Count < 4 + length)
                    break;
                byte[] frame = link.Received.GetRange(4, length).ToArray();
                link.Received.RemoveRange(0, 4 + length);
                byte kind = frame[0];
                if (kind == JoinRequest && link.Gamer == null)
                    link.Gamer = new NetworkGamer(new BinaryReader(new MemoryStream(frame, 1, frame.Length - 1)).ReadString());
                else if (kind == Data && link.Gamer != null)
                    foreach (LocalNetworkGamer local in localGamers)
                        local.Inbox.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(link.Gamer, SubArray(frame, 1)));
            }
            return open;
        }

        static byte[] SubArray(byte[] data, int start)
        {
            byte[] part = new byte[data.Length - start];
            Array.Copy(data, start, part, 0, part.Length);
            return part;
        }

        internal void Send(LocalNetworkGamer sender, byte[] packet)
        {
            foreach (LocalNetworkGamer local in localGamers)
                local.Inbox.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(sender, packet));
            foreach (Link link in links)
            {
                try
                {
                    WriteFrame(link, Data, packet);
                }
                catch (Exception)
                {
                    // A broken link is found and dropped by the next Update.
                }
            }
        }

        void WriteFrame(Link link, byte kind, string text)
        {
            MemoryStream body = new MemoryStream();
            new BinaryWriter(body).Write(text);
            WriteFrame(link, kind, body.ToArray());
        }

        void WriteFrame(Link link, byte kind, byte[] payload)
        {
            MemoryStream frame = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(frame);
            writer.Write(payload.Length + 1);
            writer.Write(kind);
            writer.Write(payload);
            link.Client.GetStream().Write(frame.GetBuffer(), 0, (int)frame.Length);
        }

        public void Dispose()
        {
            if (IsDisposed)
                return;
            IsDisposed = true;
            if (listener != null)
                listener.Stop();
            lock (pendingLinks)
            {
                foreach (Link link in pendingLinks)
                    link.Client.Close();
            }
            foreach (Link link in links)
                link.Client.Close();
        }
    }
}
