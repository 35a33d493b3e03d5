/*
 * Groups the payload shapes that network messages carry; EventManager's handlers cast their object
 * argument to these.
 */
using UnityEngine;

public class MainClassParameter : MonoBehaviour
{
  public class ByteArray{
    public byte[] v;
  }
  public class PlayerCreation{
    public ushort skinIcon;
    public byte skinCenter;
    public byte skinContour;
    public byte skinBackground;
    public byte skinWings;
    public byte[] playerJavaID;
    /// <summary>
    /// Raw values that EventManager turns into world units by integer division by 1000 and
    /// subtracting 1024.
    /// </summary>
    public int newX;
    public int newY;
    /// <summary>
    /// One byte of turn, scaled to whole degrees by × 360 / 255.
    /// </summary>
    public byte rotation;
    public byte animationState;
  }
  public class PlayerMove{
    public byte playerId;
    public int newX;
    public int newY;
    public byte rotation;
  }
  public class PlayerDestroy{
    public byte playerId;
  }
  public class PingReceive{
    public byte playerAmount;
  }
  public class PlayerChangeAnimation{
    public byte playerId;
    public byte animationState;
  }
  public class PlayerChangeName{
    public byte playerId;
    public string playerName;
  }
}
