/*
 * Each time the object is enabled, counts 3, 2, 1 on its Text, one number per second, and raises
 * OnCountdownFinished as soon as the coroutine starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CountdownText : MonoBehaviour
{
    public delegate void CountdownFinished();
    public static event CountdownFinished OnCountdownFinished;

    Text countdown;

    void OnEnable()
    {
        countdown = GetComponent<Text>();
        countdown.text = "3";

        StartCoroutine("Countdown");

    }

    IEnumerator Countdown()
    {
        OnCountdownFinished?.Invoke();

        int count = 4;

        // count shrinks as i grows. i=0 shows 3, i=1 shows 2 and i=2 shows 1. At i=3 count is 1,
        // so the loop ends.
        for (int i = 0; i <= count; i++)
        {
            count--;
            countdown.text = count.ToString();
            yield return new WaitForSeconds(1f);
        }
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
