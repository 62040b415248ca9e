// Stand-in for Cysharp.Threading.Tasks.Triggers.AsyncBeginDragTrigger: awaits the start of a drag on its GameObject (from the EventSystem's IBeginDragHandler).
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Cysharp.Threading.Tasks.Triggers
{
    public sealed class AsyncBeginDragTrigger : AsyncTriggerBase<PointerEventData>, IBeginDragHandler
    {
        void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
        {
            RaiseEvent(eventData);
        }

        public UniTask<PointerEventData> OnBeginDragAsync(CancellationToken cancellationToken) => NextEventAsync(cancellationToken);
    }
}
