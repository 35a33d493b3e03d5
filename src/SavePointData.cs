/*
 * Spins the cylinder about its Y axis every frame, faster while rotation is high. rotation is
 * capped at 25 and otherwise drops by 0.2 per frame.
 */
using UnityEngine;

public class SavePointData : MonoBehaviour
{

    public GameObject cylinder;
    public float rotation = 0;

    private float angle;

    private void Update()
    {
        Transform trans = cylinder.transform;

        // Gives degrees per frame: a rotation of 10 adds 0.5 + 100 × 0.035 = 4.
        angle += 0.5f + rotation * rotation * 0.035f;
        trans.eulerAngles = new Vector3(trans.eulerAngles.x, angle, trans.eulerAngles.z);

        if (rotation > 0)
        {
            if(rotation > 25)
            {
                rotation = 25;
            }
            else
            {
                rotation += -0.2f;
            }
        }
    }
}
