/*
 * Panel of all-time match and coin totals that slides 200 units down into view and back up. Start
 * records its resting height and moves it up out of place. Show refreshes the values and tweens it
 * down, and Hide tweens it back up. Update refreshes the numbers every fifth frame so they follow
 * changing settings.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Statistics : MonoBehaviour
{
    public Text Played;
    public GameObject PlayedIcon;
    public Text Won;
    public GameObject WonIcon;
    public Text Lost;
    public GameObject LostIcon;
    public Text Drawn;
    public GameObject DrawnIcon;
    public Text GoalsScored;
    public GameObject GoalsScoredIcon;
    public Text GoalsConceded;
    public GameObject GoalsConcededIcon;
    public Text Coins;
    public GameObject CoinsIcon;
    public Text TotalCoins;
    public GameObject TotalCoinsIcon;

    float _initialY;



    public float AnimationDuration = 0.25f;
    // Use this for initialization
    void Start ()
    {
        var pos = gameObject.transform.position;
        _initialY = pos.y;
        // Start must run before Show, which tweens from the _initialY recorded here.
        gameObject.transform.position = new Vector3(pos.x, _initialY + 200, pos.z);
    }

    public void Show()
    {
        UpdateValues();
        // ignoretimescale keeps the slide independent of the time scale of 2 that the main menu
        // sets.
        iTween.ValueTo(gameObject, iTween.Hash("from", _initialY + 200, "to", _initialY, 
        "ignoretimescale", true,
        "easetype", "easeOutCubic", "time", AnimationDuration, 
            "onupdate", new Action<object>(newVal => {
                var pos = gameObject.transform.position;
                gameObject.transform.position = new Vector3(pos.x, (float) newVal, pos.z);
            })
        ));
    }

    public void Hide()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", _initialY, "to", _initialY + 200, 
        "ignoretimescale", true,
        "easetype", "easeInCubic", "time", AnimationDuration, 
            "onupdate", new Action<object>(newVal => {
                var pos = gameObject.transform.position;
                gameObject.transform.position = new Vector3(pos.x, (float) newVal, pos.z);
            })
        ));
    }

    public void UpdateValues()
    {
        // Played is derived: 5 won, 3 lost and 2 drawn show as 10.
        ShowValue(Played, (GM.instance.Settings.AllTimeWon + GM.instance.Settings.AllTimeLost + GM.instance.Settings.AllTimeDrawn).ToString());
        ShowValue(Won, GM.instance.Settings.AllTimeWon.ToString());
        ShowValue(Lost, GM.instance.Settings.AllTimeLost.ToString());
        ShowValue(Drawn, GM.instance.Settings.AllTimeDrawn.ToString());
        ShowValue(GoalsScored, GM.instance.Settings.AllTimeGoalsScored.ToString());
        ShowValue(GoalsConceded, GM.instance.Settings.AllTimeGoalsConceded.ToString());
        ShowValue(Coins, GM.instance.Settings.Coins.ToString());
        ShowValue(TotalCoins, GM.instance.Settings.AllTimeCoins.ToString());
    }

    void Update()
    {
        // Refreshes on frames divisible by 5, such as 0, 5 and 10.
        if(Time.frameCount % 5 == 0)
        {
            UpdateValues();
        }
    }

    void ShowValue(Text text, string value)
    {
        // Unassigned Text fields are skipped, so a panel can leave out any statistic.
        if(text != null)
        {
            text.text = value;
        }
    }
}
