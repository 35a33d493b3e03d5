// Stand-in for TextMesh Pro (TMPro), an engine package: the text components that the scripts set.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        public string text;
    }

    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text;
    }
}
