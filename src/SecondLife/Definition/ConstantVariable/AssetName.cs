namespace SecondLife.Definition.ConstantVariable
{
    /// <summary>
    /// 资源名
    /// The names of the assets the panels load through DatabaseSet.GetAsset.
    /// </summary>
    public static class AssetName
    {
        public const string AdoptChildButton = "AdoptChildButton";
    }
}
