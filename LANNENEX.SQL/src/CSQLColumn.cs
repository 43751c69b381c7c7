using System;
using LANNENEX.Engine;

namespace LANNENEX.SQL
{
	/// <summary>KLasse die eine Kolonne mit all ihren SQL-Eigenschaften verwaltet.</summary>
	public class CSQLColumn
	{
		#region private
		private string _state = string.Empty; // c = create, d = delete, n = nothing
		private string _name = string.Empty;
		private string  _type = string.Empty; // u = user-defined data, id = entity-id, r = relation-fk, p = specialization-fk
		private string _dataType = string.Empty; // int, decimal, datetime, ...
		private int? _dataSize = null;
		private int? _dataScale = null;
		private string _specifiers = string.Empty; // identity(1,1) primary key clustered, ...
		private bool _nullable = true; // kolonne kann null werden?
		private CModel _model;
		private CSQLTable _table;
		private bool _unique;
		private string _default;
		private string _constraint;
		private string _extTable;
		private string _extColumn;
		private CSQLTable _target;
		private CRelation _relation;
		#endregion // private

		#region public
		/// <summary> Das LANNENEX-Modell, in dem die Kolonne instanzialisiert wird.</summary>
		public CModel Model
		{
			get {return _model;}
		}
		
		/// <summary> Der SQL-Name der Tabelle, in der die Kolonne instanzialisiert wird.</summary>
		public CSQLTable Table
		{
			get{return _table;}
		}

		/// <summary> Der Name der Ziel-Tabelle des Fremdschlüssels (falls Kolonne Fremdschlüssel repräsentiert).</summary>
		public string TargetName
		{
			get{return (_target != null) ? _target.Name : string.Empty;}
		}
	
		/// <summary> Liefert die Tabelle, auf die diese Kolonne als Fremdschlüssel verweist.</summary>
		public CSQLTable Target
		{
			get {return _target;}
			set {_target = value;}
		}

		/// <summary>Der Status der Kolonne. Zulässige Werte sind: c = create, d = delete, n = nothing</summary>
		public string State{ get{return _state;} set{_state = value;} }
		public bool Deleted{ get{return State.CompareTo("d") == 0;} }

		/// <summary> Der Name der Kolonne. Ohne Präfix</summary>
		public string Name{ get{return _name;} set{_name = value;} }

		/// <summary> Der Typ der Kolonne. Benutzerdaten, Entity-ID, Relation-FK, Spec-FK u.s.w. </summary>
		public string Type{ get{return _type;} set{_type = value;} }

		/// <summary> SQL-Datentyp dieser Kolonne (z.B. 'nvarchar', 'date', 'int' u.s.w.)</summary>
		public string DataType{ get{return _dataType;} set{_dataType = value;} }

		/// <summary> Die Grösse der Daten (sofern zulässig!)</summary>
		public int? DataSize{ get {return _dataSize;} set{_dataSize = value;} }

		/// <summary>Liefert die Anzahl Stellen hinter dem Komma (nur bei Datentyp 'decimal' von Bedeutung).</summary>
		public int? DataScale{ get{return _dataScale;} set{_dataScale = value;} }

		/// <summary>SQL-Anweisungen die nach dem Typ angehängt werden. z.B. 'identity(1,1) primary key clustered'</summary>
		public string Specifiers{ get{return _specifiers;} set{_specifiers = value;} }

		/// <summary>Mittels diesem Flag kann bestimmt werden, ob NULL-Werte erlaubt sind oder nicht.</summary>
		public bool Nullable{ get{return _nullable;} set{_nullable = value;} }
  
		/// <summary> Definiert ob der wert ein einzigartiger wert ist.</summary>
		public bool Unqiue
		{
			get {return _unique;}
			set {_unique = value;}
		}
  
		/// <summary> Der Export Standard wert</summary>
		public string Default
		{
			get {return _default;}
			set {_default = value;}
		}
  
		/// <summary> Der exportierte Constraint für den Wert</summary>
		public string Constraint
		{
			get {return _constraint;}
			set {_constraint = value;}
		}
  
		/// <summary> Die externe Tabelle, wenn der externe Attribut ein fremder Schlüssel ist</summary>
		public string ExtTable
		{
			get {return _extTable;}
			set {_extTable = value;}
		}
  
		/// <summary> Die externe Kolonne, wenn der externe attribut ein fremder schlüssel ist</summary>
		public string ExtColumn
		{
			get {return _extColumn;}
			set {_extColumn = value;}
		}

		public CRelation Relation
		{
			get{return _relation;}
		}
		
		public override string ToString()
		{
			return Name;
		}
		#endregion // public

		#region calculated properties
		public bool IsFK
		{
			get
			{
				return _type.CompareTo("r") == 0 || _type.CompareTo("p") == 0;
			}
		}

		public bool IsData
		{
			get
			{
				return _type.CompareTo("u") == 0;
			}
		}

		public bool IsID
		{
			get
			{
				return _type.CompareTo("id") == 0;
			}
		}

		public bool IsExternalRef
		{
			get
			{
				return _extTable != null && _extColumn != null;
			}
		}

		/// <summary>Prüft ob der Datentyp die Grösse spezifizieren kann.</summary>
		public bool HasDataSize
		{
			get
			{
				switch(DataType)
				{
					case "nvarchar":
						return (DataSize != null);
					case "decimal":
						return DataSize != null;
					default:
						return false;
				}
			}
		}

		/// <summary>Prüft ob's ein Fixkomma Datentyp ist und gab die Anzahl Stellen hinter dem Komma an.</summary>
		public bool HasDataScale
		{
			get
			{
				switch(DataType)
				{
					case "decimal":
						return DataScale != null;
					default:
						return false;
				}
			}
		}
		#endregion //dependent properties

		protected CSQLColumn()
		{
		}

		/// <summary>Konstruktor der eine ERSTELLENDE ID-Kolonne für neue Tabelle erstellt.</summary>
		public CSQLColumn(CModel model, CSQLTable table)
			: this(model, table, (CEntity)null)
		{
		}
  
		/// <summary>Konstruktor der eine ERSTELLENDE ID-Kolonne für neue Tabelle erstellt.</summary>
		public CSQLColumn(CModel model, CSQLTable table, CEntity entity)
		{
			_model = model;
			_table = table;

			_state = "c";
			_type = "id";
			// The entity argument is not used; every ID column is an int identity primary key with
			// no name set here.
			_dataType = CSQLTypeConverter.EDataTypeToSQLType(_model, EDataType.dtID);
			_specifiers = "identity(1,1) primary key clustered";
			_nullable = false;
		}
 
		/// <summary>Konstruktor der eine ERSTELLENDE Benutzerkolonne für neue Tabelle erstellt (Besitzer-Attribut).</summary>
		public CSQLColumn(CModel model, CSQLTable table, CAttribute attribute)
		{
			_model = model;
			_table = table;

			_state = "c";
			_type = "u";
			_name = attribute.Name;
			_dataType = CSQLTypeConverter.EDataTypeToSQLType(model, attribute.DataType);
			_dataSize = attribute.DataSize;
			// The scale is taken only when a size is set, so a decimal without size never carries
			// a scale.
			_dataScale = _dataSize == null ? null : attribute.Size.Scale;
			_specifiers = string.Empty;
			// Null or false MustExist both leave the column nullable; only an explicit true makes
			// it NOT NULL.
			_nullable = !(attribute.MustExist != null && attribute.MustExist.Value);
			_unique = attribute.MustBeUnique != null ? attribute.MustBeUnique.GetValueOrDefault() : false;
			_default = attribute.DefaultValue;
			_constraint = attribute.CheckConstraint;
			// A foreign-key attribute makes the column an external reference through ExtTable and
			// ExtColumn, which IsExternalRef checks.
			if(attribute.FkAttribute != null)
			{
				ExtTable = attribute.FkAttribute.PkTable;
				ExtColumn = attribute.FkAttribute.PkColumn;
			}
		}
  
		/// <summary>Konstruktor der eine ERSTELLENDE FK-Kolonne für neue Tabelle erstellt (assoziierte Kolonne als Fremdschlüssel) (Beziehung).</summary>
		public CSQLColumn(CModel model, CSQLTable table, CRelation fkRelation)
		{
			_state = string.Empty;
			_name = string.Empty;
			_type = string.Empty;
			_dataType = string.Empty;
			_dataSize = null;
			_dataScale = null;
			_specifiers = string.Empty;
			_nullable = true;

			_model = model;
			_table = table;
			
			// The relation must place its foreign key in this table, otherwise the constructor
			// throws before any field beyond the defaults is set.
			CNode fkNode = CSQLForeignKey.GetNodeImplementingFK(fkRelation);
			if(fkNode.EntityName.CompareTo(table.Name) != 0)
				throw new CSQLException(GetType().Name + ": relation '" + fkRelation.Name + "' has no foreign key in table '" + _table.Name + "'!");
			
			CNode nodePk = CSQLForeignKey.GetOtherNode(fkRelation, fkNode);
			CEntity pkEntity = model.Snapshot.Entities.Find(new CModelFinder(nodePk.EntityName).FindEntity);
			
			if(pkEntity == null)
				throw new CSQLException(GetType().Name + ": entity '" + nodePk.EntityName + "' referred to by relation '" + fkRelation.Name + "' not found!");

			// The target table is built with the same code generator so its ID data type can be
			// copied; an FK column always matches the referenced primary key type.
			_target = new CSQLTable(_table.Code, model, pkEntity);
			_state = "c";
			_type = "r";
			// The column is named after the node on the primary-key side, not after the relation.
			_name = nodePk.Name;
			_dataType = _target.GetID().DataType;
			_nullable = CSQLForeignKey.FKIsNullable(fkNode, nodePk);
			_unique = CSQLForeignKey.FKIsUnqiue(fkNode, nodePk);
			_relation = fkRelation;
		}
  
		/// <summary>Konstruktor der eine ERSTELLENDE FK-Kolonne für neue Tabelle erstellt (als assoziierte Tabelle) (Beziehung).</summary>
		public CSQLColumn(CModel model, CSQLTable table, CRelation relation, CNode node)
		{
			_state = string.Empty;
			_name = string.Empty;
			_type = string.Empty;
			_dataType = string.Empty;
			_dataSize = null;
			_dataScale = null;
			_specifiers = string.Empty;
			_nullable = true;
			
			_model = model;
			_table = table;

			// This overload is for relations stored as their own table; the node names the entity
			// this column points to.
			if(!CSQLForeignKey.RelationImplementsTable(relation))
				throw new CSQLException(GetType().Name + ": relation '" + relation.Name + "' is not implemented as a table!");

			CEntity pkEntity = model.Snapshot.Entities.Find(new CModelFinder(node.EntityName).FindEntity);
			if(pkEntity == null)
				throw new CSQLException(GetType().Name + ": entity '" + node.EntityName + "' referred to by relation '" + relation.Name + "' not found!");

			_target = new CSQLTable(_table.Code, model, pkEntity);
			_state = "c";
			_type = "r";
			_name = node.Name;
			_dataType = _target.GetID().DataType;
			// Nullability and uniqueness are judged from the opposite node toward this node, the
			// same order the single-FK constructor uses with fkNode and nodePk.
			_nullable = CSQLForeignKey.FKIsNullable(CSQLForeignKey.GetOtherNode(relation, node), node);
			_unique = CSQLForeignKey.FKIsUnqiue(CSQLForeignKey.GetOtherNode(relation, node), node);
			_relation = relation;
		}

		/// <summary>Konstruktor der eine ERSTELLENDE FK-Kolonne für neue Tabelle erstellt (Spezialisierung)</summary>
		public CSQLColumn(CModel model, CSQLTable table, CSpecialization specialization)
		{
			_state = string.Empty;
			_name = string.Empty;
			_type = string.Empty;
			_dataType = string.Empty;
			_dataSize = null;
			_dataScale = null;
			_specifiers = string.Empty;
			_nullable = true;

			_model = model;
			_table = table;

			// Only the sub-entity table holds the parent reference, so any other table is
			// rejected.
			if(specialization.SubEntity.CompareTo(_table.Name) != 0)
				throw new CSQLException(GetType().Name + ": specialization '" + specialization.Name + "' has no foreign key in table '" + _table.Name + "'!");

			CEntity pkEntity = model.Snapshot.Entities.Find(new CModelFinder(specialization.SuperEntity).FindEntity);

			if(pkEntity == null)
				throw new CSQLException(GetType().Name + ": entity '" + specialization.SuperEntity + "' referred to by specialization '" + specialization.Name + "' not found!");

			_target = new CSQLTable(_table.Code, model, pkEntity);
			_state = "c";
			_type = "p";
			_name = specialization.SuperEntity;
			_dataType = _target.GetID().DataType;
			// A specialization row always needs its parent, so the reference is NOT NULL and not
			// unique.
			_nullable = false;
			_unique = false;
		}
  
		/// <summary>
		/// Target is rebuilt as a new CSQLTable while Relation keeps the same reference, which
		/// operator == compares by identity.
		/// </summary>
		public CSQLColumn(CSQLTable table, CSQLColumn copyFrom)
		{
			_model = copyFrom.Model;
			_table = table;
			if(copyFrom.Target != null)
				_target = new CSQLTable(copyFrom.Target);

			_state = copyFrom.State;
			_name = copyFrom.Name;
			_type = copyFrom.Type;
			_dataType = copyFrom.DataType;
			_dataSize = copyFrom.DataSize;
			_dataScale = copyFrom.DataScale;
			_specifiers = copyFrom.Specifiers;
			_nullable = copyFrom.Nullable;
			_unique = copyFrom.Unqiue;
			_default = copyFrom.Default;
			_constraint = copyFrom.Constraint;
			_extTable = copyFrom.ExtTable;
			_extColumn = copyFrom.ExtColumn;
			_relation = copyFrom.Relation;
		}

		/// <summary>
		/// Two nulls are equal, one null is unequal; otherwise all persisted properties must match.
		/// </summary>
		public static bool operator ==(CSQLColumn left, CSQLColumn right)
		{
			if((object)left == null || (object)right == null)
			{
				if((object)left != null || (object)right != null)
					return false;
				else
					return true;
			}

			if(left.Table.Name.CompareTo(right.Table.Name) == 0 &&
				left.TargetName.CompareTo(right.TargetName) == 0 &&
				left.State.CompareTo(right.State) == 0 &&
				left.Name.CompareTo(right.Name) == 0 &&
				left.Type.CompareTo(right.Type) == 0 &&
				left.DataType.CompareTo(right.DataType) == 0 &&
				(left.DataSize != null ? left.DataSize.GetValueOrDefault() : 0) == (right.DataSize != null ? right.DataSize.GetValueOrDefault() : 0) &&
				(left.DataScale != null ? left.DataScale.GetValueOrDefault() : 0) == (right.DataScale != null ? right.DataScale.GetValueOrDefault() : 0) &&
				left.Specifiers.CompareTo(right.Specifiers) == 0 &&
				left.Nullable == right.Nullable &&
				left.Unqiue == right.Unqiue &&
				(left.Default != null && right.Default != null ? left.Default.CompareTo(right.Default) == 0 : left.Default == null && right.Default == null) &&
				(left.Constraint != null && right.Constraint != null ? left.Constraint.CompareTo(right.Constraint) == 0 : left.Constraint == null && right.Constraint == null) &&
				(left.ExtTable != null && right.ExtTable != null ? left.ExtTable.CompareTo(right.ExtTable) == 0 : left.ExtTable == null && right.ExtTable == null) &&
				(left.ExtColumn != null && right.ExtColumn != null ? left.ExtColumn.CompareTo(right.ExtColumn) == 0 : left.ExtColumn == null && right.ExtColumn == null) &&
				(object)left.Relation == (object)right.Relation)
			{
				return true;
			}
			else
				return false;
		}

		public static bool operator !=(CSQLColumn left, CSQLColumn right)
		{
			return !(left == right);
		}

		/// <summary>
		/// Equals and GetHashCode keep reference semantics and do not follow operator ==, so
		/// collections using Equals treat equal-looking columns as different.
		/// </summary>
		public override bool Equals(object obj)
		{
			return base.Equals (obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode ();
		}

		/// <summary>Macht einen SQL Komform Namen aus dem Entitiynamen.</summary>
		public string MakeName()
		{
			// The state takes part in the generated name, so the same column may get a different
			// name while it is being created or deleted.
			return Model.Naming.DbNaming.ColumnName(_state, _type, _name);
		}

		/// <summary>Macht einen SQL Komform Namen aus dem übergenenem Namen.</summary>
		public string MakeName(string name)
		{
			return Model.Naming.DbNaming.ColumnName(_state, _type, name);
		}

		/// <summary>Macht einen SQL Komform Namen aus dem übergenenem Namen.</summary>
		public string MakeName(string name, string state)
		{
			return Model.Naming.DbNaming.ColumnName(state, _type, name);
		}

		/// <summary>
		/// Only an FK column whose name equals its target table name is renamed with the target;
		/// e.g. a column "Customer" pointing at table "Customer" becomes "Client" when the table is
		/// renamed to "Client".
		/// </summary>
		public string NewName(string targetName, string newTargetName)
		{
			if(IsFK && TargetName.CompareTo(targetName) == 0 && Name.CompareTo(TargetName) == 0)
				return newTargetName;

			return Name;
		}
	}

	/// <summary>Findklasse für die Suche von Kolonnen.</summary>
	public class CSQLColumnFinder
	{
		string _byType = string.Empty;
		string _byName = string.Empty;
		
		public CSQLColumnFinder()
		{
		}
		
		public CSQLColumnFinder(string byName)
		{
			_byName = byName;
		}
		
		public CSQLColumnFinder(CSQLColumn column)
		{
			_byName = column.Name;
			_byType = column.Type;
		}

		/// <summary> Prüft ob's die gesuchte Kolonne ist.</summary>
		public bool Find(CSQLColumn col)
		{
			// An empty type matches columns of any type.
			return col.Name.CompareTo(_byName) == 0 && (_byType == string.Empty || col.Type.CompareTo(_byType) == 0);
		}
		
		/// <summary> Prüft ob's die gesuchte Kolonne ist.</summary>
		public bool FindNoCase(CSQLColumn col)
		{
			return col.Name.ToLower().CompareTo(_byName.ToLower()) == 0 && (_byType == string.Empty || col.Type.CompareTo(_byType) == 0);
		}
		
		/// <summary> Prüft ob's die gesuchte Kolonne ist.</summary>
		public bool FindParent(CSQLColumn col)
		{
			// Only specialization parent columns ("p") match, by exact name.
			if(col.Type.CompareTo("p") != 0)
				return false;
			
			return col.Name.CompareTo(_byName) == 0;
		}
		
		/// <summary> Prüft ob's die gesuchte Kolonne ist.</summary>
		public bool FindParentNoCase(CSQLColumn col)
		{
			if(col.Type.CompareTo("p") != 0)
				return false;
			
			return col.Name.ToLower().CompareTo(_byName.ToLower()) == 0;
		}
		
		/// <summary> Prüft ob's die gesuchte Kolonne ist.</summary>
		public bool FindFK(CSQLColumn col)
		{
			// Only relation FK columns ("r") match, by exact name.
			if(col.Type.CompareTo("r") != 0)
				return false;
			
			return col.Name.CompareTo(_byName) == 0;
		}
		
		/// <summary> Prüft ob's die gesuchte Kolonne ist.</summary>
		public bool FindFKNoCase(CSQLColumn col)
		{
			if(col.Type.CompareTo("r") != 0)
				return false;
			
			return col.Name.ToLower().CompareTo(_byName.ToLower()) == 0;
		}
		
		/// <summary>
		/// Matches the first ID column regardless of the name given.
		/// </summary>
		public bool FindID(CSQLColumn col)
		{
			return col.Type.CompareTo("id") == 0;
		}
		

	}
}
