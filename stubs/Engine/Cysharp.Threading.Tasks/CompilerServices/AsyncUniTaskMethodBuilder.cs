// Stand-in for Cysharp.Threading.Tasks.CompilerServices.AsyncUniTaskMethodBuilder: runs `async UniTask` methods with no thread pool.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Cysharp.Threading.Tasks.CompilerServices
{
    [StructLayout(LayoutKind.Auto)]
    public struct AsyncUniTaskMethodBuilder
    {
        // Both stay null while the method runs synchronously to its end.
        UniTaskPromise promise;
        StateMachineRunner runner;

        public static AsyncUniTaskMethodBuilder Create() => default;

        public UniTask Task => promise == null ? UniTask.CompletedTask : new UniTask(promise);

        public void SetException(Exception exception)
        {
            if (promise == null) promise = new UniTaskPromise();
            promise.TrySetException(exception);
        }

        public void SetResult()
        {
            promise?.TrySetResult();
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion
            where TStateMachine : IAsyncStateMachine
        {
            if (promise == null) promise = new UniTaskPromise();
            awaiter.OnCompleted(StateMachineRunner.Box(ref stateMachine, ref runner).MoveNext);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion
            where TStateMachine : IAsyncStateMachine
        {
            if (promise == null) promise = new UniTaskPromise();
            awaiter.UnsafeOnCompleted(StateMachineRunner.Box(ref stateMachine, ref runner).MoveNext);
        }

        public void Start<TStateMachine>(ref TStateMachine stateMachine)
            where TStateMachine : IAsyncStateMachine
        {
            stateMachine.MoveNext();
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }
    }
}
