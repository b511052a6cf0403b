/*
 * Adds a List-style ForEach to any sequence, calling the action on each item in enumeration order.
 */
using System;
using System.Collections.Generic;

namespace GALRIRIX.UIBase
{
	public static class IEnumerableExtension
	{
		public static void ForEach<T>(this IEnumerable<T> collection, Action<T> action)
		{
			// Checked before enumerating, so a null action throws even for an empty sequence.
			if (action == null)
			{
				throw new ArgumentNullException("action");
			}
			foreach (T item in collection)
			{
				action(item);
			}
		}
	}
}
