/*
 * Orders methods so each composed method comes after the methods its calls name. Repeated passes
 * move every method whose dependencies are already placed, and a pass that moves none throws with
 * the remaining names. The passed-in list is emptied as methods are moved.
 */
using System;
using System.Collections.Generic;

namespace LANNENEX.Engine
{
	public class CMethodSorter
	{
		public static List<CMethod> SortByDependency(List<CMethod> unsorted)
		{
			List<CMethod> sorted = new List<CMethod>();
			while (unsorted.Count > 0)
			{
				int matches = 0;
				for (int index = 0; index < unsorted.Count; index++)
				{
					// Example: with [A, B] where A calls B, pass one places only B and pass two
					// places A, giving [B, A].
					if (AllDependenciesHandled(unsorted[index], sorted))
					{
						// allowed to go!
						matches++;
						sorted.Add(unsorted[index]);
						// The decrement keeps the index on the element that shifted into the
						// removed slot.
						unsorted.RemoveAt(index--);
					}
				}
				if (matches == 0)
				{
					string methodNames = string.Empty;
					foreach (CMethod method in unsorted)
						methodNames += (methodNames == string.Empty ? "" : ", ") + method.Name;
					throw new CModelException("Dependency loop: unable to sort method: " + methodNames);
				}
			}
			return sorted;
		}
		private static bool AllDependenciesHandled(CMethod method, List<CMethod> allowedDependencyList)
		{
			// find all dependent methods
			if (method.GetType() == typeof(CComposedMethod))
			{
				foreach (CCall call in ((CComposedMethod)method).Composition.Calls)
				{
					// Only calls with a null interface name must match a method already sorted;
					// calls that name an interface are not checked.
					if (call.InterfaceName == null)
					{
						bool match = false;
						foreach (CMethod cmp in allowedDependencyList)
						{
							if (cmp.Name.CompareTo(call.MethodName) == 0)
							{
								match = true;
								break;
							}
						}
						if (!match)
							return false; // not allowed to be processed
					}
				}
			}
			return true;
		}
	}
}
