using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from no saved prefs and a fresh scene, built by the start's own Scene and played
/// by the stand-in's player loop; network tests may serve Netty from a loopback listener.
/// </summary>
public abstract class Play : IDisposable
{
    protected Scene scene;
    protected TcpListener server;
    protected Socket peer;
    readonly List<byte> heard = new List<byte>();

    protected Play()
    {
        PlayerLoop.Reset();
        PlayerPrefs.DeleteAll();
        EventManager.livePlayers.Clear();
        EventManager.livePlayersAmount = 0;
        Netty.buffer.Clear();
    }

    public void Dispose()
    {
        PlayerLoop.Quit();
        peer?.Close();
        server?.Stop();
    }

    protected void Start()
    {
        scene = new Scene("127.0.0.1");
        PlayerLoop.Frame();
    }

    protected void Listen()
    {
        server = new TcpListener(IPAddress.Loopback, Netty.serverPort);
        server.Start();
    }

    /// <summary>Starts the scene against a loopback server and takes its connection.</summary>
    protected void StartConnected()
    {
        Listen();
        Start();
        peer = server.AcceptSocket();
    }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++) PlayerLoop.Frame();
    }

    /// <summary>Plays frames, 10 ms apart, until done or 150 frames have passed.</summary>
    protected static void Until(Func<bool> done)
    {
        for (int i = 0; i < 150 && !done(); i++)
        {
            PlayerLoop.Frame();
            Thread.Sleep(10);
        }
    }

    protected void Send(params byte[][] packets) => peer.Send(packets.SelectMany(p => p.Concat(Netty.DELIMITER)).ToArray());

    /// <summary>The packets the client has sent, split on the delimiter, once there are count of them.</summary>
    protected List<byte[]> Answers(int count)
    {
        List<byte[]> packets = new List<byte[]>();
        Until(() =>
        {
            byte[] chunk = new byte[1024];
            while (peer.Available > 0) heard.AddRange(chunk.Take(peer.Receive(chunk)));
            packets.Clear();
            for (int start = 0, i = 2; i < heard.Count; i++)
                if (heard.Skip(i - 2).Take(3).SequenceEqual(Netty.DELIMITER))
                {
                    packets.Add(heard.Skip(start).Take(i - 2 - start).ToArray());
                    start = i + 1;
                }
            return packets.Count >= count;
        });
        return packets;
    }

    protected void Receive(params byte[] packet)
    {
        scene.netty.ReceiveData(packet);
        PlayerLoop.Frame();
    }

    protected static StringWriter Log()
    {
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        return log;
    }

    protected static byte[] Packet(ServerToClientPacket id, params byte[] body) => body.Prepend((byte)id).ToArray();

    /// <summary>Skin 0's parts, at world x and y, rotation 0 to 255, java id 1 2 3 4.</summary>
    protected static byte[] Creation(int x, int y, byte rotation, byte animation = 0) => Packet(ServerToClientPacket.PlayerCreation,
        BitConverter.GetBytes((ushort)84).Concat(new byte[] { 1, 0, 15, 0 }).Concat(BitConverter.GetBytes((x + 1024) * 1000))
            .Concat(BitConverter.GetBytes((y + 1024) * 1000)).Concat(new byte[] { rotation, animation, 1, 2, 3, 4 }).ToArray());

    protected static byte[] Move(byte id, int x, int y, byte rotation) => Packet(ServerToClientPacket.PlayerMove,
        BitConverter.GetBytes((x + 1024) * 1000).Concat(BitConverter.GetBytes((y + 1024) * 1000)).Prepend(id).Append(rotation).ToArray());

    protected static Transform Part(GameObject o, string name) => o.transform.Find(name);
}
