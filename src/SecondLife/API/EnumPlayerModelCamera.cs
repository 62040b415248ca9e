namespace SecondLife.API
{
    /// <summary>
    /// 角色模型相机
    /// The cameras a person's model is filmed by, one for each place its picture is shown in.
    /// </summary>
    public enum EnumPlayerModelCamera
    {
        None,
        Default,
        AllDefault,
        BustingCamera,
        Cinema,
        CommonModel,
        EnumUI01,
        HeadCamera,
        Main,
        Normal,
        Portrait,
        RelationshipPanelCam,
        SmallHead,
        StrangerHeadPortraitCamera,
        Tile,
        TwoD,
        UI1,
        UI_Head,
        UI_Main,
        UI_PersonHead,
    }
}
