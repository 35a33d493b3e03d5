using UnityEngine;

public class GlobalEnemySmooth : MonoBehaviour
{
    public GameObject smooth;
    Vector2 velocity2;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Follows the target with a 0.25 s lag, once per frame.
        transform.position = Vector2.SmoothDamp(transform.position, smooth.transform.position, ref velocity2, 0.25f);
    }
}
