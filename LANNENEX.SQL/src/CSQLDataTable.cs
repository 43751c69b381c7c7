/*
 * Pairs a table structure, loaded without referencing tables, with one row per instance of its
 * entity or relationship. It turns those rows into insert or update text through Code.
 */
using System;
using System.Collections.Generic;
using LANNENEX.Engine;

namespace LANNENEX.SQL
{
    public class CSQLDataTable : CSQLTable
    {
        private List<CSQLDataRow> _rows = new List<CSQLDataRow>();

        public List<CSQLDataRow> Rows { get { return _rows; } }

        public CSQLDataTable(ISQL code, CModel model, CRelation relation)
            : base(false, code, model, relation)
        {
            // A relation that is not represented as its own table is rejected with CSQLException
            // instead of producing rows.
            if (relation.IsAnEntity()) //handle only relationship that can't be implemented as FK
            {
                foreach (String instance in relation.Instances)
                {
                    Rows.Add(new CSQLDataRow(instance, this));
                }
            }
            else
            {
                throw new CSQLException(GetType().Name + ": relation '" + relation.Name + "' not represented as a relational table!");
            }
        }

        public CSQLDataTable(ISQL code, CModel model, CEntity entity)
            : base(false, code, model, entity)
        {
            foreach (String instance in entity.Instances)
            {
                Rows.Add(new CSQLDataRow(instance, this));
            }
        }

        public String GetInsertSQL()
        {
            String sql = String.Empty;
            foreach (CSQLDataRow row in Rows)
            {
                // Rows failing IsOK are skipped without notice; the result is the concatenated
                // text, empty if no row passes.
                if (row.IsOK())
                {
                    sql += Code.InsertRow(this, row);
                }
            }
            return sql;
        }

        public String GetUpdateSQL()
        {
            String sql = String.Empty;
            foreach (CSQLDataRow row in Rows)
            {
                if (row.IsOK())
                {
                    sql += Code.UpdateRow(this, row);
                }
            }
            return sql;
        }

        /// <summary>
        /// Returns the distinct target table names of foreign-key columns that are mandatory by the
        /// same test as CSQLDataColumn.IsMandatory. A column targeting its own table is left out,
        /// so the table never lists itself.
        /// </summary>
        public List<String> MandatoryReferences()
        {
            List<String> names = new List<String>();
            foreach (CSQLColumn column in Columns)
            {
                if (column.IsFK)
                {
                    if ((!column.Nullable && column.Default == null) || column.Unqiue)
                    {
                        if (column.Table.Name != column.TargetName)
                        {
                            if (!names.Contains(column.TargetName))
                            {
                                names.Add(column.TargetName);
                            }
                        }
                    }
                }
            }
            return names;
        }
    }
}
