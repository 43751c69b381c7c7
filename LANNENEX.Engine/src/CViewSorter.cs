/*
 * Orders views so that each view comes after every view its extenders point to. It repeatedly
 * moves ready views from the input list, which ends up empty, to the result. If a pass moves
 * nothing, it throws, listing the remaining views.
 */
using System;
using System.Collections.Generic;

namespace LANNENEX.Engine
{
	// ----------------------------------------------------------------------------------------------------------------
	// CViewSorter class, arranges view descriptions according to dependency.
	// ----------------------------------------------------------------------------------------------------------------
	public class CViewSorter
	{
		public static List<CView> SortByDependency(List<CView> unsorted)
		{
			List<CView> sorted = new List<CView>();

			while(unsorted.Count > 0)
			{
				int treated = 0;
				for(int i = 0; i < unsorted.Count; ++i)
				{
					if(AllDependenciesHandled(unsorted[i], sorted))
					{
						++treated;
						sorted.Add(unsorted[i]);
						unsorted.RemoveAt(i);
						// Stepping back after RemoveAt keeps the loop from skipping the element
						// that moved into this index.
						--i;
					}
				}
				// This is reached on a cycle, and also when a view extends a view that is not in
				// the input, since such a view never becomes ready.
				if(treated == 0)
				{
					string listOfUnsorted = String.Empty;
					foreach(CView remaining in unsorted)
					{
						listOfUnsorted += (listOfUnsorted == String.Empty ? "" : ", ") + remaining.Name;
					}
					throw new CModelException("Dependency loop: unable to sort views: " + listOfUnsorted);
				}
			}
			return sorted;
		}

		private static bool AllDependenciesHandled(CView view, List<CView> allowedDependencyList)
		{
			foreach(CExtendWith extend in view.Extenders)
			{
				// Extenders without ViewName refer to entities, not views, and create no ordering
				// constraint.
				if(extend.ViewName != null)
				{
					bool allowed = false;
					foreach(CView dependeeView in allowedDependencyList)
					{
						if(dependeeView.Name.CompareTo(extend.ViewName) == 0)
						{
							allowed = true;
						}
					}
					if(!allowed)
					{
						return false;
					}
				}
			}
			return true;
		}
	}
}
