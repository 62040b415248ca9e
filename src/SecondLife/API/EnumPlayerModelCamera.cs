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
        Normal,
        Main,
        UI1,
        EnumUI01,
        UI_Main,
        UI_Head,
        UI_PersonHead,
        HeadCamera,
        SmallHead,
        Portrait,
        BustingCamera,
        ThumbnailForRole,
        RelationshipPanelCam,
        StrangerHeadPortraitCamera,
        CommonModel,
        Cinema,
        Tile,
        TwoD,
    }
}
