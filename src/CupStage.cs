using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class CupStage : MonoBehaviour {

    public GameObject Text;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// The label key depends on the team count, so "Cup.RoundOf16" is used for 8 fixtures; each
    /// count in use needs its own key.
    /// </summary>
    public void SetCupStage(int numberOfTeams) {
        Text.GetComponent<Text>().text = LanguageManager.Instance.GetTextValue("Cup.RoundOf" + numberOfTeams.ToString());
    }
}
