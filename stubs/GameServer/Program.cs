// Stand-in for the game's server, which is not part of this code and is not rebuilt. It listens on
// 127.0.0.1, port Netty.serverPort, greets each client with Hello, pings every client each second
// with the number connected, prints what clients send, and sends each typed command to every client.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

// Console lines are split on spaces and handed to Parse, which lays them out as one packet for
// SendAll to write with the delimiter to each connected client. A line Parse rejects, or one whose
// numbers fail to parse or overflow, prints the usage text instead. A client whose send fails is
// dropped from the shared list.
const string usage = "commands: create ICON CENTER CONTOUR BACKGROUND WINGS X Y ROTATION ANIMATION JAVAID | move ID X Y ROTATION | anim ID STATE | name ID TEXT | destroy ID | connect STATUS | quit";
List<Socket> clients = new List<Socket>();
TcpListener listener = new TcpListener(IPAddress.Loopback, Netty.serverPort);
listener.Start();
Console.WriteLine("listening on 127.0.0.1:" + Netty.serverPort);
new Thread(() =>
{
    while (true)
    {
        Socket client = listener.AcceptSocket();
        lock (clients) clients.Add(client);
        Console.WriteLine("client connected");
        Send(client, new[] { (byte)ServerToClientPacket.Hello });
        new Thread(() => Read(client)) { IsBackground = true }.Start();
    }
}) { IsBackground = true }.Start();
using Timer pings = new Timer(_ => SendAll(new[] { (byte)ServerToClientPacket.PingReceive, (byte)clients.Count }), null, 1000, 1000);

for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
{
    byte[] packet = null;
    try
    {
        packet = Parse(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
    }
    catch (Exception e) when (e is FormatException || e is OverflowException)
    {
    }
    if (packet == null) Console.WriteLine(usage);
    else SendAll(packet);
}

void SendAll(byte[] packet)
{
    lock (clients)
        foreach (Socket client in clients.ToList()) Send(client, packet);
}

void Send(Socket client, byte[] packet)
{
    try
    {
        client.Send(packet.Concat(Netty.DELIMITER).ToArray());
    }
    catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
    {
        lock (clients) clients.Remove(client);
    }
}

// Splits what a client sends on the delimiter and prints each packet decoded.
void Read(Socket client)
{
    List<byte> pending = new List<byte>();
    byte[] chunk = new byte[1024];
    try
    {
        for (int n; (n = client.Receive(chunk)) > 0;)
        {
            pending.AddRange(chunk.Take(n));
            for (int end; (end = Find(pending)) >= 0; pending.RemoveRange(0, end + Netty.DELIMITER.Length))
                Console.WriteLine("client: " + Decode(pending.Take(end).ToArray()));
        }
    }
    catch (Exception e)
    {
        Console.WriteLine("client: " + e.Message);
    }
    lock (clients) clients.Remove(client);
    client.Close();
    Console.WriteLine("client left");
}

static int Find(List<byte> bytes)
{
    for (int i = 0; i + Netty.DELIMITER.Length <= bytes.Count; i++)
        if (bytes.Skip(i).Take(Netty.DELIMITER.Length).SequenceEqual(Netty.DELIMITER)) return i;
    return -1;
}

static string Decode(byte[] p) => (ClientToServerPacket)p[0] switch
{
    ClientToServerPacket.EditSkin => $"EditSkin icon {BitConverter.ToUInt16(p, 1)} center {p[3]} contour {p[4]} background {p[5]} wings {p[6]}",
    ClientToServerPacket.PlayerConnect => "PlayerConnect",
    ClientToServerPacket.PlayerCreation => $"PlayerCreation local id {p[1]} java id {BitConverter.ToInt32(p, 2)}",
    ClientToServerPacket.PingSend => "ping",
    _ => "unknown packet " + p[0]
};

// Lays each command out as Netty's receive code reads it; null for a line it cannot read.
static byte[] Parse(string[] w)
{
    MemoryStream bytes = new MemoryStream();
    BinaryWriter o = new BinaryWriter(bytes);
    int Coordinate(string world) => (int)((double.Parse(world, CultureInfo.InvariantCulture) + 1024) * 1000);
    switch (w.FirstOrDefault())
    {
        case "create" when w.Length == 11:
            o.Write((byte)ServerToClientPacket.PlayerCreation);
            o.Write(ushort.Parse(w[1]));
            foreach (string part in w[2..6]) o.Write(byte.Parse(part));
            o.Write(Coordinate(w[6]));
            o.Write(Coordinate(w[7]));
            o.Write(byte.Parse(w[8]));
            o.Write(byte.Parse(w[9]));
            o.Write(int.Parse(w[10]));
            break;
        case "move" when w.Length == 5:
            o.Write((byte)ServerToClientPacket.PlayerMove);
            o.Write(byte.Parse(w[1]));
            o.Write(Coordinate(w[2]));
            o.Write(Coordinate(w[3]));
            o.Write(byte.Parse(w[4]));
            break;
        case "anim" when w.Length == 3:
            o.Write(new[] { (byte)ServerToClientPacket.PlayerChangeAnimation, byte.Parse(w[1]), byte.Parse(w[2]) });
            break;
        case "name" when w.Length >= 3:
            byte[] text = Encoding.UTF8.GetBytes(string.Join(" ", w[2..]));
            o.Write((byte)ServerToClientPacket.PlayerChangeName);
            o.Write(byte.Parse(w[1]));
            o.Write((ushort)text.Length);
            o.Write(text);
            break;
        case "destroy" when w.Length == 2:
            o.Write(new[] { (byte)ServerToClientPacket.PlayerDestroy, byte.Parse(w[1]) });
            break;
        case "connect" when w.Length == 2:
            o.Write(new[] { (byte)ServerToClientPacket.Connect, (byte)0, byte.Parse(w[1]) });
            break;
        default:
            return null;
    }
    return bytes.ToArray();
}
