/*
 * Holds the catalogue of selectable skins as a scene singleton. On enable it publishes itself
 * through Instance and builds skinData, pairing fixed names and index values with the
 * inspector-assigned material, grass, background and jump-sound entries at the same position. A
 * skin's position in skinData is its id everywhere else, both in the saved unlocked list and in
 * the saved selection, so reordering entries changes which skin existing saves point to. Anything
 * that reads Instance.skinData depends on this component having been enabled first.
 */
using UnityEngine;

public class SkinDatabase : MonoBehaviour
{
    public static SkinDatabase Instance;
    /// <summary>
    /// OnEnable reads each of these inspector arrays, and jumpSounds, at indices 0 through 9, so
    /// each one needs at least ten entries or enabling throws.
    /// </summary>
    public Ferr2DT_Material[] ferr2DMaterials;
    public Sprite[] grassSprites1;
    public Sprite[] grassSprites2;
    public Sprite[] grassSprites3;
    public Sprite[] backgrounds;

    private void OnEnable()
    {
        Instance = this;
        // Rebuilt on every enable, so the current inspector contents are picked up each time. The
        // five integers after each name are, in order, the icon, center, contour, background and
        // wings indices.
        skinData = new SkinData[]
        {
            new SkinData("The Bitcoin", 84, 1, 0, 15, 0, ferr2DMaterials[0], grassSprites1[0], grassSprites2[0], grassSprites3[0], backgrounds[0], jumpSounds[0]),
            new SkinData("Flying duck", 25, 2, 1, 5, 1, ferr2DMaterials[1], grassSprites1[1], grassSprites2[1], grassSprites3[1], backgrounds[1], jumpSounds[1]),
            new SkinData("Duchess", 12, 3, 3, 2, 2, ferr2DMaterials[2], grassSprites1[2], grassSprites2[2], grassSprites3[2], backgrounds[2], jumpSounds[2]),
            new SkinData("The Sparrow", 4, 4, 5, 3, 3, ferr2DMaterials[3], grassSprites1[3], grassSprites2[3], grassSprites3[3], backgrounds[3], jumpSounds[3]),
            new SkinData("Super transaction", 65, 5, 4, 10, 2, ferr2DMaterials[4], grassSprites1[4], grassSprites2[4], grassSprites3[4], backgrounds[4], jumpSounds[4]),
            new SkinData("Da boss", 42, 5, 5, 12, 1, ferr2DMaterials[5], grassSprites1[5], grassSprites2[5], grassSprites3[5], backgrounds[5], jumpSounds[5]),
            new SkinData("The Loonie", 189, 0, 6, 13, 3, ferr2DMaterials[6], grassSprites1[6], grassSprites2[6], grassSprites3[6], backgrounds[6], jumpSounds[6]),
            new SkinData("The Destroyer", 176, 1, 7, 0, 4, ferr2DMaterials[7], grassSprites1[7], grassSprites2[7], grassSprites3[7], backgrounds[7], jumpSounds[7]),
            new SkinData("Pure Green", 351, 3, 4, 11, 5, ferr2DMaterials[8], grassSprites1[8], grassSprites2[8], grassSprites3[8], backgrounds[8], jumpSounds[8]),
            new SkinData("Evil Laugh", 483, 4, 5, 4, 6, ferr2DMaterials[9], grassSprites1[9], grassSprites2[9], grassSprites3[9], backgrounds[9], jumpSounds[9])
        };
    }

    public SkinData[] skinData;
    public AudioClip[] jumpSounds;

    /// <summary>
    /// Plain data holder whose integer fields select entries in MTSGameManager's sprite and color
    /// tables when a menu row is drawn.
    /// </summary>
    public class SkinData
    {
        public string name;
        public int skinIcon;
        public int skinCenter;
        public int skinContour;
        public int skinBackground;
        public int skinWings;
        public Ferr2DT_Material ferr2DMaterial;
        public Sprite grassSprite1;
        public Sprite grassSprite2;
        public Sprite grassSprite3;
        public Sprite background;
        public AudioClip jumpSound;

        /// <summary>
        /// The background int is an index into the skin color array; backgroundSprite is the
        /// background sprite.
        /// </summary>
        public SkinData(string name, int icon, int center, int contour, int background, int wings, Ferr2DT_Material ferr2DMaterial, Sprite grassSprite1, Sprite grassSprite2, Sprite grassSprite3, Sprite backgroundSprite, AudioClip jumpSound)
        {
            this.name = name;
            this.skinIcon = icon;
            this.skinCenter = center;
            this.skinContour = contour;
            this.skinBackground = background;
            this.skinWings = wings;
            this.ferr2DMaterial = ferr2DMaterial;
            this.grassSprite1 = grassSprite1;
            this.grassSprite2 = grassSprite2;
            this.grassSprite3 = grassSprite3;
            // The sprite goes into the field named background, while the integer of the same
            // constructor name goes into skinBackground.
            this.background = backgroundSprite;
            this.jumpSound = jumpSound;
        }
    }
}
