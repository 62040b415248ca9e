// Stand-in for Cysharp.Threading.Tasks.CompilerServices.AsyncUniTaskMethodBuilder<T>: runs `async UniTask<T>` methods with no thread pool.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Cysharp.Threading.Tasks.CompilerServices
{
    [StructLayout(LayoutKind.Auto)]
    public struct AsyncUniTaskMethodBuilder<T>
    {
        // Both stay null while the method runs synchronously to its end; then result holds its value.
        UniTaskPromise<T> promise;
        StateMachineRunner runner;
        T result;

        public static AsyncUniTaskMethodBuilder<T> Create() => default;

        public UniTask<T> Task => promise == null ? new UniTask<T>(result) : new UniTask<T>(promise);

        public void SetException(Exception exception)
        {
            if (promise == null) promise = new UniTaskPromise<T>();
            promise.TrySetException(exception);
        }

        public void SetResult(T value)
        {
            if (promise == null) result = value;
            else promise.TrySetResult(value);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion
            where TStateMachine : IAsyncStateMachine
        {
            if (promise == null) promise = new UniTaskPromise<T>();
            awaiter.OnCompleted(StateMachineRunner.Box(ref stateMachine, ref runner).MoveNext);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion
            where TStateMachine : IAsyncStateMachine
        {
            if (promise == null) promise = new UniTaskPromise<T>();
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
