/*
 * Keeps one scene-wide component reachable through the static Instance, set in Awake, so other
 * scripts can read its sprites, colours, player and menu flags. On Start it hands the saved skin
 * index to the skin menu's SkinManager. The open and close methods show or hide the two menus and
 * keep their opened flags in step, and updateBackgroundFromSkins swaps the terrain material, grass
 * and background sprites for one SkinDatabase entry.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the scene's shared parts: the skin sprites and colours, the player, the menus and their
/// open flags, which GlobalEnemy reads.
/// </summary>
public class MTSGameManager : MonoBehaviour
{
    /// <summary>
    /// Null until Awake runs; a second manager's Awake would replace it.
    /// </summary>
    public static MTSGameManager Instance;

    public int score;
    public PlayerWrapper playerWrapper = new PlayerWrapper();
    public TouchScript touchScript;

    public GameObject skinManagerMenu;
    public SkinUnlockMenu skinUnlockMenuScript;
    public bool skinManagerOpened;
    public bool skinUnlockMenuOpened;
    public bool gameMenuOpened;

    public Text scoreText;
    public Text playerCountText;

    public Sprite[] skinIcon;
    public Sprite[] skinBorder;
    public Sprite[] skinCenter;
    public Sprite[] skinWings;
    public Color[] skinColor;
    public Sprite[] mediumButtons;
    public GameObject deathParticlePrefab;

    public Ferr2DT_PathTerrain terrain;
    public SpriteRenderer grass1;
    public SpriteRenderer grass2;
    public SpriteRenderer grass3;
    public SpriteRenderer background;

    void Awake()
    {
        Instance = this;
    }

    // The player wears the saved skin, the one the skin menu shows as Active.
    void Start()
    {
        // PlayerPrefs.GetInt gives 0 for a key never saved, so a new player starts with skin 0;
        // GetComponent works even though the menu object is inactive.
        skinManagerMenu.GetComponent<SkinManager>().selectSkin(PlayerPrefs.GetInt("selectedSkin"));
    }

    public void openSkinManager()
    {
        // The flag mirrors the object only while the menu is shown and hidden through these
        // methods.
        skinManagerMenu.SetActive(true);
        skinManagerOpened = true;
    }

    public void closeSkinManager()
    {
        skinManagerMenu.SetActive(false);
        skinManagerOpened = false;
    }

    public void openSkinUnlockMenu()
    {
        skinUnlockMenuScript.gameObject.SetActive(true);
        skinUnlockMenuOpened = true;
    }

    public void closeSkinUnlockMenu()
    {
        skinUnlockMenuScript.gameObject.SetActive(false);
        skinUnlockMenuOpened = false;
    }

    public void updateBackgroundFromSkins(int skin)
    {
        // SkinDatabase.Instance must be set and skin must index its skinData; an index outside it
        // throws before anything changes.
        SkinDatabase.SkinData skinData = SkinDatabase.Instance.skinData[skin];
        terrain.material = skinData.ferr2DMaterial;
        grass1.sprite = skinData.grassSprite1;
        grass2.sprite = skinData.grassSprite2;
        grass3.sprite = skinData.grassSprite3;
        background.sprite = skinData.background;
    }
}
