/// <summary>
/// The local player's skin, as indexes into the MTSGameManager sprite and colour arrays, and whether
/// the player is dead.
/// </summary>
public class PlayerWrapper
{
    public int skinIcon;
    public int skinCenter;
    public int skinContour;
    public int skinBackground;
    public int skinWings;
    public bool isDead;
}
