using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds the racer or the platform behind a collider with GetComponent once, and remembers it for
/// that collider.
/// </summary>
public static class ColliderCache
{
    private static Dictionary<Collider2D, Platformer> platformers = new Dictionary<Collider2D, Platformer>();
    private static Dictionary<Collider2D, PlatformBehavior> platforms = new Dictionary<Collider2D, PlatformBehavior>();

    public static bool TryGetPlatformer(Collider2D collider, out Platformer platformer)
    {
        return TryGet(platformers, collider, out platformer);
    }

    public static bool TryGetPlatform(Collider2D collider, out PlatformBehavior platform)
    {
        return TryGet(platforms, collider, out platform);
    }

    private static bool TryGet<T>(Dictionary<Collider2D, T> cache, Collider2D collider, out T found) where T : Component
    {
        if (!cache.TryGetValue(collider, out found))
        {
            found = collider.GetComponent<T>();
            cache[collider] = found;
        }
        return found != null;
    }
}
