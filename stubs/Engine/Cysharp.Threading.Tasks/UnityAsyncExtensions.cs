// Stand-in for Cysharp.Threading.Tasks.UnityAsyncExtensions: awaiting UnityEngine.AsyncOperation and Button clicks.
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace Cysharp.Threading.Tasks
{
    public static class UnityAsyncExtensions
    {
        public static UniTask.Awaiter GetAwaiter(this AsyncOperation asyncOperation) => asyncOperation.ToUniTask().GetAwaiter();

        // The operation is watched once a frame, so it counts as pending work until it is done.
        public static UniTask ToUniTask(this AsyncOperation asyncOperation, IProgress<float> progress = null,
            PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            // The timing argument is ignored here, unlike UniTask, which polls in that player loop
            // phase.
            if (asyncOperation == null) throw new ArgumentNullException(nameof(asyncOperation));
            if (cancellationToken.IsCancellationRequested) return UniTask.FromCanceled(cancellationToken);
            if (asyncOperation.isDone) return UniTask.CompletedTask;
            return UniTask.Poll(() =>
            {
                progress?.Report(asyncOperation.progress);
                return asyncOperation.isDone;
            }, cancellationToken, false);
        }

        /// <summary>Completes at the button's next click (a one-shot listener on onClick).</summary>
        public static UniTask OnClickAsync(this Button button) => OnClickAsync(button, CancellationToken.None);

        /// <summary>
        /// The overload without a token passes CancellationToken.None here, so destroying the
        /// button does not cancel the wait, unlike UniTask, which uses the button's destroy token.
        /// </summary>
        public static UniTask OnClickAsync(this Button button, CancellationToken cancellationToken)
        {
            if (button == null) throw new ArgumentNullException(nameof(button));
            if (cancellationToken.IsCancellationRequested) return UniTask.FromCanceled(cancellationToken);
            var promise = new UniTaskPromise();
            var clicked = button.onClick;
            CancellationTokenRegistration registration = default;
            UnityEngine.Events.UnityAction listener = null;
            listener = () =>
            {
                clicked.RemoveListener(listener);
                registration.Dispose();
                promise.TrySetResult();
            };
            clicked.AddListener(listener);
            if (cancellationToken.CanBeCanceled)
            {
                registration = cancellationToken.Register(() =>
                {
                    clicked.RemoveListener(listener);
                    promise.TrySetCanceled(cancellationToken);
                });
            }
            return new UniTask(promise);
        }
    }
}
