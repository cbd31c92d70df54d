// Stand-in for the GTFO.API mod dependency: the level cleanup event, raised when the game says so.
using System;

namespace GTFO.API
{
    public static class LevelAPI
    {
        public static event Action OnLevelCleanup;

        public static void CleanupLevel() => OnLevelCleanup?.Invoke();
    }
}
