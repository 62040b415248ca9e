// Stand-in for Cysharp.Threading.Tasks.Triggers.AsyncDragTrigger: awaits each drag move on its GameObject (from the EventSystem's IDragHandler).
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Cysharp.Threading.Tasks.Triggers
{
    public sealed class AsyncDragTrigger : AsyncTriggerBase<PointerEventData>, IDragHandler
    {
        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            RaiseEvent(eventData);
        }

        public UniTask<PointerEventData> OnDragAsync(CancellationToken cancellationToken) => NextEventAsync(cancellationToken);
    }
}
