using UnityEngine;
using UnityEngine.UI;

public class GameOverScore : MonoBehaviour
{
	private Text score;

// Use this for initialization
void OnEnable ()
	{
        // Refreshed on every enable so the score shown is current.
        score = GetComponent<Text> ();

        score.text = "Score: "+MTSGameManager.Instance.score;
	}

	// Use this for initialization
	void Start ()
	{

	}

	// Update is called once per frame
	void Update ()
	{

	}
}
