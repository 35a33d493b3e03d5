using UnityEngine;
using UnityEngine.UI;

public class HighscoreText : MonoBehaviour
{
	private Text highscore;

	// Use this for initialization
	void OnEnable ()
	{
        highscore = GetComponent <Text> ();

        // GetInt returns 0 when HighScore1 was never saved.
        highscore.text = "Highscore: "+ PlayerPrefs.GetInt("HighScore1");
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
