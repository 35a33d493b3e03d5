/*
 * Holds one remote player's state for EventManager: its scene object, id, movement targets and
 * skin indices. EventManager's handlers write the targets, and its FixedUpdate reads endPoint,
 * endRotation and vectorRef to move the object. The methods here push animation and name changes
 * onto that object.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LivePlayer
{
  public GameObject playerObject;
  public int playerId;
  public string playerName;
  public float startTime;
  public Vector3 startPoint;
  public Vector3 endPoint;
  public Vector3 vectorRef;
  public float wingsAnimation;
  public float lastPlayerUpdate;
  /// <summary>
  /// Placeholders: creation sets the end rotation, and each move message sets both.
  /// </summary>
  public Quaternion startRotation=new Quaternion(0,0,0,0);
  public Quaternion endRotation=new Quaternion(0,0,0.01f,0);
  public int skinIcon;
  public int skinCenter;
  public int skinContour;
  public int skinBackground;
  public int skinWings;
  public int animationState;

  /// <summary>
  /// The state is stored even when there is no object to show it. State 2 sets Dead and leaves a
  /// death particle at the player's position for 3 seconds; any other state clears Dead.
  /// </summary>
  public void changeAnimationState(int stateId){
    animationState=stateId;
    if(playerObject==null){
      Debug.Log("WTF player is null");
      return;
    }
    if(animationState==2){//Danger! Danger! player is dead!
      playerObject.GetComponent<Animator>().SetBool("Dead",true);
      GameObject deadPlayer=GameObject.Instantiate(MTSGameManager.Instance.deathParticlePrefab);

      deadPlayer.transform.position=playerObject.transform.position;
      GameObject.Destroy(deadPlayer,3);
    }else{
      playerObject.GetComponent<Animator>().SetBool("Dead",false);
    }
  }
  public void changePlayerName(string name){
    playerName=name;
    // Needs a child named PlayerName that carries a TextMeshPro.
    playerObject.transform.Find("PlayerName").GetComponent<TextMeshPro>().text=name;
  }
}
