// Stand-in for Cysharp.Threading.Tasks.PlayerLoopTiming: the player-loop phase a wait runs in (here every wait runs in the frame's scheduled phase).
namespace Cysharp.Threading.Tasks
{
    public enum PlayerLoopTiming
    {
        Initialization = 0,
        LastInitialization = 1,
        EarlyUpdate = 2,
        LastEarlyUpdate = 3,
        FixedUpdate = 4,
        LastFixedUpdate = 5,
        PreUpdate = 6,
        LastPreUpdate = 7,
        Update = 8,
        LastUpdate = 9,
        PreLateUpdate = 10,
        LastPreLateUpdate = 11,
        PostLateUpdate = 12,
        LastPostLateUpdate = 13,
        TimeUpdate = 14,
        LastTimeUpdate = 15
    }
}
