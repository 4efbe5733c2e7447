/*
 * Emulates a type switch: a Switch wraps one object, and each chained Case call tries to cast it
 * to T and runs the action when the cast succeeds and the condition holds. A matching case returns
 * null unless fallThrough is set, and any later Case on null returns null at once, so by default
 * only the first match runs.
 */
using System;

namespace Oracle.Util
{
    public static class SwitchExtensions
    {

        public static Switch Case<T>(this Switch s, Action<T> a)
            where T : class
        {
            return Case(s, o => true, a);
        }

        public static Switch Case<T>(this Switch s, Action<T> a, bool fallThrough)
            where T : class
        {
            return Case(s, o => true, a, fallThrough);
        }

        public static Switch Case<T>(this Switch s, Func<T, bool> c, Action<T> a)
            where T : class
        {
            return Case(s, c, a, false);
        }

        public static Switch Case<T>(this Switch s, Func<T, bool> c, Action<T> a, bool fallThrough)
            where T : class
        {
            if (s == null) return null;

            T t = s.Object as T;
            if (t != null && c(t))
            {
                a(t);
                return fallThrough ? s : null;
            }

            return s;
        }
    }

    public class Switch
    {
        public Switch(object o)
        {
            Object = o;
        }

        public object Object { get; private set; }
    }
}
