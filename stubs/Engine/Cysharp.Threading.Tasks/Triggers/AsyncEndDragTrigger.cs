// Stand-in for Cysharp.Threading.Tasks.Triggers.AsyncEndDragTrigger: awaits the end of a drag on its GameObject (from the EventSystem's IEndDragHandler).
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Cysharp.Threading.Tasks.Triggers
{
    public sealed class AsyncEndDragTrigger : AsyncTriggerBase<PointerEventData>, IEndDragHandler
    {
        void IEndDragHandler.OnEndDrag(PointerEventData eventData)
        {
            RaiseEvent(eventData);
        }

        public UniTask<PointerEventData> OnEndDragAsync(CancellationToken cancellationToken) => NextEventAsync(cancellationToken);
    }
}
