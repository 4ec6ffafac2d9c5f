// Stand-in for Google Play Games' BasicApi types the game names: client configuration, achievement data, player stats, status codes, invitations.
namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }

    public class Achievement
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public int CurrentSteps { get; set; }
        public int TotalSteps { get; set; }
        public bool IsUnlocked { get; set; }
        public bool IsIncremental { get; set; }
    }

    public class PlayerStats
    {
    }

    public enum CommonStatusCodes
    {
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Invitation
    {
    }
}
