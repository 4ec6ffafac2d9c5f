// Stand-in for UnityEngine's Social and SocialPlatforms: the active platform's local user signs in at once (as a player named after the device) and stays signed in until the platform signs out.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = new Local();
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }

    public interface ILocalUser
    {
        string userName { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement
    {
    }

    public class Local : ISocialPlatform
    {
        public ILocalUser localUser { get; } = new LocalUser();
    }

    public class LocalUser : ILocalUser
    {
        public bool authenticated { get; set; }

        public string userName => authenticated ? "Player " + SystemInfo.deviceUniqueIdentifier.Substring(0, Math.Min(8, SystemInfo.deviceUniqueIdentifier.Length)) : string.Empty;

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            Debug.Log("Social: signed in as " + userName);
            callback(true);
        }
    }
}
