/*
 * Builds DDL text for schema changes to one table. The text is a string put together from the
 * statements that the ISQL generator in Code returns; nothing here runs it. The public
 * constructors ask for referencing tables to be loaded into ReferencedBy. The drop, create and
 * rename methods walk that list, so foreign-key columns and relationship tables that point at this
 * table are handled along with it. The static helpers build renamed copies of tables, columns and
 * indexes and rewrite their check constraints through ReplaceColumnCheckConstraint. Subclasses
 * supply their final statement through GetSQL.
 */
using System;
using System.Collections.Generic;
using LANNENEX.Engine;
using LANNENEX.Engine.Execute;
using LANNENEX.Engine.Parser;

namespace LANNENEX.SQL
{
    public class CSQLDDL : CSQLTable
    {
        /// <summary>
        /// Returns only the text that drops the column's constraints; the column itself is not
        /// dropped here.
        /// </summary>
        public String DropColumnObjects(CSQLColumn column)
        {
            String sql = String.Empty;
            //constraints
            sql += Code.DropConstraints(column);
            return sql;
        }

        public String DropAllObjects()
        {
            String sql = String.Empty;
            // Order matters: for each referencing table, constraints go before the column they sit
            // on, and referencing columns and relationship tables go before this table's own
            // constraints. Entries whose name equals this table are skipped, so a self-reference
            // is not handled as a foreign table.
            foreach (CSQLTable referencedTable in ReferencedBy)
            {
                /* avoid dropping the table itself */
                if (referencedTable.Name.CompareTo(Name) != 0)
                {
                    /* drop the referencing columns */
                    foreach (CSQLColumn referencedColumn in referencedTable.Columns)
                    {
                        // Only foreign-key columns whose target is this table are dropped; a
                        // relationship table ("r") is then dropped whole after them.
                        if (referencedColumn.IsFK && referencedColumn.TargetName.CompareTo(Name) == 0)
                        {
                            /* constraints */
                            sql += Code.DropConstraints(referencedColumn);
                            /* columns */
                            sql += Code.DropColumn(referencedColumn);
                        }
                    }
                    /* drop the referencing tables */
                    if (referencedTable.IsFK)
                    {
                        /* tables */
                        sql += Code.DropTable(referencedTable);
                    }
                }
            }
            /* constraints */
            sql += Code.DropConstraints(this);
            return sql;
        }

        /// <summary>
        /// The check constraint is rewritten under the column's current name before the constraint
        /// text is generated, so the constraint refers to columns in their MakeName form.
        /// </summary>
        public String CreateColumnObjects(CSQLColumn column)
        {
            String sql = String.Empty;
            ReplaceColumnCheckConstraint(column, column.Name);
            sql += Code.AddConstraints(column);
            return sql;
        }

        /// <summary>
        /// Mirrors DropAllObjects in reverse. Check constraints are rewritten and this table's
        /// constraints added first. Then, for each other referencing table, the relationship table
        /// is created before its columns and each column before its constraints.
        /// </summary>
        public String CreateAllObjects()
        {
            String sql = String.Empty;
            foreach (CSQLColumn column in Columns)
            {
                if (column.Constraint != null) ReplaceColumnCheckConstraint(column, column.Name);
            }
            sql += Code.AddConstraints(this);
            foreach (CSQLTable referencedTable in ReferencedBy)
            {
                /* avoid creating the table itself */
                if (referencedTable.Name.CompareTo(Name) != 0)
                {
                    /* create the referencing tables */
                    if (referencedTable.IsFK)
                    {
                        /* table */
                        sql += Code.CreateTable(referencedTable);
                    }
                    /* create the referencing columns */
                    foreach (CSQLColumn referencedColumn in referencedTable.Columns)
                    {
                        if (referencedColumn.IsFK && referencedColumn.TargetName.CompareTo(Name) == 0)
                        {
                            /* columns */
                            sql += Code.AddColumn(referencedColumn);
                            /* constraints */
                            sql += Code.AddConstraints(referencedColumn);
                        }
                    }
                }
            }
            return sql;
        }

        /// <summary>
        /// Returns an empty string when the new name compares equal to the current one; the column
        /// object itself is not renamed here.
        /// </summary>
        public String RenameColumn(CSQLColumn column, String newColumnName)
        {
            String sql = String.Empty;
            if (column.Name.CompareTo(newColumnName) != 0)
            {
                sql += Code.RenameColumn(column, newColumnName, true);
            }
            return sql;
        }

        /// <summary>
        /// Renames this table and everything in ReferencedBy whose name derives from it. Example:
        /// renaming Order to Sale with a relationship table OrderProduct whose FK columns are Order
        /// and Product gives that table the new name SaleProduct through NewTableName.
        /// </summary>
        public String RenameTable(String newTableName)
        {
            String sql = String.Empty;
            if (Name.CompareTo(newTableName) != 0)
            {
                String newReferencingTableName;
                String newReferencingTableColumnName;
                foreach (CSQLTable refferencingTable in ReferencedBy)
                {
                    if (refferencingTable.Name.CompareTo(Name) != 0)
                    {
                        // The new relationship-table name is computed before the loop below
                        // changes column names, because NewTableName reads Columns[1].Name and
                        // Columns[2].Name.
                        newReferencingTableName = refferencingTable.NewTableName(Name, newTableName);
                        foreach (CSQLColumn referencingColumn in refferencingTable.Columns)
                        {
                            newReferencingTableColumnName = referencingColumn.NewName(Name, newTableName);
                            if (newReferencingTableColumnName.CompareTo(referencingColumn.Name) != 0)
                            {
                                sql += RenameColumn(referencingColumn, newReferencingTableColumnName);
                                // The in-memory name changes only after the rename text has been
                                // generated from the column while it still had its old name.
                                referencingColumn.Name = newReferencingTableColumnName;
                            }
                        }
                        // Only relationship tables are renamed; referencing user tables keep their
                        // names and only their columns change.
                        if (refferencingTable.IsFK)
                        {
                            if (refferencingTable.Name.CompareTo(newReferencingTableName) != 0)
                            {
                                sql += Code.RenameTable(refferencingTable, newReferencingTableName, true);
                            }
                        }
                    }
                }
                // This table is renamed last, after everything that depends on it.
                sql += Code.RenameTable(this, newTableName, true);
            }
            return sql;
        }

        /// <summary>
        /// Returns a new list and does not change the snapshot. Every non-deleted relation named
        /// relationName is swapped for replacementRelation, each match and not only the first.
        /// Deleted relations with that name stay as they were.
        /// </summary>
        public List<CRelation> ReplaceRelation(String relationName, CRelation replacementRelation)
        {
            List<CRelation> rels = new List<CRelation>();
            foreach (CRelation relation in Model.Snapshot.Relations)
            {
                if (!relation.Deleted && relation.Name.CompareTo(relationName) == 0)
                {
                    rels.Add(replacementRelation);
                }
                else
                {
                    rels.Add(relation);
                }
            }
            return rels;
        }

        /// <summary>
        /// Each index is copied with the CIndex copy constructor, so the input list is unchanged.
        /// Find returns only the first index column bound to relationName, so at most one column
        /// per index is redirected. The name is regenerated only when the original index still
        /// carried its suggested name; an index with another name keeps it.
        /// </summary>
        public List<CIndex> ReplaceIndexRelation(List<CIndex> indexList, String relationName, CRelation replacementRelation)
        {
            List<CIndex> indexes = new List<CIndex>();
            foreach (CIndex index in indexList)
            {
                CIndex ind = new CIndex(index);
                CIndexColumn idxclm = ind.Columns.Find(new CIndexFinder(relationName).FindIndexColumnByRelation);
                if (idxclm != null)
                {
                    idxclm.RelationName = replacementRelation.Name;
                    idxclm.FkName = replacementRelation.FkName();
                    if (index.Name.CompareTo(index.SuggestName()) == 0) ind.Name = ind.SuggestName();
                }
                indexes.Add(ind);
            }
            return indexes;
        }

        /// <summary>
        /// The constraint is rewritten while the copy still has the old name:
        /// ReplaceColumnCheckConstraint matches the table's columns against that name to substitute
        /// cloneName, and renaming first would leave nothing to match.
        /// </summary>
        public static CSQLColumn CloneColumn(CSQLColumn column, String cloneName)
        {
            CSQLColumn copyColumn = new CSQLColumn(column.Table, column);
            ReplaceColumnCheckConstraint(copyColumn, cloneName);
            /* assign name */
            copyColumn.Name = cloneName;
            return copyColumn;
        }

        /// <summary>
        /// Returns a deep copy under cloneTableName; the copy constructor also copies columns,
        /// indexes and ReferencedBy. The copy is not added to any list.
        /// </summary>
        public static CSQLTable DuplicateTable(CSQLTable table, String cloneTableName)
        {
            /* create replica table with clone name */
            CSQLTable cloneTable = new CSQLTable(table);
            cloneTable.Name = cloneTableName;
            foreach (CSQLColumn column in cloneTable.Columns)
            {
                ReplaceColumnCheckConstraint(column, column.Name);
            }
            /* update the fk columns to match the new table name */
            List<CSQLTable> visited = new List<CSQLTable>(cloneTable.ReferencedBy);
            visited.Add(cloneTable);
            foreach (CSQLTable referencedTable in visited)
            {
                foreach (CSQLColumn referencedColumn in referencedTable.Columns)
                {
                    if (referencedColumn.Target != null)
                    {
                        if (referencedColumn.TargetName.CompareTo(table.Name) == 0)
                        {
                            referencedColumn.Target.Name = cloneTableName;
                        }
                    }
                }
            }
            /* the caller will add the copy to the table list */
            return cloneTable;
        }

        /// <summary>
        /// Copies the whole table under its own name, then works on the copy's column of the same
        /// name, so the returned column belongs to the copy.
        /// </summary>
        public static CSQLColumn DuplicateColumn(CSQLColumn column, String cloneColumnName)
        {
            /* create replica table */
            CSQLTable cloneTable = DuplicateTable(column.Table, column.Table.Name);
            // Requires the table to have a column with the source column's name; List.Find returns
            // null when there is none.
            CSQLColumn duplicateColumn = cloneTable.Columns.Find(new CSQLColumnFinder(column.Name).Find);
            /* update the column indexes to match the new column name */
            foreach (CSQLIndex index in cloneTable.Indexes.FindAll(new CSQLIndexFinder(duplicateColumn).Find))
            {
                // Each index covering the column gets a name derived by NewName from the old and
                // new column names.
                index.Name = index.NewName(column.Name, cloneColumnName);
            }
            if (column.Constraint != null)
            {
                // The constraint is reloaded from the model attribute's CheckConstraint because
                // DuplicateTable already rewrote the copy's constraint. The entity and attribute
                // are found by the original table and column names and must both exist.
                duplicateColumn.Constraint = column.Model.Snapshot.Entities.Find(new CModelFinder(column.Table.Name).FindEntity).Attributes.Find(new CModelFinder(column.Name).FindAttribute).CheckConstraint;
                ReplaceColumnCheckConstraint(duplicateColumn, cloneColumnName);
            }
            duplicateColumn.Name = cloneColumnName;
            return duplicateColumn;
        }

        /// <summary>
        /// Copies and renames the index's whole table, then returns the copy's index with the same
        /// name. When a column is given, the index name is derived by NewName and the copy's column
        /// is renamed to cloneColumnName; the index must contain that column.
        /// </summary>
        public static CSQLIndex DuplicateIndex(CSQLIndex index, String cloneTableName, CSQLColumn columnOrNull, String cloneColumnName)
        {
            /* create replica table with clone name */
            CSQLTable cloneTable = new CSQLTable(index.Table);
            cloneTable.Name = cloneTableName;
            CSQLIndex dupIndex = cloneTable.Indexes.Find(new CSQLIndexFinder(index.Name).Find);
            if (columnOrNull != null)
            {
                CSQLColumn dupColumn = dupIndex.GetColumn(columnOrNull.Name).Column;
                dupIndex.Name = dupIndex.NewName(dupColumn.Name, cloneColumnName);
                dupColumn.Name = cloneColumnName;
            }
            /* the caller will add the copy to the table list */
            return dupIndex;
        }

        /// <summary>
        /// Copies the index under a new table name without renaming any column.
        /// </summary>
        public static CSQLIndex DuplicateIndex(CSQLIndex index, String cloneTableName)
        {
            return DuplicateIndex(index, cloneTableName, null, null);
        }

        public static List<CSQLIndex> ColumnIndexes(CSQLColumn column)
        {
            List<CSQLIndex> indexes = column.Table.Indexes.FindAll(new CSQLIndexFinder(column).Find);
            return indexes;
        }

        /// <summary>
        /// Rewrites column.Constraint so every column name in it becomes that column's MakeName
        /// form, with newColumnName used for the given column. Passing the column's own name only
        /// applies MakeName. The build uses the model entity named like column.Table, so that
        /// entity must exist; a column without a constraint is left alone.
        /// </summary>
        protected static void ReplaceColumnCheckConstraint(CSQLColumn column, String newColumnName)
        {
            if (column.Constraint != null)
            {
                try
                {
                    CBuild cons = new CBuild(column.Table.Model.Snapshot.Entities.Find(new CModelFinder(column.Table.Name).FindEntity), column.Constraint, true);
                    foreach (CSQLColumn col in column.Table.Columns)
                    {
                        // Each column is passed twice, once with the table name and once with null
                        // in that slot.
                        cons.Replace(EParseReplace.AttributeName, column.Table.Name, col.Name, col.MakeName(col.Name == column.Name ? newColumnName : col.Name));
                        cons.Replace(EParseReplace.AttributeName, null, col.Name, col.MakeName(col.Name == column.Name ? newColumnName : col.Name));
                    }
                    column.Constraint = new CLEX().Refactor(cons.Refactor());
                }
                catch (Exception ex)
                {
                    // Any failure is rethrown as CSQLException carrying only the column name and
                    // the original message.
                    throw new CSQLException("ReplaceColumnCheckConstraint : Failed to generate constraint for column '" + column.Name + "'! Reason: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// The base version throws, so only subclasses that override it, such as CSQLDeleteIndex,
        /// can produce SQL.
        /// </summary>
        public virtual String GetSQL()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Parameterless form for subclasses; no code, model or columns are set.
        /// </summary>
        protected CSQLDDL() : base() { }

        /// <summary>
        /// Passes true for loading referencing tables, but with no entity nothing is loaded; the
        /// two constructors below load the entity's table and its ReferencedBy list.
        /// </summary>
        public CSQLDDL(ISQL code, CModel model)
            : base(true, code, model)
        {
        }

        public CSQLDDL(ISQL code, CModel model, CEntity entity)
            : base(true, code, model, entity)
        {
        }

        public CSQLDDL(ISQL code, CModel model, String entityName)
            : base(true, code, model, entityName)
        {
        }
    }
}
