/*
 * Drives the client's networking in two ways. In one, the test plays the server over a loopback
 * socket and reads the client's answers. In the other, it hands bytes straight to ReceiveData one
 * packet at a time. The cases are delimiter splitting, the Hello handshake, remote players being
 * created, moved, animated, named and destroyed, pings, the timeout and reconnect cycle, and the
 * refused connect status. The tests count 50 frames of the player loop to a second.
 */
using System.Linq;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using Xunit;

public class NetworkTests : Play
{
    [Fact]
    public void Connects_at_start_and_splits_what_arrives_on_the_delimiter()
    {
        StartConnected();
        // Both creations go out in one write, so the client must cut them apart on the delimiter.
        Send(Creation(1, 2, 0), Creation(3, 4, 0));
        Until(() => EventManager.livePlayers.Count == 2);
        Assert.Equal(2, EventManager.livePlayers.Count);

        // Id 1, then a name length of 3 as two little-endian bytes, then the three UTF-8 bytes and
        // the delimiter.
        byte[] name = Packet(ServerToClientPacket.PlayerChangeName, 1, 3, 0).Concat(Encoding.UTF8.GetBytes("Bob")).Concat(Netty.DELIMITER).ToArray();
        // These 4 bytes stop right after the length and carry no delimiter, so the client must
        // keep them buffered and leave the name unset until the rest arrives.
        peer.Send(name.Take(4).ToArray());
        Thread.Sleep(100);
        PlayerLoop.Frame();
        Assert.Null(EventManager.livePlayers[1].playerName);
        peer.Send(name.Skip(4).ToArray());
        Until(() => EventManager.livePlayers[1].playerName != null);
        Assert.Equal("Bob", EventManager.livePlayers[1].playerName);
    }

    [Fact]
    public void Hello_is_answered_with_the_skin_and_PlayerConnect()
    {
        StartConnected();
        Send(Packet(ServerToClientPacket.Hello));
        // EditSkin carries icon 84 as the bytes 84, 0 and then the parts 1, 0, 15, 0, the same
        // bytes Creation writes. PlayerConnect follows it.
        var answers = Answers(2);
        Assert.Equal(new byte[] { (byte)ClientToServerPacket.EditSkin, 84, 0, 1, 0, 15, 0 }, answers[0]);
        Assert.Equal(new byte[] { (byte)ClientToServerPacket.PlayerConnect }, answers[1]);
    }

    [Fact]
    public void Creation_puts_a_skinned_remote_player_in_place_and_answers_with_its_ids()
    {
        StartConnected();
        Send(Creation(500, -24, 64));
        Until(() => EventManager.livePlayers.Count == 1);
        GameObject player = EventManager.livePlayers[0].playerObject;
        // Creation encodes x 500 as (500 + 1024) * 1000 = 1524000 and y -24 as 1000000, and the
        // client must undo both.
        Assert.Equal(new Vector3(500, -24, 0), player.transform.position);
        // Rotation 64 of 256 steps is a quarter turn: 64 * 360 / 256 = 90 degrees.
        Assert.Equal(90, player.transform.eulerAngles.z, 3);
        Assert.Equal("icon84", Part(player, "dollar_skin_icon").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("wings0", Part(player, "dollar_skin_wings_right").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(scene.game.skinColor[15], Part(player, "dollar_skin_background").GetComponent<SpriteRenderer>().material.color);
        // The answer echoes local id 0 and the java id bytes 1 2 3 4 from the creation packet.
        Assert.Equal(new byte[] { (byte)ClientToServerPacket.PlayerCreation, 0, 1, 2, 3, 4 }, Answers(1)[0]);
    }

    [Fact]
    public void Moves_glide_and_turn_the_player_and_a_player_unmoved_for_10_s_goes()
    {
        Start();
        Receive(Creation(0, 0, 64));
        Receive(Creation(0, 0, 0));
        Frames(50);
        Transform moved = EventManager.livePlayers[0].playerObject.transform;
        Assert.Equal(90, moved.eulerAngles.z, 3);
        Receive(Move(0, 10, 0, 128));
        // No player has id 7, so this move must change nothing.
        Receive(Move(7, 10, 0, 0));
        Frames(50);
        // After one second player 0 is close to x 10 but not required to be exactly there, since
        // it glides rather than jumps.
        Assert.InRange(moved.position.x, 9.9f, 10);
        float z = moved.eulerAngles.z;
        // Rotation 128 is a half turn, 180 degrees.
        Assert.Equal(180, z, 3);
        // Blend follows the turn. At 180 degrees it is 0.5 - 180 / 35 / 2, about -2.07.
        Assert.Equal(0.5f - z / 35 / 2, moved.GetComponent<Animator>().parameters["Blend"], 3);

        // One ping per 50 frames for ten seconds keeps the network timeout from dropping everyone,
        // so only the time since a move matters.
        for (int second = 0; second < 10; second++)
        {
            Receive(Packet(ServerToClientPacket.PingReceive, 2));
            Frames(50);
        }
        // Player 0, last moved about ten seconds ago, goes. Player 1, never moved, stays.
        Assert.Equal(new[] { 1 }, EventManager.livePlayers.Select(lp => lp.playerId));
    }

    [Fact]
    public void State_2_kills_the_player_with_a_particle_for_3_s_and_another_state_revives_it()
    {
        Start();
        Receive(Creation(0, 0, 0));
        Animator animator = EventManager.livePlayers[0].playerObject.GetComponent<Animator>();
        Receive(Packet(ServerToClientPacket.PlayerChangeAnimation, 0, 2));
        Assert.True(animator.GetBool("Dead"));
        // The particle is a clone among the loop's objects and must be gone after 150 frames,
        // three seconds.
        Assert.Contains(PlayerLoop.objects, o => o.name == "DeathParticle(Clone)");
        Frames(150);
        Assert.DoesNotContain(PlayerLoop.objects, o => o.name == "DeathParticle(Clone)");
        Receive(Packet(ServerToClientPacket.PlayerChangeAnimation, 0, 1));
        Assert.False(animator.GetBool("Dead"));
    }

    [Fact]
    public void A_name_shows_on_the_players_PlayerName_text()
    {
        Start();
        Receive(Creation(0, 0, 0));
        // Length 4 is the UTF-8 byte count of Zoë, one more than its letters, so the client must
        // count bytes, not characters.
        Receive(Packet(ServerToClientPacket.PlayerChangeName, 0, 4, 0).Concat(Encoding.UTF8.GetBytes("Zoë")).ToArray());
        Assert.Equal("Zoë", Part(EventManager.livePlayers[0].playerObject, "PlayerName").GetComponent<TextMeshPro>().text);
    }

    [Fact]
    public void Destroy_removes_the_player_and_unknown_ids_are_ignored()
    {
        Start();
        Receive(Creation(0, 0, 0));
        GameObject player = EventManager.livePlayers[0].playerObject;
        // A packet made of the unknown id 99 alone must be skipped without harm.
        Receive(99);
        Receive(Packet(ServerToClientPacket.PlayerDestroy, 5));
        Assert.Single(EventManager.livePlayers);
        Receive(Packet(ServerToClientPacket.PlayerDestroy, 0));
        Assert.Empty(EventManager.livePlayers);
        Assert.DoesNotContain(player, PlayerLoop.objects);

        // The test expects each creation to take the next id, from 1 on. At 256 the cast wraps to
        // 0, so every destroy hits only if the client's ids also wrap as a byte.
        for (int created = 1; created <= 256; created++)
        {
            Receive(Creation(0, 0, 0));
            Receive(Packet(ServerToClientPacket.PlayerDestroy, (byte)created));
        }
        Assert.Empty(EventManager.livePlayers);
    }

    [Fact]
    public void A_ping_shows_the_count_answers_and_restarts_the_timeout()
    {
        StartConnected();
        Frames(100);
        Send(Packet(ServerToClientPacket.PingReceive, 3));
        Assert.Equal(new byte[] { (byte)ClientToServerPacket.PingSend }, Answers(1)[0]);
        // The count byte 3 becomes the shown player count.
        Assert.Equal("3", scene.game.playerCountText.text);
        Assert.True(scene.events.lastPing >= 2);
    }

    [Fact]
    public void Without_pings_the_client_drops_players_and_reconnects_3_times_then_shows_the_panel()
    {
        StartConnected();
        // Five bytes of a creation, with no delimiter, are left in the client's buffer before the
        // drop.
        peer.Send(Creation(0, 0, 0).Take(5).ToArray());
        Thread.Sleep(100);
        Receive(Creation(0, 0, 0));
        // Four seconds with no ping give the first timeout, which clears the players and
        // reconnects.
        Frames(200);
        Assert.Empty(EventManager.livePlayers);
        Assert.Equal(1, scene.events.networkTimeout);
        // The client's reconnect is taken as the new peer.
        peer = server.AcceptSocket();
        Send(Creation(0, 0, 0));
        Until(() => EventManager.livePlayers.Count == 1);
        // Exactly one player shows the five stale bytes did not join the new packet.
        Assert.Single(EventManager.livePlayers);
        peer.Close();
        // With the server gone each reconnect fails. 410 frames bring the count to 3 with the
        // panel still hidden, and 200 more show it and hide the user count.
        server.Stop();
        Frames(410);
        Assert.Equal(3, scene.events.networkTimeout);
        Assert.False(scene.events.reconnectNetworkUI.activeSelf);
        Frames(200);
        Assert.True(scene.events.reconnectNetworkUI.activeSelf);
        Assert.False(scene.events.userAmountUI.activeSelf);

        // Retrying hides the panel and starts the count again, back at 1 after four seconds.
        scene.events.RetryNetwork();
        Assert.False(scene.events.reconnectNetworkUI.activeSelf);
        Frames(200);
        Assert.Equal(1, scene.events.networkTimeout);
    }

    [Fact]
    public void A_connect_status_other_than_1_to_3_is_logged_as_refused()
    {
        Start();
        var log = Log();
        // Status 3 passes, while 4 is logged as refused.
        Receive(Packet(ServerToClientPacket.Connect, 0, 3));
        Assert.DoesNotContain("Connection Refused", log.ToString());
        Receive(Packet(ServerToClientPacket.Connect, 0, 4));
        Assert.Contains("Connection Refused", log.ToString());
    }
}
