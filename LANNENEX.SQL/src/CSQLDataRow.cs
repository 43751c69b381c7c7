/*
 * Builds the data columns for one instance of a table, taking each value's source from the table
 * type and the column kind. IsOK is true only when every column passes, and also for a row with no
 * columns.
 */
using System;
using System.Collections.Generic;
using LANNENEX.Engine;

namespace LANNENEX.SQL
{
    public class CSQLDataRow
    {
        private String _instanceID;
        private List<CSQLDataColumn> _columns;

        public String InstanceID { get { return _instanceID; } }
        public List<CSQLDataColumn> Columns { get { return _columns; } }

        public Boolean IsOK()
        {
            foreach (CSQLDataColumn column in Columns)
            {
                if (!column.IsOK()) return false;
            }
            return true;
        }

        public CSQLDataRow(String instanceID, CSQLTable table)
        {
            _columns = new List<CSQLDataColumn>();
            _instanceID = instanceID;
            foreach (CSQLColumn column in table.Columns)
            {
                // In "u" tables, specialization FK columns (Type "p") read the specialization
                // whose sub entity is this table and whose super entity is the column's target.
                // Other FK columns use the relation from the referencing side, and data columns
                // read the entity attribute of the same name. Columns that match no branch get no
                // entry.
                if (table.Type == "u")
                {
                    if (column.IsFK && column.Type == "p")
                    {
                        _columns.Add(new CSQLDataColumn(column, //specialization
                            table.Model.Snapshot.Specializations.FindAll(new CModelFinder(table.Name).FindSpecializationBySubEntity).Find(new CModelFinder(column.TargetName).FindSpecializationBySuperEntity),
                          instanceID));
                    }
                    else if (column.IsFK)
                    {
                        _columns.Add(new CSQLDataColumn(column, column.Relation, instanceID, false));
                    }
                    else if (column.IsData)
                    {
                        _columns.Add(new CSQLDataColumn(column, //attribute
                          table.Model.Snapshot.Entities.Find(new CModelFinder(table.Name).FindEntity).Attributes.Find(new CModelFinder(column.Name).FindAttribute),
                          instanceID));
                    }
                }
                else if (table.Type == "r" && column.IsFK)
                {
                    // In relationship tables only FK columns get values, read with isFKTable true.
                    _columns.Add(new CSQLDataColumn(column, column.Relation, instanceID, true));
                }
            }
        }
    }
}
