// Stand-in for Google Play Games (GooglePlayGames.BasicApi): client configuration, status codes, player stats, data source.
namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public bool EnableSavedGames { get; private set; }

        public class Builder
        {
            bool _savedGames;

            public Builder EnableSavedGames()
            {
                _savedGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration { EnableSavedGames = _savedGames };
            }
        }
    }

    public enum CommonStatusCodes
    {
        Success,
        SuccessCached
    }

    /// <summary>
    /// PlayerStats has no members in this stub, unlike the library's class, which reports player
    /// statistics.
    /// </summary>
    public class PlayerStats
    {
    }

    public enum DataSource
    {
        ReadNetworkOnly
    }
}
