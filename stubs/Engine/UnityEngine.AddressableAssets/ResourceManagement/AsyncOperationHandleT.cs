// Stand-in for UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<TObject>: the typed handle of an Addressables operation, complete as soon as it is made.
using System;
using System.Threading.Tasks;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<TObject> : IEquatable<AsyncOperationHandle<TObject>>
    {
        internal readonly AsyncOperationState m_State;

        internal AsyncOperationHandle(AsyncOperationState state)
        {
            m_State = state;
        }

        public TObject Result => m_State?.Result is TObject t ? t : default;

        public bool IsDone => m_State != null;

        /// <summary>
        /// Any handle with state reports Succeeded in this stub, whereas real Addressables
        /// operations can also end as Failed.
        /// </summary>
        public AsyncOperationStatus Status => m_State != null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.None;

        public float PercentComplete => IsDone ? 1f : 0f;

        public Task<TObject> Task => System.Threading.Tasks.Task.FromResult(Result);

        public TObject WaitForCompletion() => Result;

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> handle) => new AsyncOperationHandle(handle.m_State);

        public bool Equals(AsyncOperationHandle<TObject> other) => ReferenceEquals(m_State, other.m_State);

        public override bool Equals(object obj) => obj is AsyncOperationHandle<TObject> h && Equals(h);

        public override int GetHashCode() => m_State?.GetHashCode() ?? 0;
    }
}
