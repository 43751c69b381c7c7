/*
 * Orders data tables so that each table comes after every table its mandatory references name,
 * which lets rows be written parent-first. SortByDependency first rejects any reference to a table
 * that is not in the input. It then makes repeated passes, moving each ready table into the
 * result, and uses AllDependenciesHandled to test readiness. CSQLDataTableFind supplies the name
 * predicate for List.Find.
 */
using System;
using System.Collections.Generic;

namespace LANNENEX.SQL
{
    public class CSQLDataTableSorter
    {
        /// <summary>
        /// The input list is consumed: each table is removed from it as it is sorted, so the
        /// caller's list is empty on a normal return, and the returned list holds the same table
        /// objects.
        /// </summary>
        public static List<CSQLDataTable> SortByDependency(List<CSQLDataTable> unsorted)
        {
            // A reference to a table that is not in the list could never be satisfied, so it is
            // reported here as missing data rather than later as a dependency loop.
            foreach(CSQLDataTable cst in unsorted)
                foreach(string relName in cst.MandatoryReferences())
                    if (unsorted.Find(new CSQLDataTableFind(relName).ByTableName) == null)
                        throw new CSQLException("Inconsistent data: Data in entity '" + cst.Name + "' depends on data in entity '" + relName + "' which is empty. Use the Data Manager to correct this issue!");

            List<CSQLDataTable> sorted = new List<CSQLDataTable>();

            while (unsorted.Count > 0)
            {
                int handled = 0;

                // A table can be placed in the same pass as a table it depends on when that table
                // sits earlier in the list. Example: [A needs B, B] places B in pass one and A in
                // pass two, giving [B, A].
                for (int i = 0; i < unsorted.Count; i++)
                {
                    if (AllDependenciesHandled(unsorted[i], sorted))
                    {
                        handled++;
                        sorted.Add(unsorted[i]);
                        unsorted.RemoveAt(i);
                        // Step back because RemoveAt shifted the next table into slot i.
                        i--;
                    }
                }

                // A pass that places nothing means the remaining tables reference each other in a
                // cycle, a table that references itself included, so another pass would never end.
                if (handled == 0)
                {
                    string names = string.Empty;
                    foreach (CSQLDataTable table in unsorted)
                        names += (names == string.Empty ? "" : ", ") + table.Name;

                    throw new CSQLException("Dependency loop: unable to sort tables: " + names);
                }
            }

            return sorted;
        }

        /// <summary>
        /// True when every mandatory reference names a table already in allowedDependencyList; a
        /// table with no references is ready at once.
        /// </summary>
        private static bool AllDependenciesHandled(CSQLDataTable table, List<CSQLDataTable> allowedDependencyList)
        {
            foreach (string depName in table.MandatoryReferences())
            {
                bool allowed = false;

                foreach (CSQLDataTable safe in allowedDependencyList)
                    if (safe.Name.CompareTo(depName) == 0)
                        allowed = true;

                if (!allowed)
                    return false;
            }

            return true;
        }    
    }

    /// <summary>
    /// Holds a table name so that ByTableName can serve as the Predicate passed to List.Find,
    /// matching names with string equality.
    /// </summary>
    class CSQLDataTableFind
    {
        private string _tableName = string.Empty;

        public CSQLDataTableFind(string tableName)
        {
            _tableName = tableName;
        }

        public bool ByTableName(CSQLDataTable cmp)
        {
            return cmp.Name == _tableName;
        }
    }
}
