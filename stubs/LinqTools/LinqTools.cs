// Stand-in for the LinqTools library (LINQ-style extension methods): the calls the game's files make with
// `using LinqTools;`, handed on to System.Linq. No file imports both namespaces, so nothing is ambiguous.
// OrderBy/OrderByDescending are System.Linq's stable sorts (GameHand relies on that).
using System;
using System.Collections.Generic;
using System.Linq;

namespace LinqTools
{
    public static class LinqExtensions
    {
        public static IEnumerable<T> Where<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            return Enumerable.Where(source, predicate);
        }

        public static IEnumerable<TResult> Select<T, TResult>(this IEnumerable<T> source, Func<T, TResult> selector)
        {
            return Enumerable.Select(source, selector);
        }

        public static List<T> ToList<T>(this IEnumerable<T> source)
        {
            return Enumerable.ToList(source);
        }

        public static T First<T>(this IEnumerable<T> source)
        {
            return Enumerable.First(source);
        }

        public static T First<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            return Enumerable.First(source, predicate);
        }

        public static T FirstOrDefault<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            return Enumerable.FirstOrDefault(source, predicate);
        }

        public static T Last<T>(this IEnumerable<T> source)
        {
            return Enumerable.Last(source);
        }

        public static bool Any<T>(this IEnumerable<T> source)
        {
            return Enumerable.Any(source);
        }

        public static bool Any<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            return Enumerable.Any(source, predicate);
        }

        public static bool All<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            return Enumerable.All(source, predicate);
        }

        public static int Count<T>(this IEnumerable<T> source)
        {
            return Enumerable.Count(source);
        }

        public static int Count<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            return Enumerable.Count(source, predicate);
        }

        public static IOrderedEnumerable<T> OrderBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            return Enumerable.OrderBy(source, keySelector);
        }

        public static IOrderedEnumerable<T> OrderByDescending<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            return Enumerable.OrderByDescending(source, keySelector);
        }

        public static IOrderedEnumerable<T> ThenBy<T, TKey>(this IOrderedEnumerable<T> source, Func<T, TKey> keySelector)
        {
            return Enumerable.ThenBy(source, keySelector);
        }

        public static IOrderedEnumerable<T> ThenByDescending<T, TKey>(this IOrderedEnumerable<T> source, Func<T, TKey> keySelector)
        {
            return Enumerable.ThenByDescending(source, keySelector);
        }
    }
}
