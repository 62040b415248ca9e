// Stand-in for Cysharp.Threading.Tasks.Triggers.AsyncPointerDownTrigger: awaits a press on its GameObject (from the EventSystem's IPointerDownHandler).
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Cysharp.Threading.Tasks.Triggers
{
    public sealed class AsyncPointerDownTrigger : AsyncTriggerBase<PointerEventData>, IPointerDownHandler
    {
        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            RaiseEvent(eventData);
        }

        public UniTask<PointerEventData> OnPointerDownAsync(CancellationToken cancellationToken) => NextEventAsync(cancellationToken);
    }
}
