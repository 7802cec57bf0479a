// Stand-in for Photon's wire protocol, shared by the client stand-in and the server stand-in: a message is an
// object[] whose values (int, float, string, bool, byte, Hashtable, object[]) keep their types on the wire.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using ExitGames.Client.Photon;

public static class Protocol
{
    public static void Write(BinaryWriter w, object o)
    {
        switch (o)
        {
            case null: w.Write((byte)0); break;
            case int i: w.Write((byte)1); w.Write(i); break;
            case float f: w.Write((byte)2); w.Write(f); break;
            case string s: w.Write((byte)3); w.Write(s); break;
            case bool b: w.Write((byte)4); w.Write(b); break;
            case byte b: w.Write((byte)5); w.Write(b); break;
            case Hashtable h:
                w.Write((byte)6);
                w.Write(h.Count);
                foreach (var pair in h) { Write(w, pair.Key); Write(w, pair.Value); }
                break;
            case object[] a:
                w.Write((byte)7);
                w.Write(a.Length);
                foreach (var item in a) Write(w, item);
                break;
            default: throw new ArgumentException("cannot send a " + o.GetType());
        }
    }

    public static object Read(BinaryReader r)
    {
        switch (r.ReadByte())
        {
            case 1: return r.ReadInt32();
            case 2: return r.ReadSingle();
            case 3: return r.ReadString();
            case 4: return r.ReadBoolean();
            case 5: return r.ReadByte();
            case 6:
                var h = new Hashtable();
                for (int n = r.ReadInt32(); n > 0; n--)
                {
                    object key = Read(r);
                    h[key] = Read(r);
                }
                return h;
            case 7:
                var a = new object[r.ReadInt32()];
                for (int i = 0; i < a.Length; i++) a[i] = Read(r);
                return a;
            default: return null;
        }
    }
}

// One connection. Each message read is handed to the handler on the connection's own thread, and null
// when the connection ends; without a handler, messages wait in received for the game's frame.
public class NetworkingPeer
{
    readonly TcpClient tcp;
    public readonly ConcurrentQueue<object[]> received = new ConcurrentQueue<object[]>();

    public NetworkingPeer(string host, int port) : this(new TcpClient(host, port), null) { }

    public NetworkingPeer(TcpClient tcp, Action<NetworkingPeer, object[]> handler)
    {
        this.tcp = tcp;
        tcp.NoDelay = true;
        handler = handler ?? ((peer, message) => received.Enqueue(message));
        var reader = new BinaryReader(tcp.GetStream());
        new Thread(() =>
        {
            try { while (true) handler(this, (object[])Protocol.Read(reader)); }
            catch (Exception) { handler(this, null); }
        }) { IsBackground = true }.Start();
    }

    public void Send(params object[] message)
    {
        var buffer = new MemoryStream();
        Protocol.Write(new BinaryWriter(buffer), message);
        try { lock (tcp) tcp.GetStream().Write(buffer.ToArray()); }
        catch (Exception) { }
    }

    public void Close() => tcp.Close();
}
