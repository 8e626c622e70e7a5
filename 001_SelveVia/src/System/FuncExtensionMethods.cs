/*
 * Runs an optional async delegate; a null delegate yields a completed task, so the result can
 * always be awaited.
 */
using System.Threading.Tasks;
using System;

namespace System
{
    public static class FuncExtensionMethods
    {
        public static Task SafeInvoke(this Func<Task> func)
        {
            if (func == null)
            {
                return Task.CompletedTask;
            }
            else
            {
                return func();
            }
        }
    }
}
