namespace SecondLife.API
{
    /// <summary>
    /// 模型部位
    /// The part of a person's model a material dresses: the body (the skin) or the clothes.
    /// </summary>
    public enum EnumModelPart
    {
        Body,
        Cloth,
    }
}
