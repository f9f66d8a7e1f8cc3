// Stands in for the Play Games plug-in's client configuration and data source.
namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            // Saved games are always on in the stand-in.
            public Builder EnableSavedGames()
            {
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }

    public enum DataSource
    {
        ReadCacheOrNetwork
    }
}
