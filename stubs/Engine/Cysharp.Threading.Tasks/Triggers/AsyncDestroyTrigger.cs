// Stand-in for Cysharp.Threading.Tasks.Triggers.AsyncDestroyTrigger: a hidden component whose OnDestroy cancels its token.
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks.Triggers
{
    public sealed class AsyncDestroyTrigger : MonoBehaviour
    {
        // Instantiate gives a copy its own source, as Unity does not copy the non-serialized field.
        sealed class TokenHolder : ICloneOnInstantiate
        {
            public CancellationTokenSource Source;
            public bool Destroyed;

            public object CloneForInstantiate() => new TokenHolder();
        }

        TokenHolder holder = new TokenHolder();

        public CancellationToken CancellationToken
        {
            get
            {
                if (holder.Destroyed) return new CancellationToken(true);
                if (holder.Source == null) holder.Source = new CancellationTokenSource();
                return holder.Source.Token;
            }
        }

        private void OnDestroy()
        {
            if (holder.Destroyed) return;
            holder.Destroyed = true;
            holder.Source?.Cancel();
            holder.Source?.Dispose();
        }
    }
}
