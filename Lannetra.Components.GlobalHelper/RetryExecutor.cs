using System;
using System.Threading;

namespace Lannetra.Components.GlobalHelper
{
    /// <summary>
    /// Executes an action or function with n times retry if an exception is thrown.
    /// You can additionally define a OnRetry, OnError and OnFail Action to archive different scenarios.
    /// For example in OnRetry you can write a logger info, in OnError you can log the exception message
    /// and the last retry definition OnFail can log the exception with stack trace.
    /// </summary>
    public class RetryExecutor
    {
        public int MaxTries { get; set; }
        public int DelayInMs { get; set; }
        public Action OnRetry { get; set; } = () => { };
        public Action<Exception> OnError { get; set; } = e => { };
        public Action<Exception> OnFail { get; set; } = e => { };

        public RetryExecutor(int maxTries = 3, int delayInMs = 1000)
        {
            MaxTries = maxTries;
            DelayInMs = delayInMs;
        }

        public void Execute(Action action)
        {
            Execute(ToFunc(action));
        }

        public T Execute<T>(Func<T> func)
        {
            Execute(func, out T result, out var _, true);
            return result;
        }

        public bool TryExecute(Action action, out Exception exceptionThrown)
        {
            return TryExecute(ToFunc(action), out var _, out exceptionThrown);
        }

        public bool TryExecute<T>(Func<T> func, out T result, out Exception exceptionThrown)
        {
            return Execute(func, out result, out exceptionThrown, false);
        }

        /// <summary>
        /// The action runs up to MaxTries times and waits DelayInMs only before each retry, not
        /// before the first try. If MaxTries is 0 or less, the action never runs: the method
        /// returns false and result stays at default.
        /// </summary>
        private bool Execute<T>(Func<T> func, out T result, out Exception exceptionThrown, bool throwLastException = true)
        {
            result = default(T);
            exceptionThrown = null;

            for (int i = 0; i < MaxTries; i++)
            {
                try
                {
                    if (i > 0)
                    {
                        OnRetry();
                        Thread.Sleep(DelayInMs);
                    }
                    result = func();
                    return true;
                }
                catch (Exception e)
                {
                    OnError(e);
                    exceptionThrown = e;

                    // OnFail runs once, after the last try. Only then is the exception rethrown,
                    // with its original stack trace, or else kept in exceptionThrown.
                    if (i == MaxTries - 1)
                    {
                        OnFail(e);
                        if (throwLastException)
                        {
                            throw;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Actions are wrapped as Func&lt;object&gt; so that one retry loop serves both cases.
        /// </summary>
        private Func<object> ToFunc(Action action)
        {
            return () =>
            {
                action();
                return null;
            };
        }
    }
}
