/*
 * Shows the stored life count as a row of hearts, resetting a missing or non-positive count to
 * full and saving it back.
 */
using UnityEngine;
using UnityEngine.UI;

public class LivesMenu : MonoBehaviour
{
  public GameObject horizontalLayout;

  public GameObject heartPrefab;
  public Sprite fullHeart;
  public Sprite emptyHeart;

  public int heartAmount=5;

  void Start(){
    int amount=PlayerPrefs.GetInt("currentLives");
    if(amount<=0){
      amount=heartAmount;
    }
    PlayerPrefs.SetInt("currentLives",amount);
    rebuildHeartBar(amount);
  }

  public void rebuildHeartBar(int amount){
    foreach(Transform tr in horizontalLayout.transform){
      Destroy(tr.gameObject);
    }
    // Always builds heartAmount hearts; for amount 3 of 5, indices 3 and 4 get emptyHeart and the
    // rest keep the prefab sprite.
    for(int i=0;i<heartAmount;i++){
      GameObject heart=Instantiate(heartPrefab);
      heart.transform.SetParent(horizontalLayout.transform,false);
      if(i>=amount){
        heart.GetComponent<Image>().sprite=emptyHeart;
      }
    }
  }
  void Update(){

  }
}
