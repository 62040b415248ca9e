using CatLib;
using SecondLife.Game.LifeDialog;
using SecondLife.Definition.ConstantVariable;

namespace SecondLife.Game.LifeEvent
{
    /// <summary>
    /// 事件处理
    /// Plays an event in a dialog: the node's results apply to the self player, its text shows under the title of the
    /// event, and each answer is an option that plays on; a node with none ends the event.
    /// </summary>
    public class LifeEventHander : ILifeEventHander
    {
        public void ProgressEvent(LifeEventNode parent, LifeEventNode node)
        {
            App.Make<Influence>().GetResult(node.Value.Results);
            var dialog = DialogFactory.Dialog()
                .SetTitle((parent ?? node).Value.Title)
                .AddText(node.Value.Text);
            foreach (var child in node.Children)
            {
                dialog.AddOption(child.Value.Title, () => ProgressEvent(node, child));
            }
            if (node.Children.Count == 0)
            {
                dialog.AddOption(Constant.LocStr.OK);
            }
            dialog.Show();
        }
    }
}
