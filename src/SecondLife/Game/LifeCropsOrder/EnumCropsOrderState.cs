namespace SecondLife.Game.LifeCropsOrder
{
    /// <summary>
    /// 作物订单状态
    /// A held crop order's state this year (None: signed, in force from next year; Orders: a delivery is due; Successed: delivered; Jump: over), and the actions on orders (SignUp, Refresh, Done).
    /// </summary>
    public enum EnumCropsOrderState
    {
        None,
        Orders,
        Successed,
        Jump,
        SignUp,
        Refresh,
        Done,
    }
}
