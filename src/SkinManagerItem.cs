/*
 * Drives one row of the skin list. SkinManager calls updateButton right after instantiating the
 * prefab; it records the catalogue index and the active and locked flags, draws the skin from
 * MTSGameManager's sprite and color tables, and styles the button for one of three states.
 * selectCurrentSkin is the button's action. It uses the stored flags to ignore active or locked
 * rows, then selects the skin, rebuilds the list, and sends the player's skin through Netty.
 */
using UnityEngine;
using UnityEngine.UI;
using Firebase.Analytics;

public class SkinManagerItem : MonoBehaviour
{
    public Image skinIcon;
    public Image skinBorder;
    public Image skinCenter;
    public Image skinWingLeft;
    public Image skinWingRight;
    public Image skinColor;
    public Text itemText;
    public Text buttonText;
    public Button button;
    public int itemIndex;
    public bool active;
    public bool locked;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    } 
        
    public void updateButton(int index, SkinDatabase.SkinData skinData, bool active, bool locked)
    {
        itemIndex = index;
        this.active = active;
        this.locked = locked;

        // Each SkinData integer indexes the matching MTSGameManager array. The contour index picks
        // the border sprite, and both wings share one wing sprite.
        skinIcon.sprite = MTSGameManager.Instance.skinIcon[skinData.skinIcon];
        skinBorder.sprite = MTSGameManager.Instance.skinBorder[skinData.skinContour];
        skinCenter.sprite = MTSGameManager.Instance.skinCenter[skinData.skinCenter];
        skinWingLeft.sprite = MTSGameManager.Instance.skinWings[skinData.skinWings];
        skinWingRight.sprite = MTSGameManager.Instance.skinWings[skinData.skinWings];
        
        skinIcon.color = MTSGameManager.Instance.skinColor[skinData.skinBackground];
        skinColor.color = MTSGameManager.Instance.skinColor[skinData.skinBackground];

        itemText.text = skinData.name;

        // Active is tested before locked, so a row that is both selected and locked shows as
        // Active.
        if (active)
        {
            buttonText.text = "Active";
            button.GetComponent<Image>().sprite = MTSGameManager.Instance.mediumButtons[7];
            button.transition = Selectable.Transition.ColorTint;
            skinBorder.color = Color.white;
            skinCenter.color = Color.white;
            skinWingLeft.color = Color.white;
            skinWingRight.color = Color.white;
        }
        else if (locked)
        {
            buttonText.text = "Locked";
            button.GetComponent<Image>().sprite = MTSGameManager.Instance.mediumButtons[5];
            // With no transition, a locked button gives no tint feedback when pressed.
            button.transition = Selectable.Transition.None;
            // Locked rows turn every layer black, leaving a silhouette. In the other two states
            // the icon and color layers keep the palette color set above, while the layered parts
            // are reset to white.
            skinIcon.color = Color.black;
            skinBorder.color = Color.black;
            skinCenter.color = Color.black;
            skinWingLeft.color = Color.black;
            skinWingRight.color = Color.black;
            skinColor.color = Color.black;
        }
        else
        {
            buttonText.text = "Use";
            button.GetComponent<Image>().sprite = MTSGameManager.Instance.mediumButtons[0];
            button.transition = Selectable.Transition.ColorTint;
            skinBorder.color = Color.white;
            skinCenter.color = Color.white;
            skinWingLeft.color = Color.white;
            skinWingRight.color = Color.white;
        }
    }

    public void selectCurrentSkin()
    {
        if (active || locked)
        {
            Debug.Log("Selected skin is already active or is locked");
            return;
        }

        MTSGameManager.Instance.skinManagerMenu.GetComponent<SkinManager>().selectSkin(itemIndex);
        // The rebuild destroys this row's GameObject, but Destroy takes effect after the current
        // frame, so the remaining lines still run.
        MTSGameManager.Instance.skinManagerMenu.GetComponent<SkinManager>().updateSkinMenu();
        // Runs after selectSkin, so playerWrapper already carries the new skin indices.
        Netty.EditSkin(MTSGameManager.Instance.playerWrapper);
        Debug.Log("Updating the menu of the selected skin");
        FirebaseAnalytics.LogEvent("select_skin", "value", itemIndex);
    }

    


}
