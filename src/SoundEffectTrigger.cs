/*
 * A component holding a single public activate flag, with no behavior of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundEffectTrigger : MonoBehaviour
{
    public bool activate;
}
