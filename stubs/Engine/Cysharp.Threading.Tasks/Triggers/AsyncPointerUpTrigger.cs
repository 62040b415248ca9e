// Stand-in for Cysharp.Threading.Tasks.Triggers.AsyncPointerUpTrigger: awaits a release on its GameObject (from the EventSystem's IPointerUpHandler).
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Cysharp.Threading.Tasks.Triggers
{
    public sealed class AsyncPointerUpTrigger : AsyncTriggerBase<PointerEventData>, IPointerUpHandler
    {
        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            RaiseEvent(eventData);
        }

        public UniTask<PointerEventData> OnPointerUpAsync(CancellationToken cancellationToken) => NextEventAsync(cancellationToken);
    }
}
