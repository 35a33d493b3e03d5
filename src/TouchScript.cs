/*
 * Local player component holding its Rigidbody2D; updatePlayerSkin copies the skin indexes in
 * MTSGameManager.Instance.playerWrapper onto the SpriteRenderers of the player's named children.
 */
using UnityEngine;

/// <summary>
/// The local player.
/// </summary>
public class TouchScript : MonoBehaviour
{
    public Rigidbody2D rigidBody;

    /// <summary>
    /// Puts the wrapper's skin on the player's children, as EventManager does for remote players.
    /// </summary>
    public void updatePlayerSkin()
    {
        MTSGameManager _MTSGameManager = MTSGameManager.Instance;
        PlayerWrapper playerWrapper = _MTSGameManager.playerWrapper;

        // Find looks only at direct children, so each part must sit right under the player with a
        // SpriteRenderer, and each index must lie within its array.
        transform.Find("dollar_skin_icon").GetComponent<SpriteRenderer>().sprite = _MTSGameManager.skinIcon[playerWrapper.skinIcon];
        transform.Find("dollar_skin_center").GetComponent<SpriteRenderer>().sprite = _MTSGameManager.skinCenter[playerWrapper.skinCenter];
        // The wrapper's contour index picks the border sprite.
        transform.Find("dollar_skin_border").GetComponent<SpriteRenderer>().sprite = _MTSGameManager.skinBorder[playerWrapper.skinContour];
        transform.Find("dollar_skin_wings_left").GetComponent<SpriteRenderer>().sprite = _MTSGameManager.skinWings[playerWrapper.skinWings];
        transform.Find("dollar_skin_wings_right").GetComponent<SpriteRenderer>().sprite = _MTSGameManager.skinWings[playerWrapper.skinWings];
        // The icon and background get the same tint; reading material gives each renderer its own
        // copy, so the change stays on this player.
        transform.Find("dollar_skin_icon").GetComponent<SpriteRenderer>().material.color = _MTSGameManager.skinColor[playerWrapper.skinBackground];
        transform.Find("dollar_skin_background").GetComponent<SpriteRenderer>().material.color = _MTSGameManager.skinColor[playerWrapper.skinBackground];
    }
}
