// Stand-in for the Unity engine: a clock that the game's part sets, and an animator that keeps what it was told.
namespace UnityEngine
{
    public static class Time
    {
        public static float time;
    }

    public class Animator
    {
        public bool applyRootMotion;
        // The state hash and blend time of the last crossfade; 0 until one is played.
        public int LastState;
        public float LastBlendTime;

        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration)
        {
            LastState = stateHashName;
            LastBlendTime = fixedTransitionDuration;
        }
    }
}
