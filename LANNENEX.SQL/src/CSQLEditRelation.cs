/*
 * Produces the DDL that moves a relation from its current implementation to its edited one. The
 * constructor loads the current implementation into this object, either as the relation's own
 * table or as the table of the entity holding the foreign key, with _fkColumn set. It builds
 * _changedRelation the same way from the edited relation. GetSQL then asks WhatsChanged whether
 * the two have the same name, type and column targets. If so, only foreign key column renames,
 * nullability changes and an auto-name table rename are emitted; otherwise the old implementation
 * is dropped and the new one created.
 */
using System;
using LANNENEX.Engine;

namespace LANNENEX.SQL
{
	/// <summary>
	/// Summary description for CSQLEditRelation.
	/// </summary>
	public class CSQLEditRelation : CSQLDDL
	{
		/// <summary>
		/// Outcome of comparing the current and edited implementations; GetSQL turns each value
		/// into a different script and treats any other value as Nothing.
		/// </summary>
		private enum EWhatsChanged
		{
			Nothing,
			Redo,
			JustDetails
		}

		private CEditRelation _editRelation;
		/// <summary>
		/// Foreign key column of the current implementation; it stays null when the relation
		/// currently has its own table, and DeleteRelation uses that to choose between dropping a
		/// column and dropping a table.
		/// </summary>
		private CSQLColumn _fkColumn = null;

		/// <summary>
		/// Edited implementation built by the constructor; it is compared against this object and
		/// supplies the new columns and objects.
		/// </summary>
		private CSQLDDL _changedRelation;
		/// <summary>
		/// Foreign key column in the edited implementation; null means NewRelation creates a whole
		/// table instead of adding a column.
		/// </summary>
		private CSQLColumn _changedFkColumn = null;
		/// <summary>
		/// Set only when an auto-named relation table is given a relation name that no longer
		/// matches its suggestion; UpdateNodeDetails renames the table to this value.
		/// </summary>
		private string _newRelationTableName = null;
		
		/// <summary>
		/// GetSQL
		/// </summary>
		/// <returns></returns>
		public override string GetSQL()
		{
			string sql = string.Empty;

			switch(WhatsChanged())
			{
				case EWhatsChanged.Redo:
				{
					// Dropping comes first, so the script removes the old table or column before
					// adding its replacement, which may carry the same name.
					sql += DeleteRelation();
					sql += NewRelation();
					break;
				}
				case EWhatsChanged.JustDetails:
				{
					sql += UpdateNodeDetails();
					break;
				}
				default:
				case EWhatsChanged.Nothing:
				{
					sql += Code.Comment("DATABASE MODEL REQUIRES NO CHANGES!");
					break;
				}
			}

			return sql;
		}
		
		/// <summary>
		/// WhatsChanged
		/// </summary>
		/// <returns></returns>
		private EWhatsChanged WhatsChanged()
		{
			// This is a reference comparison: Nothing is returned only when _changedRelation is
			// this very object, not when its contents match.
			if (this == _changedRelation)
			{
				return EWhatsChanged.Nothing;
			}

			if (HasEqualImplementation(this, _changedRelation))
			{
				return EWhatsChanged.JustDetails;
			}

			return EWhatsChanged.Redo;
		}
		
		/// <summary>
		/// HasEqualImplementation
		/// </summary>
		/// <param name="t1"></param>
		/// <param name="t2"></param>
		/// <returns></returns>
		private static bool HasEqualImplementation(CSQLTable t1, CSQLTable t2)
		{
			// Tables match only when name and type compare equal and each column, position by
			// position, has the same TargetName; for example, columns targeting (A, B) versus (B,
			// A) differ and force a Redo.
			if (t1.Name.CompareTo(t2.Name) != 0)
			{
				return false;
			}

			if (t1.Type.CompareTo(t2.Type) != 0)
			{
				return false;
			}

			if(t1.Columns.Count != t2.Columns.Count)
			{
				return false;
			}

			for(int i=0; i < t1.Columns.Count; i++)
			{
				if (t1.Columns[i].TargetName != t2.Columns[i].TargetName)
				{
					return false;
				}
			}

			return true;
		}
		
		/// <summary>
		/// DeleteRelation
		/// </summary>
		/// <returns></returns>
		private string DeleteRelation()
		{
			string sql = string.Empty;

			// When the relation lives as an FK column, its objects and then the column are
			// dropped; otherwise, only when IsFK holds, all objects and then the table go; if
			// neither holds, nothing is emitted.
			if (_fkColumn != null)
			{
				sql += DropColumnObjects(_fkColumn);
				sql += Code.DropColumn(_fkColumn);
			}
			else if(IsFK)
			{
				sql += DropAllObjects();
				sql += Code.DropTable(this);
			}

			return sql;
		}
		
		/// <summary>
		/// NewRelation
		/// </summary>
		/// <returns></returns>
		private string NewRelation()
		{
			string sql = string.Empty;

			// Mirrors DeleteRelation for the edited implementation: without an FK column the whole
			// table is created with all its objects, else the column is added and its objects are
			// then created on _changedRelation.
			if (_changedFkColumn == null)
			{
				sql += Code.CreateTable(_changedRelation);
				sql += _changedRelation.CreateAllObjects();
			}
			else
			{
				sql += Code.AddColumn(_changedFkColumn);
				sql += _changedRelation.CreateColumnObjects(_changedFkColumn);
			}

			return sql;
		}
		
		/// <summary>
		/// UpdateNodeDetails
		/// </summary>
		/// <returns></returns>
		private string UpdateNodeDetails()
		{
			string sql = string.Empty;

			// Pairing old and new columns by index is valid because WhatsChanged returns
			// JustDetails only after HasEqualImplementation confirmed equal counts and matching
			// targets at each position.
			for(int i=0; i < Columns.Count; i++)
			{
				CSQLColumn nc = _changedRelation.Columns[i];
				CSQLColumn oc = Columns[i];

				if (nc.IsFK && oc.IsFK)
				{
					if (nc.Name.CompareTo(oc.Name) != 0)
					{
						// On a rename, objects on the old column are dropped first, then the
						// column is renamed, and the objects are recreated from the new column
						// definition.
						sql += DropColumnObjects(oc);
						sql += Code.RenameColumn(oc, nc.Name, false);
						sql += _changedRelation.CreateColumnObjects(nc);
					}
					if (nc.Nullable != oc.Nullable)
					{
						sql += Code.AlterColumn(nc);
					}

					// Writes the new name back into this table's column so that later steps
					// reading this table see the renamed column.
					oc.Name = nc.Name;
				}
			}
			
			// Applies only to a relation implemented as its own table, and only when the
			// constructor detected an auto-name change.
			if (IsFK && _newRelationTableName != null)
			{
				sql += RenameTable(_newRelationTableName);
			}
			
			return sql;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		private CSQLEditRelation()
			: base()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="code"></param>
		/// <param name="model"></param>
		/// <param name="editRelation"></param>
		public CSQLEditRelation(ISQL code, CModel model, CEditRelation editRelation)
			: base(code, model)
		{
			_editRelation = editRelation;

			// Looks up the current relation in the model snapshot by the edited relation's name; a
			// missing relation throws CSQLException.
			CRelation oldRelation = Model.Snapshot.Relations.Find(new CModelFinder(editRelation.Relation.Name).FindRelation);
			if (oldRelation == null)
			{
				throw new CSQLException(GetType().Name + ": relation '" + editRelation.Relation.Name + "' not found in model!");
			}

			if (CSQLForeignKey.RelationImplementsTable(oldRelation))
			{
				InitUsingRelation(oldRelation);
			}
			else
			{
				InitUsingEntity(Model.Snapshot.Entities.Find(new CModelFinder(CSQLForeignKey.GetNodeImplementingFK(oldRelation).EntityName).FindEntity));
				// Finds the foreign key column in the entity table by the name of the node
				// implementing the primary key; a missing column throws.
				_fkColumn = Columns.Find(new CSQLColumnFinder(CSQLForeignKey.GetNodeImplementingPK(oldRelation).Name).FindFK);
				if (_fkColumn == null)
				{
					throw new CSQLException(GetType().Name + ": foreign key column '" + CSQLForeignKey.GetNodeImplementingPK(oldRelation).Name + "' not found in table '" + Name + "'!");
				}
			}

			_changedRelation = new CSQLDDL(code, Model);
			if (CSQLForeignKey.RelationImplementsTable(editRelation.Relation))
			{
				_changedRelation.InitUsingRelation(editRelation.Relation);

				// Check for autonamed table => rename
				if (oldRelation.Name == oldRelation.SuggestName() && editRelation.Relation.Name != editRelation.Relation.SuggestName())
				{
					// Example: if the old relation is named exactly as SuggestName returns and the
					// edited relation is given a different name, the table takes the edited
					// relation's suggested name.
					_newRelationTableName = editRelation.Relation.SuggestName();
				}
			}
			else
			{
				CEntity entity = Model.Snapshot.Entities.Find(new CModelFinder(CSQLForeignKey.GetNodeImplementingFK(editRelation.Relation).EntityName).FindEntity);
				_changedRelation.LoadEntity(entity);
				_changedRelation.LoadAttributes(entity.Attributes);
				_changedRelation.LoadRelations((ReplaceRelation(oldRelation.Name, editRelation.Relation)));			// remove the old relation, but remember its name
				_changedRelation.LoadSpecializations(Model.Snapshot.Specializations);
				_changedRelation.LoadIndexes(ReplaceIndexRelation(entity.Indexes, oldRelation.Name, editRelation.Relation));

				// The FK column is looked up in the edited implementation by the name of the
				// edited relation's PK-side node; if it is not found, a CSQLException is thrown.
				_changedFkColumn = _changedRelation.Columns.Find(new CSQLColumnFinder(CSQLForeignKey.GetNodeImplementingPK(editRelation.Relation).Name).FindFK);
				if (_changedFkColumn  == null)
				{
					throw new CSQLException(GetType().Name + ": foreign key column '" + CSQLForeignKey.GetNodeImplementingPK(editRelation.Relation).Name + "' not defined in future implementation of relation '" + editRelation.Relation.Name + "'!");
				}
  			}
		}
	}
}
