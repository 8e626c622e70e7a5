/*
 * Abstract hook for awaitably running an action that takes an index, up to an exclusive end.
 */
using System;
using System.Threading.Tasks;

namespace SelveVia.Threading
{
    public abstract class ThreadParallel
    {
        public abstract Task For(int endIndexExclusive, Action<int> logic);
    }
}
