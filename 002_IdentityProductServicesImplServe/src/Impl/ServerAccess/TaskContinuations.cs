namespace Identity.Product.Services.Impl.ServerAccess
{
    using System;
    using System.Threading.Tasks;

    internal static class TaskContinuations
    {
        /// <summary>Runs next on the task's result once it completes; a fault or cancellation passes through.</summary>
        public static async Task<TResult> Then<T, TResult>(this Task<T> task, Func<T, Task<TResult>> next)
        {
            return await next(await task.ConfigureAwait(false)).ConfigureAwait(false);
        }
    }
}
