// Stand-ins for the small plug-ins and services the scripts call, each from its callers only.
using UnityEngine;

namespace Gamelogic
{
    /// <summary>Stand-in for the Gamelogic extensions: Transform.DestroyChildren.</summary>
    public static class TransformExtensions
    {
        /// <summary>Destroys every child; like Destroy, it takes effect at the end of the frame.</summary>
        public static void DestroyChildren(this Transform transform)
        {
            foreach (Transform child in transform) Object.Destroy(child.gameObject);
        }
    }
}

/// <summary>Stand-in for the rating plug-in: the application's identifier.</summary>
public static class UniRatePlugin
{
    public static string GetPackageName()
    {
        return Application.identifier;
    }
}

/// <summary>Stand-in for the Facebook sign-in service: plain, it signs nobody in.</summary>
public class FacebookWrapper
{
    public static FacebookWrapper Instance { get; } = new FacebookWrapper();

    public void Init()
    {
    }
}

/// <summary>Stand-in for the game's remote settings server: plain, Init only.</summary>
public class SettingsFetcher
{
    public void Init()
    {
    }
}

/// <summary>Stand-in for the game's user data sync server: plain, Init only.</summary>
public class UserDataSynchronizer
{
    public void Init()
    {
    }
}

/// <summary>Stand-in for the game's analytics service: plain, Init only.</summary>
public class TrackingController
{
    public void Init()
    {
    }
}
