namespace SecondLife.API
{
    /// <summary>
    /// 宠物模型相机
    /// The cameras a pet's model is filmed by, one for each place its picture is shown in.
    /// </summary>
    public enum EnumPetModelCamera
    {
        None,
        Default,
        UI,
        Health,
        Pet,
        PetInfo,
        PetIns,
        PetInteraction,
        EditorUI,
        ScreenCamera,
        Competition,
        头像,
    }
}
