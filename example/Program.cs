// The start: the host's part of the game. Builds the scene and plays it at 50 frames a second in real
// time; typed lines are run between frames, one a frame, on the main thread, as the scene's buttons would.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Printed whenever a line is not understood, including an empty line.
const string commands = "commands: wait S | score N | skins | closeskins | use N | shop | badge | confirm | unlock | closeshop | retry | countdown | gameover | show | quit";
// The first command-line argument, if any, is the server address handed to Netty; without one the
// loopback address is used.
Scene scene = new Scene(args.Length > 0 ? args[0] : "127.0.0.1");
BlockingCollection<string> lines = new BlockingCollection<string>();
// Console.ReadLine blocks, so lines are read on their own thread and queued; it is a background
// thread so a pending read does not keep the process alive after quit.
new Thread(() =>
{
    for (string line; (line = Console.ReadLine()) != null;) lines.Add(line);
    // End of input marks the queue complete, which lets the loop below stop once the queue is
    // drained.
    lines.CompleteAdding();
}) { IsBackground = true }.Start();

Stopwatch clock = Stopwatch.StartNew();
// Stopwatch time in seconds before which no further line is taken; the wait command sets it.
double waitUntil = 0;
bool playing = true;
while (playing)
{
    PlayerLoop.Frame();
    // TryTake does not block, so frames keep running while nothing is typed, and at most one line
    // runs a frame.
    if (clock.Elapsed.TotalSeconds >= waitUntil && lines.TryTake(out string line))
        playing = Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
    // IsCompleted is true only once input has ended and every queued line is taken, so a trailing
    // "wait 5" still plays five more seconds before stopping.
    if (lines.IsCompleted && clock.Elapsed.TotalSeconds >= waitUntil) playing = false;
    // Frame n is due at n × 20 ms of real time; at frame 100 with 1900 ms elapsed the loop sleeps
    // 100 ms, and when it is behind it does not sleep, so frames run back to back until caught up.
    int ahead = (int)(PlayerLoop.frame * 20 - clock.ElapsedMilliseconds);
    if (ahead > 0) Thread.Sleep(ahead);
}
// Sends OnApplicationQuit to every active script.
PlayerLoop.Quit();

bool Run(string[] words)
{
    string command = words.FirstOrDefault();
    int number = 0;
    // A line is turned into "?" when it has more than two words, when a number is given to a
    // command other than wait, score or use or is missing from one of these, or when the number is
    // not an integer; "use x" and "skins 2" both print the command list. An empty line leaves
    // command null, which also falls to the default.
    if (words.Length > 2 || (words.Length == 2) != (command is "wait" or "score" or "use") || words.Length == 2 && !int.TryParse(words[1], out number))
        command = "?";
    switch (command)
    {
        case "wait": waitUntil = clock.Elapsed.TotalSeconds + number; break;
        case "score": scene.game.score = number; break;
        case "skins": scene.game.openSkinManager(); break;
        case "closeskins": scene.game.closeSkinManager(); break;
        // Selects every skin item under the menu's content whose itemIndex matches; with no match
        // nothing happens.
        case "use":
            foreach (Transform item in scene.skinManager.content.transform)
                if (item.GetComponent<SkinManagerItem>().itemIndex == number) item.GetComponent<SkinManagerItem>().selectCurrentSkin();
            break;
        case "shop": scene.game.openSkinUnlockMenu(); break;
        case "badge": scene.unlockMenu.updateMenuButton(); break;
        case "confirm": scene.unlockMenu.openConfirmMenu(); break;
        case "unlock": scene.unlockMenu.unlockNewSkin(); break;
        case "closeshop": scene.game.closeSkinUnlockMenu(); break;
        case "retry": scene.events.RetryNetwork(); break;
        case "countdown": Show(scene.countdown); break;
        case "gameover": Show(scene.gameOver); break;
        case "show": Print(); break;
        case "quit": return false;
        default: Console.WriteLine(commands); break;
    }
    return true;
}

// SetActive only sends messages on a change, so switching off first makes the panel's scripts get
// OnDisable and OnEnable again even when it is already showing.
static void Show(GameObject panel)
{
    panel.SetActive(false);
    panel.SetActive(true);
}

static void Print()
{
    // Lists each active object that has text, an Image or a SpriteRenderer, with its full parent
    // path, what it shows and its world position; text wins over an image, and an image over a
    // renderer.
    foreach (GameObject o in PlayerLoop.objects.Where(o => o.activeInHierarchy))
    {
        Text text = o.GetComponent<Text>();
        Image image = o.GetComponent<Image>();
        SpriteRenderer renderer = o.GetComponent<SpriteRenderer>();
        string words = text?.text ?? o.GetComponent<TextMeshPro>()?.text ?? o.GetComponent<TextMeshProUGUI>()?.text;
        if (words == null && image == null && renderer == null) continue;
        string path = o.name;
        for (Transform t = o.transform.parent; t != null; t = t.parent) path = t.gameObject.name + "/" + path;
        // Only a UI Text gives a colour here; text from a TextMesh Pro component prints with none.
        string look = words != null ? "\"" + words + "\" " + text?.color
            : image != null ? image.sprite?.name + " " + image.color : renderer.sprite?.name + " " + renderer.material.color;
        Console.WriteLine(path + " " + look + " at " + o.transform.position);
    }
    // Each remote player's id, name, the Dead flag on its Animator, position and z angle.
    foreach (LivePlayer lp in EventManager.livePlayers)
        Console.WriteLine("remote player " + lp.playerId + " \"" + lp.playerName + "\" Dead=" + lp.playerObject.GetComponent<Animator>().GetBool("Dead") + " at " + lp.playerObject.transform.position + " angle " + lp.playerObject.transform.eulerAngles.z);
    // Then the clip of every AudioSource that is playing, whether its object is active or not.
    foreach (GameObject o in PlayerLoop.objects.Where(o => o.GetComponent<AudioSource>()?.isPlaying == true))
        Console.WriteLine("playing " + o.GetComponent<AudioSource>().clip?.name);
}
