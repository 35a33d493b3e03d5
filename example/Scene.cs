// The scene that the editor would hold, built in code; the start and the tests play it. Sprites,
// sounds and materials are blank placeholders: plain named objects.
using System.Linq;
using KS.SceneFusion.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds every object and reference the game scripts expect, and keeps the parts the host and the
/// tests drive in read-only fields.
/// </summary>
public class Scene
{
    /// <summary>
    /// Child names that Skinned gives each player; TouchScript.updatePlayerSkin finds them with
    /// Transform.Find by exact name, so a rename here breaks it.
    /// </summary>
    static readonly string[] skinParts = { "dollar_skin_icon", "dollar_skin_center", "dollar_skin_border", "dollar_skin_wings_left", "dollar_skin_wings_right", "dollar_skin_background" };

    /// <summary>
    /// Every object hangs under this root, so one SetActive on it enables the whole scene.
    /// </summary>
    public readonly GameObject root = new GameObject("Scene");
    public readonly Netty netty;
    public readonly EventManager events;
    public readonly MTSGameManager game;
    public readonly SkinManager skinManager;
    public readonly SkinUnlockMenu unlockMenu;
    public readonly GameObject countdown, gameOver;
    public readonly LivesMenu lives;
    public readonly GlobalEnemy enemy;
    public readonly GlobalEnemySmooth enemySmooth;
    public readonly SavePointData savePoint;
    public readonly sfFerr2DAdaptor terrain;

    /// <summary>Builds the scene with everything in place, then enables it, as loading a scene does.</summary>
    public Scene(string serverAddress)
    {
        // While the root is inactive, AddComponent sends no Awake or OnEnable, so scripts get
        // their first messages only after every field below is filled in.
        root.SetActive(false);
        GameObject prefabs = Child("Prefabs", root);
        // Templates stay under an object that remains inactive even after the root is enabled, so
        // they never get messages; their clones have no parent, are active and get Awake and
        // OnEnable.
        prefabs.SetActive(false);
        GameObject hud = Child("Canvas", root);

        GameObject network = Child("Network", root);
        netty = network.AddComponent<Netty>();
        netty.serverAddress = serverAddress;
        network.AddComponent<MainThread>();
        events = network.AddComponent<EventManager>();
        // Remote players are cloned from this: the skin parts, an Animator whose Dead flag Print
        // reads, and a PlayerName text.
        events.livePlayerPrefab = Skinned(Child("LivePlayer", prefabs));
        events.livePlayerPrefab.AddComponent<Animator>();
        Child("PlayerName", events.livePlayerPrefab).AddComponent<TextMeshPro>();
        events.userAmountUI = Child("UserAmount", hud);
        events.reconnectNetworkUI = Child("ReconnectPanel", hud);
        Child("RetryButton", events.reconnectNetworkUI).AddComponent<Button>();
        Child("Text", events.reconnectNetworkUI).AddComponent<Text>().text = "Retry";
        // The reconnect panel starts hidden; its children stay active themselves, so they wake
        // with it.
        events.reconnectNetworkUI.SetActive(false);

        game = Child("GameManager", root).AddComponent<MTSGameManager>();
        // Sprite counts bound the skin indexes: 484 icons, 6 centres, 8 borders and 7 wings, named
        // icon0 to icon483 and so on.
        game.skinIcon = Assets<Sprite>("icon", 484);
        game.skinCenter = Assets<Sprite>("center", 6);
        game.skinBorder = Assets<Sprite>("border", 8);
        game.skinWings = Assets<Sprite>("wings", 7);
        // Sixteen colours fade red in and green out as i grows, with blue switched on for odd i: i
        // = 3 gives (0.2, 0.8, 1).
        game.skinColor = Enumerable.Range(0, 16).Select(i => new Color(i / 15f, 1 - i / 15f, i % 2)).ToArray();
        game.mediumButtons = Assets<Sprite>("button", 8);
        game.deathParticlePrefab = Child("DeathParticle", prefabs);
        game.deathParticlePrefab.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "particle" };
        game.scoreText = Child("Score", hud).AddComponent<Text>();
        // The player count sits inside the user amount panel, so it shows and hides with it.
        game.playerCountText = Child("PlayerCount", events.userAmountUI).AddComponent<Text>();
        // The local player gets the same named skin parts as remote ones, plus its TouchScript,
        // Rigidbody2D and an AudioSource.
        GameObject player = Skinned(Child("Player", root));
        game.touchScript = player.AddComponent<TouchScript>();
        game.touchScript.rigidBody = player.AddComponent<Rigidbody2D>();
        player.AddComponent<AudioSource>();
        game.background = Child("Background", root).AddComponent<SpriteRenderer>();
        game.grass1 = Child("Grass1", root).AddComponent<SpriteRenderer>();
        game.grass2 = Child("Grass2", root).AddComponent<SpriteRenderer>();
        game.grass3 = Child("Grass3", root).AddComponent<SpriteRenderer>();
        // Components are enabled in the order added, so the terrain builds its mesh on this
        // MeshFilter in its Awake before the adaptor's Awake runs.
        GameObject ground = Child("Terrain", root);
        ground.AddComponent<MeshFilter>();
        game.terrain = ground.AddComponent<Ferr2DT_PathTerrain>();
        terrain = ground.AddComponent<sfFerr2DAdaptor>();
        // A static callback, so it is shared by every adaptor; here it only logs each new mesh's
        // name.
        sfFerr2DAdaptor.NewFerr2DMeshCallback = mesh => Debug.Log("Scene Fusion: new Ferr2D mesh " + mesh.name);

        // Ten of each per-skin asset; the grass prefixes end in a space, giving names like "grass1
        // 0".
        SkinDatabase database = Child("SkinDatabase", root).AddComponent<SkinDatabase>();
        database.ferr2DMaterials = Assets<Ferr2DT_Material>("terrain", 10);
        database.grassSprites1 = Assets<Sprite>("grass1 ", 10);
        database.grassSprites2 = Assets<Sprite>("grass2 ", 10);
        database.grassSprites3 = Assets<Sprite>("grass3 ", 10);
        database.backgrounds = Assets<Sprite>("background", 10);
        database.jumpSounds = Assets<AudioClip>("jump", 10);

        GameObject skinMenu = Child("SkinMenu", hud);
        skinManager = skinMenu.AddComponent<SkinManager>();
        // Content is where the use command looks for skin items, matching them by itemIndex.
        skinManager.content = Child("Content", skinMenu);
        // The item template has an image per skin part, a name text, and a button with its own
        // image and label.
        GameObject item = Child("SkinItem", prefabs);
        SkinManagerItem skinItem = item.AddComponent<SkinManagerItem>();
        skinItem.skinIcon = Child("Icon", item).AddComponent<Image>();
        skinItem.skinBorder = Child("Border", item).AddComponent<Image>();
        skinItem.skinCenter = Child("Center", item).AddComponent<Image>();
        skinItem.skinWingLeft = Child("WingLeft", item).AddComponent<Image>();
        skinItem.skinWingRight = Child("WingRight", item).AddComponent<Image>();
        skinItem.skinColor = Child("Color", item).AddComponent<Image>();
        skinItem.itemText = Child("Name", item).AddComponent<Text>();
        GameObject button = Child("Button", item);
        skinItem.button = button.AddComponent<Button>();
        button.AddComponent<Image>();
        skinItem.buttonText = Child("Text", button).AddComponent<Text>();
        skinManager.itemPrefab = item;
        game.skinManagerMenu = skinMenu;
        // Hidden until openSkinManager; MTSGameManager.Start still reaches its SkinManager through
        // this object.
        skinMenu.SetActive(false);

        GameObject shop = Child("UnlockMenu", hud);
        // One SkinUnlockMenu is stored both here and on the game manager, which toggles its
        // object.
        unlockMenu = game.skinUnlockMenuScript = shop.AddComponent<SkinUnlockMenu>();
        unlockMenu.moneyText = Child("Money", shop).AddComponent<Text>();
        GameObject unlockButton = Child("UnlockButton", shop);
        unlockMenu.unlockButton = unlockButton.AddComponent<Button>();
        unlockButton.AddComponent<Image>();
        unlockMenu.unlockButtonText = Child("Text", unlockButton).AddComponent<Text>();
        unlockMenu.unlockButtonText.text = "Unlock";
        unlockMenu.unlockConfirmMenu = Child("ConfirmMenu", shop);
        Child("Text", unlockMenu.unlockConfirmMenu).AddComponent<Text>().text = "Unlock a random skin for 30?";
        // The confirm dialog starts hidden, and the whole shop too, until the shop command opens
        // it.
        unlockMenu.unlockConfirmMenu.SetActive(false);
        GameObject shopButton = Child("ShopButton", hud);
        // The shop button lives outside the shop, so its Animator and badge text stay active while
        // the shop is closed.
        unlockMenu.buttonAnimator = shopButton.AddComponent<Animator>();
        unlockMenu.buttonUnlockText = Child("Badge", shopButton).AddComponent<TextMeshProUGUI>();
        shop.SetActive(false);

        countdown = Child("Countdown", hud);
        countdown.AddComponent<Text>();
        countdown.AddComponent<CountdownText>();
        // Countdown and game over start hidden; the host's Show re-enables them so their text
        // scripts get OnEnable.
        countdown.SetActive(false);
        gameOver = Child("GameOver", hud);
        GameObject scoreLine = Child("Score", gameOver);
        scoreLine.AddComponent<Text>();
        scoreLine.AddComponent<GameOverScore>();
        GameObject bestLine = Child("Highscore", gameOver);
        bestLine.AddComponent<Text>();
        bestLine.AddComponent<HighscoreText>();
        gameOver.SetActive(false);

        GameObject livesBar = Child("Lives", hud);
        lives = livesBar.AddComponent<LivesMenu>();
        lives.horizontalLayout = Child("Hearts", livesBar);
        lives.fullHeart = new Sprite { name = "heart full" };
        lives.emptyHeart = new Sprite { name = "heart empty" };
        lives.heartPrefab = Child("Heart", prefabs);
        // The heart template shows the full heart sprite.
        lives.heartPrefab.AddComponent<Image>().sprite = lives.fullHeart;

        GameObject enemyObject = Child("Enemy", root);
        enemyObject.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "enemy" };
        enemy = enemyObject.AddComponent<GlobalEnemy>();
        enemy.mainSong = Child("MainSong", enemyObject).AddComponent<AudioSource>();
        enemy.drums = Child("Drums", enemyObject).AddComponent<AudioSource>();
        enemy.mainSong.clip = new AudioClip { name = "main song" };
        enemy.drums.clip = new AudioClip { name = "drums" };
        // The main song is playing from the start; the drums have a clip but are not started.
        enemy.mainSong.Play();
        GameObject smooth = Child("EnemySmooth", root);
        smooth.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "enemy glow" };
        enemySmooth = smooth.AddComponent<GlobalEnemySmooth>();
        // The smooth follower is given the enemy object itself.
        enemySmooth.smooth = enemyObject;

        savePoint = Child("SavePoint", root).AddComponent<SavePointData>();
        savePoint.cylinder = Child("Cylinder", savePoint.gameObject);
        savePoint.cylinder.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "cylinder" };
        Child("SoundEffect", root).AddComponent<SoundEffectTrigger>();

        // Enabling goes depth first in the order objects were added, Canvas's children before
        // Network and GameManager, and within an object in component order, each getting Awake
        // then OnEnable; Start follows on the first frame, after all of these.
        root.SetActive(true);
    }

    /// <summary>
    /// Parents without keeping world position, so the new child keeps a zero local position.
    /// </summary>
    static GameObject Child(string name, GameObject parent)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    static GameObject Skinned(GameObject player)
    {
        foreach (string part in skinParts)
            Child(part, player).AddComponent<SpriteRenderer>();
        return player;
    }

    /// <summary>
    /// Makes count blank assets named name followed by 0 to count − 1.
    /// </summary>
    static T[] Assets<T>(string name, int count) where T : Object, new() =>
        Enumerable.Range(0, count).Select(i => new T { name = name + i }).ToArray();
}
