/*
 * Runs a chaser that waits at spawnPos, hunts the player to drum music, then withdraws.
 * FixedUpdate counts ticks only while play is live: an open menu, zero gravity, a dead player or a
 * score under 1 freezes every counter. After startDelay ticks it swaps the main song for drums and
 * follows the player for stopDelay ticks. It then eases back to spawnPos and calls reset once
 * within 1 unit, restoring the delays and music.
 */
using UnityEngine;

public class GlobalEnemy : MonoBehaviour
{
    Vector2 spawnPos = new Vector2(-100, -100);
    Vector2 velocity2;

    public float startDelay;
    public float stopDelay;

    GameObject playerObject;

    public AudioSource mainSong;
    public AudioSource drums;

    float distance;

    float musicPercent;

    bool isStarted;

    // Use this for initialization
    void Start()
    {
        playerObject = MTSGameManager.Instance.touchScript.gameObject;
        reset();
    }

    public void reset()
    {
        // Counted in FixedUpdate ticks, not seconds: 1200 ticks before the chase.
        startDelay = 20 * 60;
        stopDelay = 800;

        transform.position = spawnPos;

        isStarted = false;

        drums.Stop();
        mainSong.UnPause();
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        if (MTSGameManager.Instance.skinManagerOpened)
            return;

        if (MTSGameManager.Instance.skinUnlockMenuOpened)
            return;

        if (MTSGameManager.Instance.gameMenuOpened)
            return;

        if (MTSGameManager.Instance.touchScript.rigidBody.gravityScale <= 0)
            return;

        if (MTSGameManager.Instance.playerWrapper.isDead)
            return;

        if (MTSGameManager.Instance.score < 1)
            return;

        // Checked first, so once the chase ends this return branch wins even though startDelay is
        // still at or below 0.
        if (stopDelay <= 0)
        {
            transform.position = Vector2.SmoothDamp(transform.position, spawnPos, ref velocity2, 5);

            distance = Vector2.Distance(transform.position, spawnPos);

            if (distance <= 1)
            {
                reset();
            }
        }
        else if (startDelay <= 0)
        {
            if (!isStarted)
            {
                mainSong.Pause();
                drums.Play();
                isStarted = true;

                // Chase length of 800 ticks; reaching 0 switches to the return branch on the next
                // tick.
                stopDelay = 20 * 40;
            }
            transform.position = Vector2.SmoothDamp(transform.position, playerObject.transform.position, ref velocity2, 1.7f);
            stopDelay -= 1;

            if (stopDelay <= 0)
            {
                drums.Stop();
                mainSong.UnPause();
            }
        }
        else
        {
            transform.position = spawnPos;
        }
        startDelay -= 1;
    }
}
