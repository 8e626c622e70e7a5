/*
 * Holds one shared object per type in a thread-safe dictionary, keyed by the exact type given to
 * Set, so Set<IFoo>(x) is found by Get<IFoo> only.
 */
using System;
using System.Collections.Concurrent;

namespace SelveVia
{
    /// <summary>
    /// The static service locator: one object registered per type, set by the container builders
    /// and read everywhere else.
    /// </summary>
    public static class Container
    {
        private static readonly ConcurrentDictionary<Type, object> items = new ConcurrentDictionary<Type, object>();

        public static T Get<T>()
        {
            if (items.TryGetValue(typeof(T), out object item))
            {
                return (T)item;
            }

            // Get throws for an unregistered type, TryGet returns null instead, and Has only
            // checks.
            throw new InvalidOperationException($"Nothing is registered in the container for {typeof(T).FullName}.");
        }

        public static T TryGet<T>() where T : class
        {
            return items.TryGetValue(typeof(T), out object item) ? (T)item : null;
        }

        public static bool Has<T>()
        {
            return items.ContainsKey(typeof(T));
        }

        public static void Set<T>(T item)
        {
            Set(typeof(T), item);
        }

        public static void Set(Type type, object item)
        {
            // Setting a type again silently replaces the earlier object.
            items[type] = item;
        }

        public static bool IsEmpty()
        {
            return items.IsEmpty;
        }
    }
}
