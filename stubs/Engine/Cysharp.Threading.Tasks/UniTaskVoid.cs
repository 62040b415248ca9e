// Stand-in for Cysharp.Threading.Tasks.UniTaskVoid: the fire-and-forget return type of async methods; their exceptions are logged.
using System.Runtime.CompilerServices;
using Cysharp.Threading.Tasks.CompilerServices;

namespace Cysharp.Threading.Tasks
{
    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        // The method already runs; errors go to UniTaskScheduler from its builder.
        public void Forget()
        {
        }
    }
}
