/*
 * Models one database table built from the model snapshot. A user table ("u") comes from an entity
 * with its ID column, attributes, foreign-key columns for the relations and specializations it
 * implements, and indexes. A relationship table ("r") has an id column and one column per relation
 * node. With loadFKTables true, the tables holding foreign keys to this one go into ReferencedBy,
 * each built with false so the nesting stops there.
 */
using System;
using System.Collections.Generic;
using LANNENEX.Engine;

namespace LANNENEX.SQL
{
    public class CSQLTable
    {
        private Boolean _loadFKTables = true;
        private ISQL _code;
        private CModel _model;
        /// <summary>
        /// _state is "t" for every loaded table; _type is "u" for entity tables and "r" for
        /// relationship tables, which IsFK and IsUserDefined test.
        /// </summary>
        private String _name = String.Empty;
        private String _state = String.Empty;
        private String _type = String.Empty;
        private List<CSQLColumn> _columns = new List<CSQLColumn>();
        private List<CSQLTable> _referencedBy = new List<CSQLTable>();
        private List<CSQLIndex> _indexes = new List<CSQLIndex>();

        protected CSQLTable() { }

        public CSQLTable(CSQLTable copyFrom)
        {
            CopyFrom(copyFrom);
        }

        /// <summary>
        /// Loads only the entity's own column, without attributes, relations or indexes, and never
        /// loads referencing tables.
        /// </summary>
        public CSQLTable(ISQL code, CModel model, CEntity entity)
        {
            _loadFKTables = false;
            _code = code;
            _model = model;
            LoadEntity(entity);
        }

        public CSQLTable(Boolean loadFKTables, ISQL code, CModel model)
        {
            _loadFKTables = loadFKTables;
            _code = code;
            _model = model;
        }

        public CSQLTable(Boolean loadFKTables, ISQL code, CModel model, CEntity entity)
        {
            _loadFKTables = loadFKTables;
            _code = code;
            _model = model;
            InitUsingEntity(entity);
        }

        public CSQLTable(Boolean loadFKTables, ISQL code, CModel model, String entityName)
        {
            _loadFKTables = loadFKTables;
            _code = code;
            _model = model;
            InitUsingEntity(_model.Snapshot.Entities.Find(new CModelFinder(entityName).FindEntity));
        }

        public CSQLTable(Boolean loadFKTables, ISQL code, CModel model, CRelation relation)
        {
            _loadFKTables = loadFKTables;
            _code = code;
            _model = model;
            // A relation kept as its own table becomes a relationship table; otherwise the table
            // is the entity whose node carries the foreign key.
            if (CSQLForeignKey.RelationImplementsTable(relation))
            {
                InitUsingRelation(relation);
            }
            else
            {
                InitUsingEntity(_model.Snapshot.Entities.Find(new CModelFinder(CSQLForeignKey.GetNodeImplementingFK(relation).EntityName).FindEntity));
            }
        }

        public CSQLTable(Boolean loadFKTables, ISQL code, CModel model, CSpecialization specialization)
        {
            _loadFKTables = loadFKTables;
            _code = code;
            _model = model;
            // A specialization is represented by its sub entity's table.
            InitUsingEntity(_model.Snapshot.Entities.Find(new CModelFinder(specialization.SubEntity).FindEntity));
        }

        public void InitUsingEntity(CEntity entity)
        {
            // LoadEntity must run first: LoadAttributes calls GetID, which throws when no ID
            // column has been loaded yet.
            LoadEntity(entity);
            LoadAttributes(entity.Attributes);
            LoadRelations(_model.Snapshot.Relations);
            LoadSpecializations(_model.Snapshot.Specializations);
            LoadIndexes(entity.Indexes);
        }

        public void InitUsingRelation(CRelation relation)
        {
            _state = "t";
            _type = "r";
            _name = relation.Name;
            // Column order is fixed as id, Node1, Node2, and NewTableName reads Columns[1] and
            // Columns[2] by position.
            _columns.Add(new CSQLColumn(_model, this)); //id column
            _columns.Add(new CSQLColumn(_model, this, relation, relation.Node1));
            _columns.Add(new CSQLColumn(_model, this, relation, relation.Node2));
        }

        public void LoadEntity(CEntity entity)
        {
            _state = "t";
            _type = "u";
            _name = entity.Name;
            _columns.Add(new CSQLColumn(_model, this, entity));
        }

        public void LoadRelations(List<CRelation> relationList)
        {
            foreach (CRelation relation in relationList)
            {
                if (!relation.Deleted)
                {
                    if (CSQLForeignKey.TableShouldImplementRelation(Name, relation))
                    {
                        // When this table implements the relation, the relation becomes a
                        // foreign-key column here; otherwise it may add a referencing table.
                        _columns.Add(new CSQLColumn(_model, this, relation));
                    }
                    else if (LoadFKTables)
                    {
                        if (CSQLForeignKey.InvolvesTable(this, relation))
                        {
                            // The referencing table is either a relationship table named after the
                            // relation or the entity table whose node carries the foreign key. It
                            // is added only once.
                            if (_referencedBy.Find(new CSQLTableFinder("t", CSQLForeignKey.RelationImplementsTable(relation) ? "r" : "u", CSQLForeignKey.RelationImplementsTable(relation) ? relation.Name : CSQLForeignKey.GetNodeImplementingFK(relation).EntityName).Find) == null)
                            {
                                _referencedBy.Add(new CSQLTable(false, _code, _model, relation));
                            }
                        }
                    }
                }
            }
        }

        public void LoadAttributes(List<CAttribute> attributeList)
        {
            foreach (CAttribute attribute in attributeList)
            {
                // The attribute sharing the ID column's name is skipped, since that column is
                // already present.
                if (!attribute.Deleted && GetID().Name != attribute.Name) _columns.Add(new CSQLColumn(_model, this, attribute));
            }
        }

        public void LoadSpecializations(List<CSpecialization> specializationList)
        {
            foreach (CSpecialization specialization in specializationList)
            {
                if (!specialization.Deleted)
                {
                    if (specialization.SubEntity.CompareTo(_name) == 0)
                    {
                        // A sub entity gets a column for its super entity. A super entity loading
                        // FK tables gets the sub entity's table in ReferencedBy, deduplicated by
                        // the specialization's name.
                        _columns.Add(new CSQLColumn(_model, this, specialization));
                    }
                    else if (LoadFKTables && specialization.SuperEntity.CompareTo(_name) == 0 && _referencedBy.Find(new CSQLTableFinder("t", "u", specialization.Name).Find) == null)
                    {
                        _referencedBy.Add(new CSQLTable(false, _code, _model, specialization));
                    }
                }
            }
        }

        public void LoadIndexes(List<CIndex> indexList)
        {
            foreach (CIndex index in indexList)
            {
                if (!index.Deleted)
                {
                    _indexes.Add(new CSQLIndex(_model, this, index));
                }
            }
        }

        public Boolean LoadFKTables { get { return _loadFKTables; } }
        public ISQL Code { get { return _code; } }
        public CModel Model { get { return _model; } }
        public String Name { get { return _name; } set { _name = value; } }
        public String State { get { return _state; } set { _state = value; } }
        public String Type { get { return _type; } set { _type = value; } }
        public List<CSQLColumn> Columns { get { return _columns; } set { _columns = value; } }
        public List<CSQLTable> ReferencedBy { get { return _referencedBy; } set { _referencedBy = value; } }
        public List<CSQLIndex> Indexes { get { return _indexes; } set { _indexes = value; } }

        public override String ToString()
        {
            return Name;
        }

        public Boolean IsFK
        {
            get
            {
                return _type.CompareTo("r") == 0;
            }
        }

        public Boolean IsUserDefined
        {
            get
            {
                return _type.CompareTo("u") == 0;
            }
        }

        /// <summary>
        /// Returns the first column flagged IsID; a table without one throws, naming the table
        /// through MakeName.
        /// </summary>
        public CSQLColumn GetID()
        {
            foreach (CSQLColumn column in _columns)
            {
                if (column.IsID) return column;
            }
            throw new CSQLException(GetType().Name + ": no ID column available in table '" + MakeName() + "'!");
        }

        /// <summary>
        /// Full database name built from state, model prefix, type and name; the overloads swap in
        /// a different name, state or type.
        /// </summary>
        public String MakeName()
        {
            return Model.Naming.DbNaming.TableName(_state, _model.ModelInfo.Prefix, _type, _name);
        }

        public String MakeName(String name, String state)
        {
            return Model.Naming.DbNaming.TableName(state, _model.ModelInfo.Prefix, _type, name);
        }

        public String MakeName(String name, String state, String type)
        {
            return Model.Naming.DbNaming.TableName(state, _model.ModelInfo.Prefix, type, name);
        }

        /// <summary>
        /// Gives this table's name after table targetName is renamed to newTargetName. A
        /// relationship table changes only when its name is its two FK column names joined and the
        /// matching columns are named after their targets. For example, OrderProduct with columns
        /// Order and Product gives SaleProduct when Order becomes Sale, and OrderOrder gives
        /// SaleSale. Any other case returns Name unchanged.
        /// </summary>
        public String NewTableName(String targetName, String newTargetName)
        {
            /* support old naming convention */
            if (Type.CompareTo("r") == 0)
            {
                // With fewer than three columns, Columns[1] and Columns[2] below would not exist,
                // so it throws first.
                if (Columns.Count < 3) throw new CSQLException(GetType().Name + ": relationship table '" + Name + "' has too few columns!");
                if (Name.CompareTo(Columns[1].Name + Columns[2].Name) == 0)
                {
                    if (Columns[1].TargetName.CompareTo(targetName) == 0 && Columns[1].Name.CompareTo(Columns[1].TargetName) == 0 &&
                        Columns[2].TargetName.CompareTo(targetName) == 0 && Columns[2].Name.CompareTo(Columns[2].TargetName) == 0)
                    {
                        return newTargetName + newTargetName;
                    }
                    else if (Columns[1].TargetName.CompareTo(targetName) == 0 && Columns[1].Name.CompareTo(Columns[1].TargetName) == 0)
                    {
                        return newTargetName + Columns[2].Name;
                    }
                    else if (Columns[2].TargetName.CompareTo(targetName) == 0 && Columns[2].Name.CompareTo(Columns[2].TargetName) == 0)
                    {
                        return Columns[1].Name + newTargetName;
                    }
                }
            }
            else
            {
                if (Name.CompareTo(targetName) == 0)
                {
                    return newTargetName;
                }
            }
            return Name;
        }

        /// <summary>
        /// Copies deeply: columns and indexes are recreated bound to this table, and each
        /// referencing table is copied recursively. Items are appended, so calling it on a
        /// populated table adds to what is already there.
        /// </summary>
        public void CopyFrom(CSQLTable copyFrom)
        {
            _loadFKTables = copyFrom.LoadFKTables;
            _code = copyFrom.Code;
            _model = copyFrom.Model;
            _name = copyFrom.Name;
            _state = copyFrom.State;
            _type = copyFrom.Type;
            foreach (CSQLColumn copyFromColumn in copyFrom.Columns)
            {
                _columns.Add(new CSQLColumn(this, copyFromColumn));
            }
            foreach (CSQLTable copyFromTableInUse in copyFrom.ReferencedBy)
            {
                _referencedBy.Add(new CSQLTable(copyFromTableInUse));
            }
            foreach (CSQLIndex copyFromIndex in copyFrom.Indexes)
            {
                _indexes.Add(new CSQLIndex(this, copyFromIndex));
            }
        }

        /// <summary>
        /// Structural equality requires the same name, state and type, plus the same columns in the
        /// same order compared with the column ==. Referencing tables must also match in order,
        /// compared recursively; indexes are not compared.
        /// </summary>
        public static Boolean operator ==(CSQLTable left, CSQLTable right)
        {
            // Casting to object avoids calling this operator again for the null checks; two nulls
            // are equal, one null is not.
            Object lf = left;
            Object rt = right;
            if (lf == null || rt == null)
            {
                if (lf == null && rt == null)
                    return true;
                else
                    return false;
            }

            Boolean columnCountBothSame = left.Columns.Count == right.Columns.Count;
            Boolean referenceCountBothSame = left.ReferencedBy.Count == right.ReferencedBy.Count;

            if (columnCountBothSame)
            {
                for (int i = 0; i < left.Columns.Count; i++)
                {
                    // Once any pair differs the flag stays false; for example, three columns each
                    // with a mismatch at index 1 gives false.
                    columnCountBothSame = columnCountBothSame && left.Columns[i] == right.Columns[i];
                }
            }
            if (referenceCountBothSame)
            {
                for (int i = 0; i < left.ReferencedBy.Count; i++)
                {
                    referenceCountBothSame = referenceCountBothSame && left.ReferencedBy[i] == right.ReferencedBy[i];
                }
            }

            if (left.Name.CompareTo(right.Name) == 0 && left.State.CompareTo(right.State) == 0 && left.Type.CompareTo(right.Type) == 0)
            {
                if (columnCountBothSame)
                {
                    return referenceCountBothSame;
                }
            }

            return false;
        }

        public static Boolean operator !=(CSQLTable left, CSQLTable right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Equals and GetHashCode keep reference identity, so Equals, List.Contains and
        /// dictionaries do not use the structural test of ==.
        /// </summary>
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
