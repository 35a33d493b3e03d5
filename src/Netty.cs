/*
 * Keeps one TCP connection to a game server and frames byte packets in both directions. The static
 * send helpers build outgoing packets, and Send writes each one followed by the three-byte
 * DELIMITER. Incoming bytes arrive in ReceiveCallBack on a socket callback thread, collect in the
 * static buffer and are cut at each delimiter. Each cut packet goes to ReceiveData, whose handlers
 * read fixed byte offsets and pass the result to MainThread.Call. The static connection methods
 * reach the instance through singleton, so Awake must run before Connect, which Start calls.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System.Net.Sockets;
using System.Net;
using System;
using System.Threading;
using System.Linq;
using System.IO.Compression;

public class Netty : MonoBehaviour
{

    /// <summary>
    /// Written after every outgoing packet and searched for in the incoming stream. A payload that
    /// contains this three-byte sequence is cut at that point.
    /// </summary>
    public static byte[] DELIMITER = { 0,250,128};

    /// <summary>
    /// Receive chunk refilled by each BeginReceive. Its bytes are copied into buffer before the
    /// next receive is posted.
    /// </summary>
    private byte[] _buffer = new byte[1024];
    public string serverAddress = "game-server.example";
    public const int serverPort = 9701;
    public bool isConnected = false;
    /// <summary>
    /// Set in Awake. The static members work on the most recently awakened instance.
    /// </summary>
    private static Netty singleton;

    /// <summary>
    /// ReceiveCallBack reads serverRunning and stopCallback to end the receive loop. Connect resets
    /// both so that a reconnect can receive again.
    /// </summary>
    public static bool serverRunning = true;
    public static bool stopCallback = false;
    private Socket sServer;

    private Thread _thread;

    /// <summary>
    /// Boxed bytes that have been received but not yet cut into packets. They persist across
    /// callbacks, so a packet split over several reads is joined here.
    /// </summary>
    public static ArrayList buffer = new ArrayList();

    /// <summary>
    /// Rolling window over the last three scanned bytes, with the oldest in _2, compared in order
    /// against DELIMITER.
    /// </summary>
    private byte byteDelimiter_0;
    private byte byteDelimiter_1;
    private byte byteDelimiter_2;


    private void Awake()
    {
        singleton = this;
        Debug.Log("Client Awake -------");
    }

    // Start is called before the first frame update
    void Start()
    {
        Connect();
    }

    /// <summary>
    /// Copies the socket's Connected state into isConnected each frame. ReceiveCallBack stops
    /// posting receives once it reads false.
    /// </summary>
    private void Update()
    {
        if (sServer == null) return;
        if (isConnected != sServer.Connected)
        {
            isConnected = sServer.Connected;
        }
    }

    private void OnApplicationQuit()
    {
        if (sServer != null)
        {
            sServer.Close();
            sServer = null;
            serverRunning = false;
        }
    }


    /// <summary>
    /// Blocks until the TCP connect completes, then posts the first asynchronous receive with the
    /// socket as its state. Any failure ends in Disconnect, including a host with no IPv4 address.
    /// </summary>
    public static void Connect()
    {   
        try
        {
            singleton.sServer = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            IPAddress serverAdress;
            // A literal IP string is used directly. Otherwise DNS is queried and the first IPv4
            // address is taken, and First throws if there is none.
            if (!IPAddress.TryParse(singleton.serverAddress, out serverAdress))
            {
                serverAdress = Dns.GetHostEntry(singleton.serverAddress).AddressList.First(a => a.AddressFamily == AddressFamily.InterNetwork);
            }

            IPEndPoint serverEndpoint = new IPEndPoint(serverAdress, serverPort);
            singleton.sServer.Connect(serverEndpoint);
            singleton.isConnected = singleton.sServer.Connected;


            stopCallback = false;
            serverRunning = true;

            //Changed method to avoid thread crash at exit
            singleton.sServer.BeginReceive(singleton._buffer, 0, singleton._buffer.Length, SocketFlags.None, new AsyncCallback(singleton.ReceiveCallBack),singleton.sServer);
        }
        catch(Exception e)
        {
            Disconnect();
        }
    }

    /// <summary>
    /// Poll waits up to 1000 microseconds and reports readable either when data is waiting or when
    /// the peer has closed. Readable with nothing available therefore means closed, and only that
    /// case returns false. Throws if sServer is null.
    /// </summary>
    public static bool SocketConnected()
    {
        bool part1 = singleton.sServer.Poll(1000, SelectMode.SelectRead);
        bool part2 = singleton.sServer.Available == 0;

        if (part1 && part2)
            return false;
        else
            return true;
    }


    /// <summary>
    /// Does nothing when no socket is open. Clearing buffer drops any partial packet, and
    /// stopCallback makes a late callback exit.
    /// </summary>
    public static void Disconnect()
    {
        if(singleton.sServer != null)
        {
            singleton.sServer.Close();
            singleton.sServer = null;
            buffer.Clear();
            stopCallback = true;
            serverRunning = false;
            Debug.Log("Client disconnect -------");
        }
    }

    /// <summary>
    /// Runs on a socket callback thread. Each call handles one receive and posts the next, so every
    /// early return stops receiving until Connect runs again.
    /// </summary>
    void ReceiveCallBack(IAsyncResult AR)
    {
        // AsyncState carries the socket the receive was posted on, so callbacks for a closed or
        // replaced socket are ignored.
        if (sServer == null || AR.AsyncState != sServer)
            return;

        if (stopCallback == true)   // We need to disable the listener if the game ested
        {
            Debug.Log("Stopping callbacks");
            return;
        }

        if (!serverRunning)
        {
            sServer.Close();
            sServer = null;
            Debug.Log("Closing Server...");
            return;
        }

        int nByteReceived = sServer.EndReceive(AR);

        if (!isConnected)
            return;

        // Zero bytes means the peer closed the connection.
        if (nByteReceived <= 0)
            return;

        try
        {
            for (int i = 0; i < nByteReceived; i++)
            {
                buffer.Add(_buffer[i]);
            }

            bool loops = true;

            while (loops) // Check if it there isnt two packets in the buffer
            {
                if (buffer.Count > 0)
                {

                    bool delimiterFound = false;
                    int found = 0;

                    // Each pass rescans buffer from index 0. found is the index of the delimiter's
                    // last byte.
                    for (int i = 0; i < buffer.Count; i++)
                    {
                        byteDelimiter_2 = byteDelimiter_1;
                        byteDelimiter_1 = byteDelimiter_0;
                        byteDelimiter_0 = (byte)buffer[i];

                        if (byteDelimiter_0 == DELIMITER[2] && byteDelimiter_1 == DELIMITER[1] && byteDelimiter_2 == DELIMITER[0])
                        {
                            delimiterFound = true;
                            found = i;

                            byteDelimiter_0 = byteDelimiter_1 = byteDelimiter_2 = 0;
                            break;
                        }
                    }

                    if (delimiterFound)
                    {

                        // Keeps the elements before found, then removes those plus the delimiter's
                        // last byte from buffer. Example: buffer [a, b, d0, d1, d2, c] gives found
                        // 4, packet [a, b, d0, d1] and buffer [c]. The packet keeps the first two
                        // delimiter bytes at its end, past the offsets the handlers read.
                        ArrayList packetBytes = new ArrayList(buffer);
                        packetBytes.RemoveRange(found, packetBytes.Count - found);
                        buffer.RemoveRange(0, packetBytes.Count + 1);


                        byte[] cutPacket = (byte[])packetBytes.ToArray(typeof(byte));

                        ReceiveData(cutPacket);

                        // Only an empty packet stops the loop here. Otherwise the loop scans again
                        // for another complete packet already in buffer.
                        if (packetBytes.Count <= 0)
                            loops = false;
                    }
                    else
                    {
                        loops = false;
                    }
                }
                else
                {
                    loops = false;
                }
            }
        }
        catch (Exception e)
        {
        }

        // Posted even after a handler throws. The failing packet has already left buffer, but
        // later complete packets stay there until the next bytes arrive.
        sServer.BeginReceive(_buffer, 0, _buffer.Length, SocketFlags.None, new AsyncCallback(ReceiveCallBack), sServer);
    }

    /// <summary>
    /// Returns silently when there is no socket or the poll finds it closed. The payload and the
    /// delimiter go out as two Send calls, and socket errors are swallowed.
    /// </summary>
    public static void Send(byte[] packet)
    {
        if (singleton.sServer == null)
            return;

        if (!SocketConnected())
            return;

        try
        {
            singleton.sServer.Send(packet);
            singleton.sServer.Send(DELIMITER);
        }
        catch
        {
        }
    }

    #region send events to network

    /// <summary>
    /// Seven bytes: the packet id, skinIcon as two bytes in BitConverter's machine byte order, then
    /// center, contour, background and wings, each cut to one byte. Offsets 1 to 6 match what
    /// action_PlayerCreation reads.
    /// </summary>
    public static void EditSkin(PlayerWrapper playerWrapper)
    {
        byte[] packet = new byte[7];
        packet[0] = (byte)ClientToServerPacket.EditSkin;
        Buffer.BlockCopy(BitConverter.GetBytes((ushort)playerWrapper.skinIcon), 0, packet, 1, 2);
        packet[3] = (byte)playerWrapper.skinCenter;
        packet[4] = (byte)playerWrapper.skinContour;
        packet[5] = (byte)playerWrapper.skinBackground;
        packet[6] = (byte)playerWrapper.skinWings;
        Send(packet);
    }

    public static void PlayerConnect()
    {
        Send(new byte[] { (byte)ClientToServerPacket.PlayerConnect });
    }

    /// <summary>
    /// Six bytes: the id, localId, then the first four bytes of playerJavaID. A shorter array makes
    /// BlockCopy throw before Send is reached.
    /// </summary>
    public static void PlayerCreation(byte localId, byte[] playerJavaID)
    {
        byte[] packet = new byte[6];
        packet[0] = (byte)ClientToServerPacket.PlayerCreation;
        packet[1] = localId;
        Buffer.BlockCopy(playerJavaID, 0, packet, 2, 4);
        Send(packet);
    }

    public static void PingSend()
    {
        Send(new byte[] { (byte)ClientToServerPacket.PingSend });
    }

    #endregion

    #region call events from network

    //Data events callbacks
    public void ReceiveData(byte[] readBytes)
    {
        // Called from ReceiveCallBack on the socket thread. The first byte picks the handler by
        // its ServerToClientPacket value. An empty packet throws here, and the caller's catch
        // swallows the exception.
        byte packetUsed = readBytes[0];

        switch (packetUsed)
        {
            case (byte)ServerToClientPacket.Connect:
                action_Connect(readBytes);
                break;
            case (byte)ServerToClientPacket.PlayerCreation:
                action_PlayerCreation(readBytes);
                break;
            case (byte)ServerToClientPacket.PlayerMove:
                action_PlayerMove(readBytes);
                break;
            case (byte)ServerToClientPacket.PlayerDestroy:
                action_PlayerDestroy(readBytes);
                break;
            case (byte)ServerToClientPacket.PingReceive:
                action_PingReceive(readBytes);
                break;
            case (byte)ServerToClientPacket.PlayerChangeAnimation:
                action_PlayerAnimationChange(readBytes);
                break;
            case (byte)ServerToClientPacket.Hello:
                action_Hello(readBytes);
                break;
            case (byte)ServerToClientPacket.PlayerChangeName:
                action_PlayerChangeName(readBytes);
                break;
            default:
                Debug.Log("DEFAULT - PACKET NOT EXIST HERE YET... ID: " + packetUsed);
                break;
        }
    }

    /// <summary>
    /// Inflates gzip data in 4096-byte reads until Read returns 0, then returns all of the output
    /// as one array.
    /// </summary>
    private static byte[] Decompress(byte[] data)
    {
        using (MemoryStream compressedStream = new MemoryStream(data))
        {
            using (GZipStream zipStream = new GZipStream(compressedStream, CompressionMode.Decompress))
            {
                using (MemoryStream resultStream = new MemoryStream())
                {
                    int read;
                    byte[] buffer = new byte[4096];

                    while ((read = zipStream.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        resultStream.Write(buffer, 0, read);
                    }

                    return resultStream.ToArray();
                }
            }
        }
    }

    /// <summary>
    /// pos 0 is the least significant bit, so SetBit(ref b, 3, true) turns 0b0000_0001 into
    /// 0b0000_1001. Any pos from 8 to 31 leaves the byte unchanged, and GetBit reads false for
    /// those positions.
    /// </summary>
    public static void SetBit(ref byte aByte, int pos, bool value)
    {
        if (value)
        {
            aByte = (byte)(aByte | (1 << pos));
        }
        else
        {
            aByte = (byte)(aByte & ~(1 << pos));
        }
    }

    public static bool GetBit(byte aByte, int pos)
    {
        if ((aByte & (1 << pos)) != 0)
        {
            return true;
        }
        return false;
    }

    private void action_Connect(byte[] readBytes)
    {
        // Reads the third byte. Values 1 to 3 are accepted without any action, and any other value
        // is logged as a refusal.
        switch (readBytes[2])
        {
            case 0x01:
                break;
            case 0x02:
                break;
            case 0x03:
                break;
            default:
                Debug.Log("Connection Refused");
                break;
        }
    }

    private void action_PlayerCreation(byte[] readBytes)
    {
        Debug.Log("Live player creation packet compilation");
        MainClassParameter.PlayerCreation parameter = new MainClassParameter.PlayerCreation();

        // Layout: [1–2] skinIcon, [3–6] skin bytes, [7–10] X and [11–14] Y as Int32, [15]
        // rotation, [16] animation state, [17–20] player id. A packet shorter than 21 bytes
        // throws, and ReceiveCallBack catches it.
        parameter.skinIcon = System.BitConverter.ToUInt16(readBytes, 1);
        parameter.skinCenter = readBytes[3];
        parameter.skinContour = readBytes[4];
        parameter.skinBackground = readBytes[5];
        parameter.skinWings = readBytes[6];

        parameter.newX = System.BitConverter.ToInt32(readBytes, 7);
        parameter.newY = System.BitConverter.ToInt32(readBytes, 11);
        parameter.rotation = readBytes[15];
        parameter.animationState = readBytes[16];
        byte[] byJavaID = new byte[4];
        Buffer.BlockCopy(readBytes, 17, byJavaID, 0, 4);
        parameter.playerJavaID = byJavaID;

        

        Debug.Log("Main Thread Call");
        MainThread.Call(EventManager.onPlayerCreation, parameter);
        Debug.Log("Main Thread Call--");
    }

    private void action_PlayerMove(byte[] readBytes)
    {
        MainClassParameter.PlayerMove parameter = new MainClassParameter.PlayerMove();

        parameter.playerId = readBytes[1];
        // Layout: [1] player id, [2–5] X, [6–9] Y, [10] rotation.
        parameter.newX = System.BitConverter.ToInt32(readBytes, 2);
        parameter.newY = System.BitConverter.ToInt32(readBytes, 6);
        parameter.rotation = readBytes[10];

        MainThread.Call(EventManager.onPlayerMove, parameter);
    }

    private void action_PlayerDestroy(byte[] readBytes)
    {
        MainClassParameter.PlayerDestroy parameter = new MainClassParameter.PlayerDestroy();

        parameter.playerId = readBytes[1];

        MainThread.Call(EventManager.onPlayerDestroy, parameter);
    }

    private void action_PingReceive(byte[] readBytes)
    {
        MainClassParameter.PingReceive parameter = new MainClassParameter.PingReceive();

        parameter.playerAmount = readBytes[1];

        MainThread.Call(EventManager.onPingReceive, parameter);
    }

    private void action_PlayerAnimationChange(byte[] readBytes)
    {
        MainClassParameter.PlayerChangeAnimation parameter = new MainClassParameter.PlayerChangeAnimation();

        parameter.playerId = readBytes[1];
        parameter.animationState = readBytes[2];

        MainThread.Call(EventManager.onPlayerChangeAnimation, parameter);
    }

    private void action_Hello(byte[] readBytes)
    {
        Debug.Log("---------- Hello Received");
        MainThread.Call(EventManager.onHello);
    }

    private void action_PlayerChangeName(byte[] readBytes)
    {
        MainClassParameter.PlayerChangeName parameter = new MainClassParameter.PlayerChangeName();

        parameter.playerId = readBytes[1];
        // A two-byte length is followed by that many UTF-8 bytes starting at offset 4, so a length
        // of 3 reads bytes 4 to 6.
        int nameLength = System.BitConverter.ToUInt16(readBytes, 2);

        byte[] byName = new byte[nameLength];
        System.Buffer.BlockCopy(readBytes, 4, byName, 0, byName.Length);

        parameter.playerName = System.Text.Encoding.UTF8.GetString(byName);

        MainThread.Call(EventManager.onPlayerChangeName, parameter);
    }

    #endregion
}

/// <summary>
/// Values of the first byte of incoming packets, numbered 1 to 8, on which ReceiveData switches.
/// </summary>
public enum ServerToClientPacket : byte
{
    Connect = 1,
    PlayerCreation,
    PlayerMove,
    PlayerDestroy,
    PingReceive,
    PlayerChangeAnimation,
    Hello,
    PlayerChangeName
}

/// <summary>
/// Values of the first byte of outgoing packets, numbered 1 to 4. The numbers overlap with
/// ServerToClientPacket but mean different things: 3 is PlayerCreation here and PlayerMove on
/// incoming packets.
/// </summary>
public enum ClientToServerPacket : byte
{
    EditSkin = 1,
    PlayerConnect,
    PlayerCreation,
    PingSend
}
