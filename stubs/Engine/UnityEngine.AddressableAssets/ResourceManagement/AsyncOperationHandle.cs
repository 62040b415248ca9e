// Stand-in for UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle: the untyped handle of an Addressables operation, complete as soon as it is made.
using System;
using System.Threading.Tasks;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle : IEquatable<AsyncOperationHandle>
    {
        internal readonly AsyncOperationState m_State;

        internal AsyncOperationHandle(AsyncOperationState state)
        {
            m_State = state;
        }

        /// <summary>
        /// A default handle gives null here, and a released one still gives its result;
        /// Addressables throws for any invalid handle.
        /// </summary>
        public object Result => m_State?.Result;

        public bool IsDone => m_State != null;

        public AsyncOperationStatus Status => m_State != null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.None;

        public float PercentComplete => IsDone ? 1f : 0f;

        public bool IsValid() => m_State != null && m_State.Valid;

        public Task<object> Task => System.Threading.Tasks.Task.FromResult(Result);

        public object WaitForCompletion() => Result;

        public AsyncOperationHandle<T> Convert<T>() => new AsyncOperationHandle<T>(m_State);

        public bool Equals(AsyncOperationHandle other) => ReferenceEquals(m_State, other.m_State);

        public override bool Equals(object obj) => obj is AsyncOperationHandle h && Equals(h);

        public override int GetHashCode() => m_State?.GetHashCode() ?? 0;
    }
}
