using UnityEngine;
using UnityEngine.UI;

public class GameOverScore : MonoBehaviour
{
	private Text highscore;

// Use this for initialization
void OnEnable ()
	{
        // Refreshed on every enable so the score shown is current.
        highscore = GetComponent<Text> ();

        highscore.text = "Score: "+MTSGameManager.Instance.score;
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
