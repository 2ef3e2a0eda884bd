/*
 * Shows the saved league table in a scroll view. Start instantiates a fixed pool of rows under the
 * scroll content once. PrepareForDisplay hides every row and recomputes standings from the saved
 * league. It then fills and shows one row per team in list order, scrolls to the top and sizes the
 * content to fit. Start must run before PrepareForDisplay, since the rows come from the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class LeagueStandingsScript : MainMenuHandlers
{
    public GameObject ScrollView;
    public GameObject ItemTemplate;

    /// <summary>
    /// Size of the row pool. The league may have at most this many teams, because rows are taken by
    /// standing index.
    /// </summary>
    public int MaxNumberOfTeams = 20;

    private List<GameObject> _items;

    // Start is called before the first frame update
    public void Start()  
    {
        base.Start();
        _items = new List<GameObject>();
        ScrollRect rect = ScrollView.GetComponent<ScrollRect>();

        for (int i = 0; i < MaxNumberOfTeams; i++)
        {
            GameObject item = Instantiate(ItemTemplate);
            LeagueStandingItem standingItem = item.GetComponent<LeagueStandingItem>();
            item.transform.SetParent(rect.content, false);
            var rectTransform = item.GetComponent<RectTransform>();
            // Rows stack downward with a 5-unit gap, scaled by lossyScale.y because position is in
            // world space.
            var offset = -i * (5f + rectTransform.rect.height) * rectTransform.lossyScale.y;
            rectTransform.position = new Vector3(rectTransform.position.x, rectTransform.position.y + offset, rectTransform.position.z);
            _items.Add(item);
        }
    }

    public void PrepareForDisplay()
    {
        foreach (var g in _items)
        {
            g.SetActive(false);
        }

        ScrollRect rect = ScrollView.GetComponent<ScrollRect>();
        League league = SaveManager.GetSavedLeague();
        var standings = league.CalculateStandings();
        RectTransform rTransform = _items[0].GetComponent<RectTransform>();
        // Content height covers every row plus the gaps between them. For example, 4 teams with
        // rows of height 30 give 3*5 + 120 = 135.
        var newHeight = ((standings.Count - 1) * 5f) + (standings.Count * rTransform.rect.height);

        for (int i = 0; i < standings.Count; i++)
        {
            var standing = standings[i];
            GameObject item = _items[i];
            LeagueStandingItem standingItem = item.GetComponent<LeagueStandingItem>();
            // The position is passed 1-based, which sets both the displayed rank and the row color
            // parity.
            standingItem.SetStandings(standing, i+1);
            item.SetActive(true);
        }

        rect.verticalNormalizedPosition = 1f;
        rect.content.sizeDelta = new Vector2(rect.content.sizeDelta.x, newHeight);
    }

    public void DisplayMenu()
    {
        PrepareForDisplay();
        DisplayMenu(null);
    }

    void Update()
    {
        
    }
}
