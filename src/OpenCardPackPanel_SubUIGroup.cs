/*
 * Each sub-UI group hook only forwards to the base form's implementation, adding no behaviour of
 * its own for this panel.
 */
namespace HotFixUIForm
{
	public partial class OpenCardPackPanel : Wingjoy.Framework.Runtime.HotFix.UI.UIFormBase
{
		public override void InitSubUIGroup(object userData)
		{
			base.InitSubUIGroup(userData);
		}

		public override void UpdateSubUIGroup()
		{
			base.UpdateSubUIGroup();
		}

		public override void OpenSubUIGroup(object userData)
		{
			base.OpenSubUIGroup(userData);
		}

		public override void DisposeSubUIGroup()
		{
			base.DisposeSubUIGroup();
		}
	}
}
