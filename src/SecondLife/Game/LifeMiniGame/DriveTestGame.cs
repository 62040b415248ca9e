using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeMiniGame
{
    /// <summary>
    /// 驾考小游戏配置
    /// The road test: its exam ground, how hard reversing pulls against going forward, the wheel's greatest angle and
    /// how fast it turns back when let go, and how far it turns (0 to 1) before a turn signal comes on.
    /// </summary>
    public class DriveTestGame
    {
        public AssetReferenceGameObject GameScenePrefab;

        public float BackCarPoswer;

        public float MaxSteeringAngle;

        public float WheelReleasedSpeed;

        public float TurnLightOpenPercent;

        /// <summary>The car's speed at full gas, in units a second, and how near an area the car counts as in it.</summary>
        public float MaxSpeed;

        public float AreaRadius;
    }
}
