// Stand-in for Plugins.AntiAddictionUIKit.AntiAddictionCallbackData: the kit's answer (a result code and its extras).
namespace Plugins.AntiAddictionUIKit
{
    public class AntiAddictionCallbackData
    {
        public int code;
        public MsgExtraParams extras;
    }
}
