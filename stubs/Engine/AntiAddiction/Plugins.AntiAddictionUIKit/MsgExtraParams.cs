// Stand-in for Plugins.AntiAddictionUIKit.MsgExtraParams: the texts and user details that come with an answer.
namespace Plugins.AntiAddictionUIKit
{
    public class MsgExtraParams
    {
        public string title;
        public string description;
        public int userType;
        public int strict_type;
        public int limit_tip_type;
    }
}
