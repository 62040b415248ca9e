// Stand-in for Cysharp.Threading.Tasks.UniTask (wait part): waits that poll a condition once each frame.
using System;
using System.Threading;

namespace Cysharp.Threading.Tasks
{
    public readonly partial struct UniTask
    {
        // The predicate is first read in the frame's scheduled pass, not at the call, as in the real library.
        public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            if (predicate == null) throw new ArgumentNullException(nameof(predicate));
            return Poll(predicate, cancellationToken, cancelImmediately);
        }
    }
}
