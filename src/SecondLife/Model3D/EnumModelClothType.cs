namespace SecondLife.Model3D
{
    /// <summary>
    /// 模型服装
    /// The outfits of the main model's shoes and dress textures (the texture of an outfit is numbered one more).
    /// </summary>
    public enum EnumModelClothType
    {
        Daily,
        Formal,
        Sport,
    }
}
