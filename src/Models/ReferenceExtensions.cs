/*
 * Null-propagating helper: calls f on v only when v is not null, and otherwise returns null
 * without calling f.
 */
using System;

namespace StoreExecution.Models
{
    public static class ReferenceExtensions
    {

        public static TOut IfNotNull<TIn, TOut>(this TIn v, Func<TIn, TOut> f) where TIn : class where TOut : class
        {
            return v != null ? f(v) : null;
        }

    }
}
