// Stand-in for Google Play Games' achievement, token-client and native platform-configuration types (names only; nothing here signs in).
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesAchievement : IAchievement
    {
    }

    public interface TokenClient
    {
    }
}

namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration
    {
    }
}
