using UnityEngine;

namespace KS.SceneFusion.Client.Editor
{   
    //////////////////////////////////////////////////////////////////////////////////////////////
    // internal
    internal class FusionRoot : ScriptableObject
    {
    }
}
