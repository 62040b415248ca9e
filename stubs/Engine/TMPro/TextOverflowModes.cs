// Stand-in for TMPro.TextOverflowModes: how a TMP text treats text that does not fit (a stored value here).
namespace TMPro
{
    public enum TextOverflowModes
    {
        Overflow = 0,
        Ellipsis = 1,
        Masking = 2,
        Truncate = 3,
        ScrollRect = 4,
        Page = 5,
        Linked = 6
    }
}
