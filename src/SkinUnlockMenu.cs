/*
 * Runs the paid random-unlock screen. Spendable money is derived rather than stored: the saved
 * best score minus 30 for every unlocked skin after the first, plus the saved premium balance.
 * updateMenu recomputes that figure and styles the unlock button, and updateMenuButton adds the
 * badge count of affordable unlocks. unlockNewSkin spends by having SkinManager unlock a random
 * skin, which raises the cost term, and then selects that skin. Premium money is the only balance
 * written directly.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Firebase.Analytics;

public class SkinUnlockMenu : MonoBehaviour
{
    private int currentMoney;
    private int premiumMoney;
    public Text moneyText;
    public Button unlockButton;
    public Text unlockButtonText;
    public Animator buttonAnimator;
    public TextMeshProUGUI buttonUnlockText;
    public GameObject unlockConfirmMenu;

    public int leftToUnlock;
    public int amountUnlockable;
    private int currentTextAmount;
    /// <summary>
    /// The price of one unlock, used both to gate unlocking and to derive how much of the score has
    /// been spent.
    /// </summary>
    private int unlockCost = 30;

    // Start is called before the first frame update
    void Start()
    {
        // updateMenu also reloads this value, and it runs on every enable.
        premiumMoney = PlayerPrefs.GetInt("premiumMoney");
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void OnEnable()
    {
        updateMenu();
    }

    private void OnDisable()
    {
        // Hides the confirmation panel so the menu never reopens with it already showing.
        closeConfirmMenu();
    }

    public int getTotalMoney()
    {
        // The sum comes from fields cached by the last updateMenu call, so it can lag behind
        // PlayerPrefs until that call runs again.
        return currentMoney + premiumMoney;
    }

    public void addPremiumMoney(int amount)
    {
        // Reads the stored value rather than the cached field, so the addition builds on whatever
        // was last saved.
        premiumMoney = PlayerPrefs.GetInt("premiumMoney") + amount;
        PlayerPrefs.SetInt("premiumMoney", premiumMoney);
        updateMenu();
        MTSGameManager.Instance.scoreText.text = MTSGameManager.Instance.skinUnlockMenuScript.getTotalMoney().ToString();
    }

    public void closeConfirmMenu()
    {
        unlockConfirmMenu.SetActive(false);
    }

    public void openConfirmMenu()
    {
        if (getTotalMoney() < unlockCost)
        {
            Debug.Log("Player doesn't have enough money.");
            return;
        }
        unlockConfirmMenu.SetActive(true);
    }

    /// <summary>
    /// Refreshes money first so the count uses current values. Example: 95 points unlocks 3.
    /// </summary>
    public void updateMenuButton()
    {
        updateMenu();
        // Integer division has already rounded down before FloorToInt.
        amountUnlockable = Mathf.FloorToInt(getTotalMoney() / unlockCost);
        if (amountUnlockable >= 1 && leftToUnlock >= 1)
        {
            if (amountUnlockable > leftToUnlock)
            {
                amountUnlockable = leftToUnlock;
            }
            // The text and animator change only when the count changed or the idle flag was off,
            // so repeated calls leave a running animation alone.
            if (currentTextAmount != amountUnlockable || !buttonAnimator.GetBool("idleNewItem"))
            {
                buttonUnlockText.text = amountUnlockable + "";
                currentTextAmount = amountUnlockable;
                buttonAnimator.SetBool("idleNewItem", true);
                Debug.Log("unlocking is possible");
            }
            
        }
        else
        {
            buttonAnimator.SetBool("idleNewItem", false);
            Debug.Log("no more points to spend");
        }
    }

    private void updateMenu()
    {
        premiumMoney = PlayerPrefs.GetInt("premiumMoney");
        // The best score is the earning pool, and a higher score from the current game is saved
        // first so that it counts immediately.
        int score = PlayerPrefs.GetInt("HighScore1");
        int newPoints = MTSGameManager.Instance.score;
        if (newPoints > score)
        {
            PlayerPrefs.SetInt("HighScore1", newPoints);
            score = newPoints;
        }

        int[] unlockedSkins = PlayerPrefsX.GetIntArray("unlockedSkins");
        SkinDatabase.SkinData[] skinData = SkinDatabase.Instance.skinData;

        int amountSkinsUnlocked = unlockedSkins.Length;

        // One unlocked skin is free. With a high score of 100, three unlocked skins and 10
        // premium, the cost is 2 × 30 = 60, currentMoney is 40 and the total is 50, enough for one
        // unlock.
        if (amountSkinsUnlocked > 0)
        {
            amountSkinsUnlocked = unlockedSkins.Length - 1;
        }

        int cost = amountSkinsUnlocked * unlockCost;
        
        currentMoney = score - cost;

        
        moneyText.text = getTotalMoney() + "";
        // Counts the whole saved list, including the free skin.
        leftToUnlock = skinData.Length - unlockedSkins.Length;
        if (skinData.Length == unlockedSkins.Length)
        {
            Debug.Log("Player has unlocked all the skins");
            unlockButton.gameObject.SetActive(false);
        }
        else if (getTotalMoney() < unlockCost)
        {
            unlockButton.gameObject.SetActive(true);
            unlockButton.transition = Selectable.Transition.None;
            unlockButton.GetComponent<Image>().sprite = MTSGameManager.Instance.mediumButtons[5];
            unlockButtonText.color = Color.red;
        }
        else
        {
            unlockButton.gameObject.SetActive(true);
            unlockButton.transition = Selectable.Transition.ColorTint;
            unlockButton.GetComponent<Image>().sprite = MTSGameManager.Instance.mediumButtons[0];
            unlockButtonText.color = Color.white;
        }
    }

    public void unlockNewSkin()
    {
        if (getTotalMoney() < unlockCost)
        {
            Debug.Log("Player doesn't have enough money.");
            return;
        }

        int unlockedSkin = MTSGameManager.Instance.skinManagerMenu.GetComponent<SkinManager>().unlockRandomSkin();
        FirebaseAnalytics.LogEvent("unlocked_skin", "value", MTSGameManager.Instance.score);
        // Recomputes money after the unlock, which now costs one more 30-point step, and refreshes
        // the badge count.
        updateMenuButton();
        MTSGameManager.Instance.scoreText.text = getTotalMoney().ToString();
        MTSGameManager.Instance.closeSkinUnlockMenu();
        // -1 means every skin was already unlocked, so there is nothing to select.
        if (unlockedSkin != -1)
        {
            MTSGameManager.Instance.skinManagerMenu.GetComponent<SkinManager>().selectSkin(unlockedSkin);
            MTSGameManager.Instance.skinManagerMenu.GetComponent<SkinManager>().updateSkinMenu();
            Netty.EditSkin(MTSGameManager.Instance.playerWrapper);
        }
    }
    
    
}
