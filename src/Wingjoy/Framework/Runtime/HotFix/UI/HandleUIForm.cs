namespace Wingjoy.Framework.Runtime.HotFix.UI
{
    /// <summary>
    /// What CoreHotFix.UI keeps of a loaded form: the form, its status and the user data of its last open.
    /// </summary>
    public class HandleUIForm
    {
        public UIFormBase Form { get; internal set; }

        public UIFromStatus Status { get; internal set; }

        public object UserData { get; set; }
    }
}
