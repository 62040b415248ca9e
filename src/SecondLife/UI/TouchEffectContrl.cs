namespace SecondLife.UI
{
    /// <summary>
    /// 点击特效控制
    /// Whether a tap on the screen shows its effect; a game that takes the fingers itself (the road test) turns it off.
    /// </summary>
    public class TouchEffectContrl
    {
        public bool IsOn { get; private set; } = true;

        public void EffectSwitch(bool on)
        {
            IsOn = on;
        }
    }
}
