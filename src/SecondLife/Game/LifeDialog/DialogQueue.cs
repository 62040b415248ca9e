using System.Collections.Generic;
using CatLib;
using CatLib.EventDispatcher;
using Cysharp.Threading.Tasks;
using SecondLife.UI;

namespace SecondLife.Game.LifeDialog
{
    /// <summary>
    /// 对话框队列
    /// The shown dialogs of a game, one up at a time. At the end of the frame in which dialogs are shown or the
    /// one up closes, the waiting dialog of highest priority (the earliest shown among equals) comes up. A dialog
    /// up stays up until it closes, unless one that outranks it comes (a refusal over the buy dialog that stays
    /// open): that one comes up and the other waits again, ahead of its equals. HideCurrentItemEvent closes the
    /// dialog up.
    /// </summary>
    internal sealed class DialogQueue
    {
        private readonly List<DialogObject> m_Waiting = new List<DialogObject>();
        private DialogObject m_Front;
        private bool m_PresentPending;
        private int m_ShowCount;

        public DialogQueue()
        {
            App.Make<IEventDispatcher>().AddListener(DialogObjectExtensions.HideCurrentItemEvent, (sender, e) => m_Front?.Close());
        }

        /// <summary>Puts the dialog in the queue; it comes up at the end of the frame if nothing outranks it.</summary>
        public void Enqueue(DialogObject dialog)
        {
            dialog.ShowOrder = m_ShowCount++;
            m_Waiting.Add(dialog);
            PresentAtEndOfFrame().Forget();
        }

        /// <summary>Takes a closed dialog out; when it was up, the next one comes up at the end of the frame.</summary>
        public void Remove(DialogObject dialog)
        {
            if (m_Front == dialog)
            {
                m_Front = null;
                PresentAtEndOfFrame().Forget();
            }
            else
            {
                m_Waiting.Remove(dialog);
            }
        }

        private async UniTaskVoid PresentAtEndOfFrame()
        {
            if (m_PresentPending)
            {
                return;
            }
            m_PresentPending = true;
            await UniTask.Yield();
            m_PresentPending = false;
            Present();
        }

        private void Present()
        {
            DialogObject next = null;
            foreach (var dialog in m_Waiting)
            {
                if (next == null || dialog.Priority > next.Priority || (dialog.Priority == next.Priority && dialog.ShowOrder < next.ShowOrder))
                {
                    next = dialog;
                }
            }
            if (next == null)
            {
                return;
            }
            if (m_Front != null)
            {
                if (next.Priority <= m_Front.Priority)
                {
                    return;
                }
                m_Front.Hide();
                m_Waiting.Add(m_Front);
            }
            m_Waiting.Remove(next);
            m_Front = next;
            next.Present();
        }
    }
}
