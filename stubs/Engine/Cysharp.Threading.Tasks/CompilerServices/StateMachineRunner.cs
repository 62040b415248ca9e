// Stand-in engine internal: the boxed async state machine of a UniTask method and the one MoveNext delegate its awaits resume.
using System;
using System.Runtime.CompilerServices;

namespace Cysharp.Threading.Tasks.CompilerServices
{
    internal sealed class StateMachineRunner
    {
        public IAsyncStateMachine StateMachine;
        public readonly Action MoveNext;

        public StateMachineRunner()
        {
            MoveNext = Run;
        }

        void Run() => StateMachine.MoveNext();

        // The builder sets its own fields (runner, promise) before calling this, so the boxed copy carries them.
        public static StateMachineRunner Box<TStateMachine>(ref TStateMachine stateMachine, ref StateMachineRunner runner)
            where TStateMachine : IAsyncStateMachine
        {
            if (runner == null)
            {
                runner = new StateMachineRunner();
                runner.StateMachine = stateMachine;
            }
            return runner;
        }
    }
}
