namespace Wingjoy.Framework.Runtime.Localization
{
    /// <summary>
    /// 语言
    /// A language the localization table is written in; its name is the table's file name.
    /// </summary>
    public enum Language
    {
        zh_CN,
    }
}
