/*
 * Builds the skin selection list and keeps the saved skin state. updateSkinMenu reads the unlocked
 * ids through PlayerPrefsX and the selected id through PlayerPrefs, then fills content with one
 * prefab per catalogue entry. unlockRandomSkin and unlockSkin grow the saved unlocked list without
 * duplicates. selectSkin stores the chosen id and copies that skin's indices and jump sound onto
 * the live player before the game manager redraws. Callers rebuild the menu themselves after
 * unlocking or selecting.
 */
using System.Collections.Generic;
using UnityEngine;


public class SkinManager : MonoBehaviour
{
    public GameObject content;
    public GameObject itemPrefab;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void OnEnable()
    {
        updateSkinMenu();
    }
    
    public void updateSkinMenu()
    {
        // Unity defers Destroy to the end of the frame, so the old rows are still children while
        // the new ones are appended after them, and they are gone before the next frame renders.
        foreach (Transform child in content.transform)
        {
            Destroy(child.gameObject);
        }

        int[] unlockedSkins = PlayerPrefsX.GetIntArray("unlockedSkins");
        for (int i = 0; i < unlockedSkins.Length; i++)
        {
            Debug.Log(unlockedSkins[i]);
        }

        bool locked = true;
        bool active = false;
        GameObject item;
        SkinDatabase.SkinData skinData;
        // The two passes differ only in which entries they skip. This one keeps unlocked skins and
        // the next keeps locked ones, so unlocked rows sit above locked rows, each group in
        // catalogue order.
        for (int i = 0; i < SkinDatabase.Instance.skinData.Length; i++)
        {
            skinData = SkinDatabase.Instance.skinData[i];
            locked = true;
            active = false;
            if (isUnlocked(unlockedSkins, i))
            {
                locked = false;
            }

            if (isUsed(i))
            {
                active = true;
            }

            if (locked)
            {
                continue;
            }
            item = Instantiate(itemPrefab);
            item.GetComponent<SkinManagerItem>().updateButton(i, skinData, active, locked);
            // Passing false keeps the prefab's local layout values instead of preserving its world
            // position under the new parent.
            item.transform.SetParent(content.transform, false);
        }
        for (int i = 0; i < SkinDatabase.Instance.skinData.Length; i++)
        {
            skinData = SkinDatabase.Instance.skinData[i];
            locked = true;
            active = false;
            if (isUnlocked(unlockedSkins, i))
            {
                locked = false;
            }

            if (isUsed(i))
            {
                active = true;
            }

            if (!locked)
            {
                continue;
            }
            item = Instantiate(itemPrefab);
            item.GetComponent<SkinManagerItem>().updateButton(i, skinData, active, locked);
            item.transform.SetParent(content.transform, false);
        }
    }

    public bool isUsed(int skin)
    {
        // GetInt returns 0 when nothing has been saved, so skin 0 counts as in use until another
        // skin is chosen.
        int usedSkin = PlayerPrefs.GetInt("selectedSkin");
        if (usedSkin == skin)
        {
            return true;
        }
        return false;
    }

    public bool isUnlocked(int[] unlockedSkins, int skin)
    {
        // The saved list holds at most one entry per skin, because unlockSkin refuses to add an id
        // that is already present.
        for (int i = 0; i < unlockedSkins.Length; i++)
        {
            if (skin == unlockedSkins[i])
            {
                return true;
            }
        }

        return false;
    }

    public int unlockRandomSkin()
    {
        int skins = SkinDatabase.Instance.skinData.Length;

        int[] unlockedSkins = PlayerPrefsX.GetIntArray("unlockedSkins");

        // Collects every catalogue id that is absent from the saved list. With 10 skins and {0, 3}
        // unlocked, this yields 8 ids.
        List<int> lockedSkins = new List<int>();
        bool isSkinUnlocked = false;

        for (int i = 0; i < skins; i++)
        {
            isSkinUnlocked = false;
            for (int j = 0; j < unlockedSkins.Length; j++)
            {
                if (i == unlockedSkins[j])
                {
                    isSkinUnlocked = true;
                }
            }

            if (!isSkinUnlocked)
            {
                lockedSkins.Add(i);
            }
        }

        if (lockedSkins.Count <= 0)
        {
            Debug.Log("Player already has all skins unlocked");
            // Callers treat -1 as "nothing unlocked"; unlockNewSkin checks for it before
            // selecting.
            return -1;
        }

        // The int overload excludes the upper bound, so with 8 candidates the index runs from 0 to
        // 7 and each locked skin is equally likely.
        int randomValue = UnityEngine.Random.Range(0, lockedSkins.Count);
        int randomSkin = lockedSkins[randomValue];

        unlockSkin(randomSkin);
        return randomSkin;
    }

    public void unlockSkin(int skin)
    {
        int[] unlockedSkins = PlayerPrefsX.GetIntArray("unlockedSkins");
        if (isUnlocked(unlockedSkins, skin))
        {
            Debug.Log("Skin already unlocked");
            return;
        }
        // Copies into an array one longer and appends the id at the end, so the saved order is the
        // order of unlocking.
        int[] newUnlockedSkins = new int[unlockedSkins.Length + 1];
        for (int i = 0; i < unlockedSkins.Length; i++)
        {
            newUnlockedSkins[i] = unlockedSkins[i];
        }
        newUnlockedSkins[unlockedSkins.Length] = skin;

        PlayerPrefsX.SetIntArray("unlockedSkins", newUnlockedSkins);
    }

    public void selectSkin(int skin)
    {
        // Saved first, so isUsed and the next menu rebuild already see this id as active.
        PlayerPrefs.SetInt("selectedSkin", skin);
        // skin must be a valid index into skinData. Callers pass a row's stored index or an id
        // returned by unlockRandomSkin.
        SkinDatabase.SkinData skinData = SkinDatabase.Instance.skinData[skin];

        MTSGameManager.Instance.playerWrapper.skinIcon = skinData.skinIcon;
        MTSGameManager.Instance.playerWrapper.skinCenter = skinData.skinCenter;
        MTSGameManager.Instance.playerWrapper.skinContour = skinData.skinContour;
        MTSGameManager.Instance.playerWrapper.skinBackground = skinData.skinBackground;
        MTSGameManager.Instance.playerWrapper.skinWings = skinData.skinWings;
        MTSGameManager.Instance.touchScript.GetComponent<AudioSource>().clip = skinData.jumpSound;

        // These refresh calls run only after the player's skin fields and jump clip have been
        // written.
        MTSGameManager.Instance.touchScript.updatePlayerSkin();
        MTSGameManager.Instance.updateBackgroundFromSkins(skin);
    }

    private void OnDisable()
    {

    }
}
