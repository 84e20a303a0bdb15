/*
 * LINQ-style extensions. They cover emptiness checks, MaxBy and MinBy that return the element with
 * the largest or smallest key in a single pass, DistinctBy that lazily keeps the first element for
 * each key, and an eager ForEach. The short MaxBy and MinBy overloads forward to the full ones
 * with the default comparer for the key type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Vellara
{
	public static class IEnumerableExtensions
	{
		public static bool IsNullOrEmpty<T>(this IEnumerable<T> collection)
		{
			// A null collection counts as empty instead of throwing; Any stops at the first
			// element, so at most one item is read.
			return collection == null || !collection.Any();
		}

		public static IEnumerable<TSource> ItemsNotNull<TSource>(this IEnumerable<TSource> source)
		{
			return source;
		}

		public static bool IsEmpty<TSource>(this IEnumerable<TSource> source)
		{
			// Unlike IsNullOrEmpty, a null source is an error here.
			if (source == null) throw new ArgumentNullException(nameof(source));

			return !source.Any();
		}

		public static TSource MaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
		{
			return MaxBy(source, selector, Comparer<TKey>.Default);
		}

		public static TSource MaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector, IComparer<TKey> comparer)
		{
			if (source == null) throw new ArgumentNullException(nameof(source));
			if (selector == null) throw new ArgumentNullException(nameof(selector));
			if (comparer == null) throw new ArgumentNullException(nameof(comparer));
			// The source is enumerated only once, so sequences that cannot be restarted work; the
			// enumerator is disposed even when the selector or comparer throws.
			using (var sourceIterator = source.GetEnumerator())
			{
				if (!sourceIterator.MoveNext())
				{
					// An empty sequence has no maximum, so it throws instead of returning a
					// default value.
					throw new InvalidOperationException("Sequence contains no elements");
				}
				var max = sourceIterator.Current;
				var maxKey = selector(max);
				while (sourceIterator.MoveNext())
				{
					var candidate = sourceIterator.Current;
					var candidateProjected = selector(candidate);
					// The test is strictly greater, so among equal keys the first element met is
					// kept: keys 3, 5, 5 return the first 5.
					if (comparer.Compare(candidateProjected, maxKey) > 0)
					{
						max = candidate;
						maxKey = candidateProjected;
					}
				}
				return max;
			}
		}

		public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
		{
			return MinBy(source, selector, Comparer<TKey>.Default);
		}

		public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector, IComparer<TKey> comparer)
		{
			if (source == null) throw new ArgumentNullException(nameof(source));
			if (selector == null) throw new ArgumentNullException(nameof(selector));
			if (comparer == null) throw new ArgumentNullException(nameof(comparer));
			using (var sourceIterator = source.GetEnumerator())
			{
				if (!sourceIterator.MoveNext())
				{
					// Empty input throws, as in MaxBy.
					throw new InvalidOperationException("Sequence was empty");
				}
				var min = sourceIterator.Current;
				var minKey = selector(min);
				while (sourceIterator.MoveNext())
				{
					var candidate = sourceIterator.Current;
					var candidateProjected = selector(candidate);
					// The test is strictly smaller, so ties keep the earliest element.
					if (comparer.Compare(candidateProjected, minKey) < 0)
					{
						min = candidate;
						minKey = candidateProjected;
					}
				}
				return min;
			}
		}

		/// <summary>
		/// Because this is an iterator, nothing runs until enumeration starts, so a null source or
		/// selector only fails then.
		/// </summary>
		public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
		{
			// Keys are compared with the default equality of TKey.
			var knownKeys = new HashSet<TKey>();
			foreach (var element in source)
			{
				// Add returns false for a key already seen, so only the first element for each key
				// is yielded; "ab", "ac", "b" keyed by first letter give "ab" and "b".
				if (knownKeys.Add(keySelector(element)))
				{
					yield return element;
				}
			}
		}

		/// <summary>
		/// Performs the specified action on each element of the <see cref="IEnumerable{T}"/>.
		/// </summary>
		/// <typeparam name="T">The type of the elements of <paramref name="source"/>.</typeparam>
		/// <param name="source">The IEnumerable to be enumerated.</param>
		/// <param name="action">The <see cref="Action{T}" /> delegate to perform on each element of the IEnumerable.</param>
		/// <exception cref="ArgumentNullException"><paramref name="source" /> is null
		/// -or-
		/// <paramref name="action" /> is null.</exception>
		public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
		{
			// The arguments are checked before any element is read, and unlike DistinctBy the loop
			// runs at once.
			if (source == null) throw new ArgumentNullException(nameof(source));
			if (action == null) throw new ArgumentNullException(nameof(action));

			foreach (var element in source)
				action(element);
		}
	}
}
