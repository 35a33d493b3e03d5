/*
 * Mirrors other online players in the scene from network messages and watches the connection.
 * Netty messages reach the static on... handlers, which cast their payload to a MainClassParameter
 * type, find the LivePlayer in the shared livePlayers list by its id, and set its targets.
 * FixedUpdate then eases each player's object toward those targets, drives its wing blend from its
 * tilt, and drops players silent for 10 seconds. Pings refresh lastPing, and a gap of over 4
 * seconds clears every live player and reconnects. The handlers reach scene fields through
 * instance, so Start must run before the first creation or ping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventManager:MonoBehaviour
{
  /// <summary>
  /// Set in Start; the static handlers read lastPing, networkTimeout and livePlayerPrefab through
  /// it.
  /// </summary>
  public static EventManager instance;

  /// <summary>
  /// Shared by every handler and FixedUpdate; lookups scan it in order and take the first player
  /// whose id matches.
  /// </summary>
  public static List<LivePlayer> livePlayers=new List<LivePlayer>();
  /// <summary>
  /// Ids are the low byte of this counter, the one byte that messages carry, so they come round again
  /// after 256 creations.
  /// </summary>
  public static int livePlayersAmount=0;

  public GameObject livePlayerPrefab;

  /// <summary>
  /// Time.time of the last ping or of the last reconnect attempt, so each attempt gets another 4
  /// seconds.
  /// </summary>
  public float lastPing = 0;

  /// <summary>
  /// Reconnect attempts since the last ping; at 3 the retries stop and reconnectNetworkUI stays up
  /// until RetryNetwork resets the count.
  /// </summary>
  public int networkTimeout;

  public GameObject userAmountUI;
  public GameObject reconnectNetworkUI;

  public string serverStatus="Oflline";
  void Start(){
    instance=this;
  }

  ///This stuff reconnects network
  IEnumerator CheckConnect(){
    // Drops and reopens the connection in the same frame; the single yield just ends the
    // coroutine.
    Netty.Disconnect();
    Netty.Connect();
    yield return null;
  }
  public void RetryNetwork(){
    networkTimeout=0;
    userAmountUI.SetActive(true);
    reconnectNetworkUI.SetActive(false);
  }

  private float speed=20f;
  void FixedUpdate()
    {
      //This stuff reconnects network if there was no ping for 4 sec
      if((Time.time-instance.lastPing)>4){
        // Each attempt clears every live player, and lastPing is pushed forward so attempts come 4
        // seconds apart, three in all.
        if(networkTimeout<3){
          networkTimeout++;
          foreach(LivePlayer lp in livePlayers){
            Destroy(lp.playerObject);
          }
          livePlayers.Clear();
          // Started by name, so the string must match the CheckConnect method.
          StartCoroutine("CheckConnect");
          instance.lastPing=Time.time;
        }else{
          if(userAmountUI.activeInHierarchy){
            userAmountUI.SetActive(false);
            reconnectNetworkUI.SetActive(true);
          }
          instance.lastPing=Time.time;
        }
      }

      // Removal waits for a second loop because removing from livePlayers while enumerating it
      // throws.
      List<LivePlayer> lpToDelete=new List<LivePlayer>();
      foreach(LivePlayer lp in livePlayers)
      {
        // vectorRef keeps this player's SmoothDamp velocity between steps, easing toward endPoint
        // over about 0.25 seconds.
        lp.playerObject.transform.position=Vector3.SmoothDamp(lp.playerObject.transform.position, lp.endPoint, ref lp.vectorRef, 0.25f);

        // Inside FixedUpdate, Time.deltaTime is the fixed step, so with a 0.02 s step the factor
        // is 20 × 0.02 = 0.4 of the remaining turn each step.
        lp.playerObject.transform.rotation = Quaternion.Lerp(lp.playerObject.transform.rotation, lp.endRotation, speed * Time.deltaTime);

        // Tilt maps to wing blend: z = 35 gives -1 and Blend 0; z = 0 gives Blend 0.5; z = 340
        // gives (360 − 340) / 35 ≈ 0.57 and Blend ≈ 0.79.
        if(lp.playerObject.transform.rotation.eulerAngles.z<325){
          lp.wingsAnimation=-(lp.playerObject.transform.rotation.eulerAngles.z/35);
        }else{
          lp.wingsAnimation=((360-lp.playerObject.transform.rotation.eulerAngles.z)/35);
        }
        lp.playerObject.transform.gameObject.GetComponent<Animator>().SetFloat("Blend",0.5f+(lp.wingsAnimation/2));

        float checkTime=Time.time-lp.lastPlayerUpdate;
        // lastPlayerUpdate is set only by move messages, so a player that has not moved since
        // creation is never timed out.
        if(checkTime>=10 && lp.lastPlayerUpdate!=0){
          Debug.Log("Player should be deleted here");
          lpToDelete.Add(lp);
        }
      }
      foreach(LivePlayer lp in lpToDelete){
        Destroy(lp.playerObject);
        livePlayers.Remove(lp);
      }
    }
  public static void onHello(){
    Debug.Log("Hello Received");
    // Sends our skin before announcing the player.
    Netty.EditSkin(MTSGameManager.Instance.playerWrapper);
    Netty.PlayerConnect();
  }
  public static void onPlayerCreation(object paramObject){
    MainClassParameter.PlayerCreation pc=(MainClassParameter.PlayerCreation)paramObject;
    MTSGameManager _MTSGameManager=MTSGameManager.Instance;
    Debug.Log("Live player creation");
    // Integer arithmetic gives whole degrees, e.g. rotation 128 becomes 128 × 360 / 255 = 180.
    float rot=pc.rotation*360/255;
    // Position is also integer: newX / 1000 truncates, then 1024 is subtracted, e.g. newX
    // 1,500,000 gives 1500 − 1024 = 476.
    GameObject playerObject=Instantiate(instance.livePlayerPrefab, new Vector3(pc.newX/1000-1024, pc.newY/1000-1024, 0),Quaternion.Euler(0, 0, rot));
    LivePlayer lp=new LivePlayer();
    lp.playerObject=playerObject;
    lp.playerId=(byte)livePlayersAmount;
    lp.startTime=Time.time;
    // Start and end match, so the new player holds still until its first move message.
    lp.startPoint=lp.playerObject.transform.position;
    lp.endRotation=playerObject.transform.rotation;
    lp.endPoint=new Vector3(pc.newX/1000-1024, pc.newY/1000-1024, 0);
    lp.skinIcon=pc.skinIcon;
    lp.skinCenter=pc.skinCenter;
    lp.skinContour=pc.skinContour;
    lp.skinWings=pc.skinWings;
    lp.skinBackground=pc.skinBackground;
    Debug.Log("Icon:"+lp.skinIcon+",Center:"+lp.skinCenter+",Border:"+lp.skinContour+",Background:"+lp.skinBackground+",Wings:"+lp.skinWings);
    // Skin fields index MTSGameManager's sprite and colour arrays directly; both wings share one
    // sprite, and skinBackground tints both icon and background.
    playerObject.transform.Find("dollar_skin_icon").gameObject.GetComponent<SpriteRenderer>().sprite=_MTSGameManager.skinIcon[lp.skinIcon];
    playerObject.transform.Find("dollar_skin_center").gameObject.GetComponent<SpriteRenderer>().sprite=_MTSGameManager.skinCenter[lp.skinCenter];
    playerObject.transform.Find("dollar_skin_border").gameObject.GetComponent<SpriteRenderer>().sprite=_MTSGameManager.skinBorder[lp.skinContour];
    playerObject.transform.Find("dollar_skin_wings_left").gameObject.GetComponent<SpriteRenderer>().sprite=_MTSGameManager.skinWings[lp.skinWings];
    playerObject.transform.Find("dollar_skin_wings_right").gameObject.GetComponent<SpriteRenderer>().sprite=_MTSGameManager.skinWings[lp.skinWings];
    playerObject.transform.Find("dollar_skin_icon").gameObject.GetComponent<SpriteRenderer>().material.color = _MTSGameManager.skinColor[lp.skinBackground];
    playerObject.transform.Find("dollar_skin_background").gameObject.GetComponent<SpriteRenderer>().material.color = _MTSGameManager.skinColor[lp.skinBackground];
    lp.changeAnimationState(pc.animationState);
    livePlayers.Add(lp);
    // Reports the local id together with the server's playerJavaID; later messages name the player
    // by that id, and the counter advances only after the player is listed.
    Netty.PlayerCreation((byte)lp.playerId,pc.playerJavaID);
    livePlayersAmount++;
  }
  public static void onPlayerMove(object paramObject){
    MainClassParameter.PlayerMove pm=(MainClassParameter.PlayerMove)paramObject;
    LivePlayer lp=null;
    foreach(LivePlayer _lp in livePlayers){
      if(_lp.playerId==pm.playerId){
        lp=_lp;
        break;
      }
    }
    // A message for an id not in the list, such as one already timed out, is dropped.
    if(lp==null){return;}
    lp.startTime=Time.time;
    lp.startPoint=lp.playerObject.transform.position;
    // Same integer conversion as at creation; FixedUpdate eases toward the new targets.
    lp.endPoint=new Vector3(pm.newX/1000-1024, pm.newY/1000-1024, 0);
    float rot=pm.rotation*360/255;
    lp.startRotation=lp.playerObject.transform.rotation;
    lp.endRotation=Quaternion.Euler(0, 0, rot);
    lp.lastPlayerUpdate=Time.time;
  }
  public static void onPlayerChangeAnimation(object paramObject){
    MainClassParameter.PlayerChangeAnimation pca=(MainClassParameter.PlayerChangeAnimation)paramObject;
    Debug.Log("Live player change animation");
    LivePlayer lp=null;
    foreach(LivePlayer _lp in livePlayers){
      if(_lp.playerId==pca.playerId){
        lp=_lp;
        break;
      }
    }
    if(lp==null){return;}
    lp.changeAnimationState(pca.animationState);
  }
  public static void onPlayerDestroy(object paramObject){
    MainClassParameter.PlayerDestroy pd=(MainClassParameter.PlayerDestroy)paramObject;
    Debug.Log("Live player destroy");
    LivePlayer lp=null;
    foreach(LivePlayer _lp in livePlayers){
      if(_lp.playerId==pd.playerId){
        lp=_lp;
        break;
      }
    }
    if(lp==null){return;}
    Destroy(lp.playerObject);
    livePlayers.Remove(lp);
  }
  public static void onPingReceive(object paramObject){
    MainClassParameter.PingReceive pa=(MainClassParameter.PingReceive)paramObject;
    instance.lastPing=Time.time;
    // A ping clears the retry count, updates the player count and is echoed back.
    instance.networkTimeout=0;
    MTSGameManager.Instance.playerCountText.text=pa.playerAmount.ToString();
    Netty.PingSend();
  }
  public static void onPlayerChangeName(object paramObject){
    MainClassParameter.PlayerChangeName pcn=(MainClassParameter.PlayerChangeName)paramObject;
    Debug.Log("Live player change name to "+pcn.playerName);
    LivePlayer lp=null;
    foreach(LivePlayer _lp in livePlayers){
      if(_lp.playerId==pcn.playerId){
        lp=_lp;
        break;
      }
    }
    if(lp==null){return;}
    lp.changePlayerName(pcn.playerName);
  }
}
