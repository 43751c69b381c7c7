/*
 * Holds one column's value for one row as a string. The value starts from the column default and,
 * depending on the constructor, is overridden by what the model stores for that instance: a
 * specialization map, a relationship node's references, or an attribute's instance value. IsOK
 * decides whether the row may be written.
 */
using System;
using System.Collections.Generic;
using LANNENEX.Engine;
using LANNENEX.Engine.Execute;

namespace LANNENEX.SQL
{
    public class CSQLDataColumn
    {
        private CSQLColumn _column;
        private string _data;

        public CSQLColumn Column { get { return _column; } }
        public string Data { get { return _data; } set { _data = value; } }
        /// <summary>
        /// Mandatory means not nullable with no default, or unique; for example, a nullable unique
        /// column counts as mandatory.
        /// </summary>
        public bool IsMandatory
        {
            get
            {
                return (!_column.Nullable && _column.Default == null) || _column.Unqiue;
            }
        }

        /// <summary>
        /// Only a non-nullable column that is unique or has no default needs data. Unlike
        /// IsMandatory, a nullable unique column passes with null data.
        /// </summary>
        public bool IsOK()
        {
            if (!_column.Nullable)
            {
                if (_column.Unqiue || _column.Default == null)
                {
                    return _data != null;
                }
            }
            return true;
        }

        public CSQLDataColumn(CSQLColumn column)
        {
            _column = column;
            _data = column.Default;
        }

        public CSQLDataColumn(CSQLColumn column, CSpecialization specialization, String instanceID)
        {
            _column = column;
            _data = column.Default;
            // When the specialization is null or has no entry for the instance, the column default
            // remains.
            if (specialization != null)
            {
                if (specialization.Specialized.ContainsKey(instanceID))
                {
                    _data = specialization.Specialized[instanceID];
                }
            }
        }

        public CSQLDataColumn(CSQLColumn column, CRelation relation, String instanceID, Boolean isFKTable)
        {
            _column = column;
            _data = column.Default;
            if (relation != null)
            {
                // For a relationship table the value comes from whichever node matches the column
                // by both target entity and column name, checking Node1 before Node2.
                if (isFKTable) //fk table i.e relationship table
                {
                    if (relation.Instances.Contains(instanceID))
                    {
                        if (column.TargetName.CompareTo(relation.Node1.EntityName) == 0 && column.Name.CompareTo(relation.Node1.Name) == 0 && relation.Node1.References.ContainsKey(instanceID))
                        {
                            _data = relation.Node1.References[instanceID];
                        }
                        else if (column.TargetName.CompareTo(relation.Node2.EntityName) == 0 && column.Name.CompareTo(relation.Node2.Name) == 0 && relation.Node2.References.ContainsKey(instanceID))
                        {
                            _data = relation.Node2.References[instanceID];
                        }
                    }
                }
                else //pk table
                {
                    // For an entity table holding the foreign key, the instance is looked up among
                    // the values of the FK node's references. The PK node's reference is used only
                    // when exactly one relationship instance involves the instance; zero or
                    // several leave the default.
                    CNode node = CSQLForeignKey.GetNodeImplementingFK(relation);
                    // The object cast compares by reference, bypassing any == defined for CNode.
                    if ((object)node != null && node.References.ContainsValue(instanceID))
                    {
                        List<String> involvingRelationships = node.GetRelationInstances(instanceID);
                        if (involvingRelationships.Count == 1)
                        {
                            CNode nodePk = CSQLForeignKey.GetNodeImplementingPK(relation);
                            if (nodePk.References.ContainsKey(involvingRelationships[0]))
                            {
                                _data = nodePk.References[involvingRelationships[0]];
                            }
                        }
                    }
                }
            }
        }

        public CSQLDataColumn(CSQLColumn column, CAttribute attribute, String instanceID)
        {
            _column = column;
            _data = column.Default;
            if (attribute != null)
            {
                if (attribute.Instances.ContainsKey(instanceID))
                {
                    // A non-empty value is formatted through CConstantValue for the attribute's
                    // data type, falling back to the raw text if that throws.
                    if (!String.IsNullOrEmpty(attribute.Instances[instanceID]))
                    {
                        try
                        {
                            _data = new CConstantValue(attribute.DataType.Value).WriteData(attribute.Instances[instanceID]);
                        }
                        catch (Exception)
                        {
                            _data = attribute.Instances[instanceID];
                        }
                    }
                    else
                    {
                        // A value that is present but null or empty replaces the default as it is.
                        _data = attribute.Instances[instanceID];
                    }
                }
            }
        }
    }
}
