using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Applies home/away kit textures to every object tagged red_team (Team1) or blue_team (Team2),
/// overwriting the inspector lists.
/// </summary>
public class HomeAwayJerseyManager : MonoBehaviour
{
    public List<GameObject> Team1;
    public List<GameObject> Team2;

    // Use this for initialization
    void Start()
    {
        Team1 = GameObject.FindGameObjectsWithTag("red_team").ToList<GameObject>();
        Team2 = GameObject.FindGameObjectsWithTag("blue_team").ToList<GameObject>();

        var homeCountry = GM.instance.Countries.GetCountryWithId(GM.instance.HomeCountry);
        var awayCountry = GM.instance.Countries.GetCountryWithId(GM.instance.AwayCountry);

        var homeKit = KitService.HomeKit(homeCountry, awayCountry);
        var awayKit = KitService.AwayKit(homeCountry, awayCountry);

        var team1TextureToBeApplied = homeKit;
        var team2TextureToBeApplied = awayKit;

        // In league and cup mode Team1 (the user's red side) always wears the kit of the user's
        // country. If that country is the away side, the kits are swapped.
        if (GM.instance.GameMode == Globals.GameMode.SinglePlayerLeague || GM.instance.GameMode == Globals.GameMode.SinglePlayerCup)
        {
            int userCountry = GM.instance.GameMode == Globals.GameMode.SinglePlayerCup ? GM.instance.CupCountry : GM.instance.LeagueCountry;
            team1TextureToBeApplied = userCountry == GM.instance.HomeCountry ? homeKit : awayKit;
            team2TextureToBeApplied = userCountry == GM.instance.HomeCountry ? awayKit : homeKit;
        }

        // A null kit leaves that team's existing material texture untouched.
        if (team1TextureToBeApplied != null)
        {
            foreach (var item in Team1)
            {
                Renderer renderer = item.GetComponent<Renderer>();
                // Renderer.material gives each renderer its own material instance, so shared
                // materials elsewhere are unchanged.
                renderer.material.SetTexture("_MainTex", team1TextureToBeApplied);
            }
        }


        if (team2TextureToBeApplied != null)
        {
            foreach (var item in Team2)
            {
                Renderer renderer = item.GetComponent<Renderer>();
                renderer.material.SetTexture("_MainTex", team2TextureToBeApplied);
            }
        }

    }

    // Update is called once per frame
    void Update()
    {

    }
}
