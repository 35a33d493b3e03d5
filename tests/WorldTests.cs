/*
 * Checks scene parts outside networking and skins: the countdown and its finished event, the game
 * over texts, the heart bar from saved lives, the enemy's wait, chase and reset, the save point
 * cylinder's spin, and the terrain mesh adaptor. Each test starts a scene, plays frames of the
 * player loop at fifty to a second, and reads the objects.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WorldTests : Play
{
    [Fact]
    public void The_countdown_shows_3_2_1_a_second_apart_and_tells_its_listeners()
    {
        Start();
        Text text = scene.countdown.GetComponent<Text>();
        scene.countdown.SetActive(true);
        Assert.Equal("3", text.text);
        // 51 frames, one past a second, bring the text to 2, and 50 more bring it to 1.
        Frames(51);
        Assert.Equal("2", text.text);
        Frames(50);
        Assert.Equal("1", text.text);

        int told = 0;
        // OnCountdownFinished is static, so the listener is removed afterwards to keep it out of
        // later tests.
        CountdownText.CountdownFinished listener = () => told++;
        CountdownText.OnCountdownFinished += listener;
        scene.countdown.SetActive(false);
        // Switching the countdown off and on calls the listener exactly once.
        scene.countdown.SetActive(true);
        CountdownText.OnCountdownFinished -= listener;
        Assert.Equal(1, told);
    }

    [Fact]
    public void The_game_over_panel_shows_the_score_and_the_highscore()
    {
        PlayerPrefs.SetInt("HighScore1", 40);
        Start();
        scene.game.score = 12;
        scene.gameOver.SetActive(true);
        // The panel's children read the score and the saved highscore, in that order.
        Assert.Equal(new[] { "Score: 12", "Highscore: 40" }, scene.gameOver.transform.Cast<Transform>().Select(t => t.GetComponent<Text>().text));
    }

    [Fact]
    public void The_heart_bar_is_full_up_to_the_saved_lives_which_refill_when_none_are_saved()
    {
        foreach ((int saved, int full) in new[] { (3, 3), (0, 5) })
        {
            // Each pass starts from a reset player loop, so a fresh scene reads the pref.
            PlayerLoop.Reset();
            PlayerPrefs.SetInt("currentLives", saved);
            Start();
            var hearts = scene.lives.horizontalLayout.transform.Cast<Transform>().Select(t => t.GetComponent<Image>().sprite.name);
            // 3 saved gives three full hearts and two empty ones. 0 saved refills to five, and the
            // refill is saved.
            Assert.Equal(Enumerable.Repeat("heart full", full).Concat(Enumerable.Repeat("heart empty", 5 - full)), hearts);
            Assert.Equal(full, PlayerPrefs.GetInt("currentLives"));
        }
    }

    [Fact]
    public void The_enemy_waits_through_pauses_then_chases_with_drums_and_drifts_home_to_reset()
    {
        Start();
        GlobalEnemy enemy = scene.enemy;
        MTSGameManager game = scene.game;
        Frames(300);
        // With score 0 the delay is still 1200 after 300 frames.
        Assert.Equal(1200, enemy.startDelay);
        game.score = 1;
        // Each pause is held for one frame, and none of them may use up any of the 1200-frame
        // delay.
        foreach (Action<bool> pause in new Action<bool>[] { on => game.skinManagerOpened = on, on => game.skinUnlockMenuOpened = on,
            on => game.gameMenuOpened = on, on => game.playerWrapper.isDead = on, on => game.touchScript.rigidBody.gravityScale = on ? 0 : 1 })
        {
            pause(true);
            PlayerLoop.Frame();
            pause(false);
        }
        Assert.Equal(1200, enemy.startDelay);

        Frames(1200);
        // After 1200 frames the drums still wait. The next frame starts the chase and stops the
        // main song.
        Assert.False(enemy.drums.isPlaying);
        PlayerLoop.Frame();
        Assert.True(enemy.drums.isPlaying && !enemy.mainSong.isPlaying);
        Frames(100);
        // After two seconds of chase the enemy is within 100 units of the player.
        Assert.InRange(Vector2.Distance(enemy.transform.position, game.touchScript.transform.position), 0, 100);
        Frames(699);
        // 799 frames into the chase the drums stop and the main song is back.
        Assert.True(!enemy.drums.isPlaying && enemy.mainSong.isPlaying);

        // Frames play until the delay is set again, at most 1500. By then it has already counted
        // one frame down from 1200, and the enemy sits at -100, -100.
        for (int i = 0; i < 1500 && enemy.startDelay < 0; i++) PlayerLoop.Frame();
        Assert.Equal(1199, enemy.startDelay);
        Assert.Equal(new Vector3(-100, -100, 0), enemy.transform.position);
        Frames(100);
        // The smoothed enemy follows it to within 0.1 in two seconds.
        Assert.InRange(Vector2.Distance(scene.enemySmooth.transform.position, enemy.transform.position), 0, 0.1f);
    }

    [Fact]
    public void The_save_point_cylinder_turns_faster_while_its_boost_decays()
    {
        Start();
        Transform cylinder = scene.savePoint.cylinder.transform;
        float Turn()
        {
            float before = cylinder.eulerAngles.y;
            PlayerLoop.Frame();
            // The difference is taken modulo 360, so a turn across 0 degrees still reads as small
            // and positive.
            return (cylinder.eulerAngles.y - before + 360) % 360;
        }
        // At rest the cylinder turns 0.5 degrees a frame. A boost of 10 makes it 4, falling to
        // 3.86 on the next frame.
        Assert.Equal(0.5, Turn(), 2);
        scene.savePoint.rotation = 10;
        Assert.Equal(4, Turn(), 2);
        Assert.Equal(3.86, Turn(), 2);
    }

    [Fact]
    public void The_Ferr2D_adaptor_reports_a_terrain_that_owns_its_mesh_once()
    {
        var log = Log();
        Start();
        scene.terrain.CheckMesh();
        Assert.True(scene.terrain.HasControlledMesh);
        // The adaptor logs its new mesh exactly once across Start and the extra CheckMesh.
        Assert.Single(Regex.Matches(log.ToString(), "new Ferr2D mesh Ferr2DMesh Terrain"));
        // Swapping in another mesh makes the terrain stop owning its mesh.
        scene.terrain.GetComponent<MeshFilter>().sharedMesh = new Mesh { name = "other" };
        scene.terrain.CheckMesh();
        Assert.False(scene.terrain.HasControlledMesh);
    }
}
