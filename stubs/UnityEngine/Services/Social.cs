// Stand-in for UnityEngine's Social and SocialPlatforms: the active platform's local user is not signed in and sign-in fails.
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
        public string userName => string.Empty;

        public void Authenticate(Action<bool> callback)
        {
            callback(false);
        }
    }
}
