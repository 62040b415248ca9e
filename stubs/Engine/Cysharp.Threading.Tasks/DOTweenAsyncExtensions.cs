// Stand-in for Cysharp.Threading.Tasks.DOTweenAsyncExtensions: awaiting DOTween tweens (await ends when the tween is killed, which a finished tween is).
using System;
using System.Threading;
using DG.Tweening;

namespace Cysharp.Threading.Tasks
{
    public enum TweenCancelBehaviour
    {
        Kill,
        KillWithCompleteCallback,
        Complete,
        CompleteWithSequenceCallback,
        CancelAwait,
        KillAndCancelAwait,
        KillWithCompleteCallbackAndCancelAwait,
        CompleteAndCancelAwait,
        CompleteWithSequenceCallbackAndCancelAwait
    }

    public static class DOTweenAsyncExtensions
    {
        public static UniTask.Awaiter GetAwaiter(this Tween tween) => tween.ToUniTask().GetAwaiter();

        // As in the real library, a token canceled with the default Kill kills the tween and the await
        // ends normally; the ...AndCancelAwait behaviours (and CancelAwait) end it with OperationCanceledException.
        public static UniTask ToUniTask(this Tween tween, TweenCancelBehaviour tweenCancelBehaviour = TweenCancelBehaviour.Kill,
            CancellationToken cancellationToken = default)
        {
            if (tween == null) throw new ArgumentNullException(nameof(tween));
            if (!tween.IsActive()) return UniTask.CompletedTask;
            if (cancellationToken.IsCancellationRequested)
            {
                ApplyCancel(tween, tweenCancelBehaviour);
                return UniTask.FromCanceled(cancellationToken);
            }

            var promise = new UniTaskPromise();
            bool cancelAwait = false;
            CancellationTokenRegistration registration = default;
            // Chain onto the tween's own kill callback rather than replacing it.
            TweenCallback originalKill = tween.onKill;
            TweenCallback hook = null;
            hook = () =>
            {
                if (tween.onKill == hook) tween.onKill = originalKill;
                originalKill?.Invoke();
                registration.Dispose();
                if (cancelAwait) promise.TrySetCanceled(cancellationToken);
                else promise.TrySetResult();
            };
            tween.onKill = hook;

            if (cancellationToken.CanBeCanceled)
            {
                // As in the real library, the cancel is acted on at the next update, not inside Cancel.
                registration = cancellationToken.Register(() => UnityEngine.EngineLoop.Schedule(() =>
                {
                    if (promise.IsCompleted) return true;
                    if (tweenCancelBehaviour == TweenCancelBehaviour.CancelAwait)
                    {
                        // Stop waiting but leave the tween running, with its own callback back in place.
                        if (tween.onKill == hook) tween.onKill = originalKill;
                        promise.TrySetCanceled(cancellationToken);
                        return true;
                    }
                    cancelAwait = CancelsAwait(tweenCancelBehaviour);
                    ApplyCancel(tween, tweenCancelBehaviour);
                    // A tween that survives the cancel (a Complete on a tween that is not auto-killed, say) still ends the wait.
                    if (!promise.IsCompleted && cancelAwait) promise.TrySetCanceled(cancellationToken);
                    return true;
                }));
            }
            return new UniTask(promise);
        }

        public static UniTask WithCancellation(this Tween tween, CancellationToken cancellationToken)
        {
            return ToUniTask(tween, TweenCancelBehaviour.Kill, cancellationToken);
        }

        static bool CancelsAwait(TweenCancelBehaviour behaviour)
        {
            switch (behaviour)
            {
                case TweenCancelBehaviour.KillAndCancelAwait:
                case TweenCancelBehaviour.KillWithCompleteCallbackAndCancelAwait:
                case TweenCancelBehaviour.CompleteAndCancelAwait:
                case TweenCancelBehaviour.CompleteWithSequenceCallbackAndCancelAwait:
                case TweenCancelBehaviour.CancelAwait:
                    return true;
                default:
                    return false;
            }
        }

        static void ApplyCancel(Tween tween, TweenCancelBehaviour behaviour)
        {
            switch (behaviour)
            {
                case TweenCancelBehaviour.Kill:
                case TweenCancelBehaviour.KillAndCancelAwait:
                default:
                    tween.Kill(false);
                    break;
                case TweenCancelBehaviour.KillWithCompleteCallback:
                case TweenCancelBehaviour.KillWithCompleteCallbackAndCancelAwait:
                    tween.Kill(true);
                    break;
                case TweenCancelBehaviour.Complete:
                case TweenCancelBehaviour.CompleteAndCancelAwait:
                    tween.Complete(false);
                    break;
                case TweenCancelBehaviour.CompleteWithSequenceCallback:
                case TweenCancelBehaviour.CompleteWithSequenceCallbackAndCancelAwait:
                    tween.Complete(true);
                    break;
                case TweenCancelBehaviour.CancelAwait:
                    break;
            }
        }
    }
}
