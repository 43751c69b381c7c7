/*
 * Describes one join of a view: the joined table or view, whether it is the FROM source, whether
 * it is mandatory, and Chain, an ordered list of CSQLKey entries linking the view's FROM table to
 * the joined object. Init fills Chain from a CExtendWith in pairs, a FROM-side key then a
 * join-side key, choosing the keys from a specialization or a relation in the model snapshot. A
 * join to another view reuses Init against that view's FROM table and then appends a key pair that
 * reaches the view itself. MakeName prefers the joined table over the joined view.
 */
using System;
using System.Collections.Generic;
using LANNENEX.Engine;

namespace LANNENEX.SQL
{
	/// <summary>
	/// Summary description for CSQLJoin.
	/// </summary>
	public class CSQLJoin
	{
		private CSQLView _view;
		private string _name = string.Empty;
		private bool _isFrom;
		private bool _mandatory;
		/// <summary>
		/// Keys in join order; consecutive entries pair up, for example the FROM table's ID with
		/// the joined table's FK column.
		/// </summary>
		private List<CSQLKey> _chain = new List<CSQLKey>();
		private CSQLTable _joinTable;
		private CSQLView _joinView;

		public CSQLView View { get { return _view; } }
		public string Name { get { return _name; } set { _name = value; } }
		public bool IsFrom { get { return _isFrom; } set { _isFrom = value;} }
		public bool Mandatory { get { return _mandatory; } set { _mandatory = value; } }
		public override string ToString()
		{
			return Name;
		}
		
		public List<CSQLKey> Chain { get { return _chain; } }
		public CSQLTable JoinTable { get { return _joinTable; } }
		public CSQLView JoinView { get { return _joinView; } }

		/// <summary>
		/// MakeName
		/// </summary>
		/// <returns></returns>
		public string MakeName()
		{
			if (_joinTable != null)
			{
				return _joinTable.MakeName();
			}

			if (_joinView != null)
			{
				return _joinView.MakeName();
			}

			throw new CSQLException(GetType().Name + ": Can't generated name for join '" + Name + "' in view '" + _view.Name + "' . No object joined!");
		}

		/// <summary>
		/// Constructor
		/// </summary>
		private CSQLJoin()
			: base()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="view"></param>
		/// <param name="joinTable"></param>
		/// <param name="isFrom"></param>
		/// <param name="mandatory"></param>
		public CSQLJoin(CSQLView view, CSQLTable joinTable, bool isFrom, bool mandatory)
			: base()
		{
			_view = view;
			_joinTable = joinTable;
			// This constructor leaves Chain empty and the name blank.
			_name = string.Empty;
			_isFrom = isFrom;
			_mandatory = mandatory;
		}

		/// <summary>
		/// CSQLJoin
		/// </summary>
		/// <param name="view"></param>
		/// <param name="extendWith"></param>
		/// <param name="joinTable"></param>
		/// <param name="isFrom"></param>
		/// <param name="mandatory"></param>
		public CSQLJoin(CSQLView view, CExtendWith extendWith, CSQLTable joinTable, bool isFrom, bool mandatory)
		{
			_view = view;
			_joinTable = joinTable;
			_name = extendWith.Name;
			_isFrom = isFrom;
			_mandatory = mandatory;

			Init(extendWith, _joinTable);
		}
		
		/// <summary>
		/// CSQLJoin
		/// </summary>
		/// <param name="view"></param>
		/// <param name="extendWith"></param>
		/// <param name="joinView"></param>
		/// <param name="isFrom"></param>
		/// <param name="mandatory"></param>
		public CSQLJoin(CSQLView view, CExtendWith extendWith, CSQLView joinView, bool isFrom, bool mandatory)
		{
			_view = view;
			_joinView = joinView;
			_name = extendWith.Name;
			_isFrom = isFrom;
			_mandatory = mandatory;

			// The chain is first built as if joining the joined view's FROM table, then extended
			// with that table's ID and the view's ID, so the view is reached through its own FROM
			// table.
			Init(extendWith, _joinView.From.JoinTable);

			_chain.Add(new CSQLKey(_joinView.FromTable, _joinView.FromTable.GetID()));
			_chain.Add(new CSQLKey(_joinView, _joinView.GetID()));
		}

		/// <summary>
		/// Init
		/// </summary>
		/// <param name="extendWith"></param>
		/// <param name="joinTable"></param>
		private void Init(CExtendWith extendWith, CSQLTable joinTable)
		{
			if (extendWith.SpecializationName != null)
			{
				CSpecialization specialization = _view.Model.Snapshot.Specializations.Find(new CModelFinder(extendWith.SpecializationName).FindSpecialization);

				// The side that is the sub-entity carries the parent column named after the
				// super-entity, and the other side is matched on its ID column; if neither the
				// joined table nor the FROM table is the sub-entity, no keys are added.
				if (specialization.SubEntity.CompareTo(joinTable.Name) == 0)
				{
					_chain.Add(new CSQLKey(_view.FromTable, _view.FromTable.Columns.Find(new CSQLColumnFinder(string.Empty).FindID)));
					_chain.Add(new CSQLKey(joinTable, joinTable.Columns.Find(new CSQLColumnFinder(specialization.SuperEntity).FindParent)));
				}
				else if (specialization.SubEntity.CompareTo(_view.FromTable.Name) == 0)
				{
					_chain.Add(new CSQLKey(_view.FromTable, _view.FromTable.Columns.Find(new CSQLColumnFinder(specialization.SuperEntity).FindParent)));
					_chain.Add(new CSQLKey(joinTable, joinTable.Columns.Find(new CSQLColumnFinder(string.Empty).FindID)));
				}
			}
			else if (extendWith.RelationName != null)
			{
				CRelation relation = _view.Model.Snapshot.Relations.Find(new CModelFinder(extendWith.RelationName).FindRelation);

				// A relation with its own table yields four keys: the FROM table's ID, the
				// relation table's FK for the FROM side, its FK for the other side, and the joined
				// table's ID.
				if (CSQLForeignKey.RelationImplementsTable(relation))
				{
					_chain.Add(new CSQLKey(_view.FromTable, _view.FromTable.Columns.Find(new CSQLColumnFinder(string.Empty).FindID)));

					CSQLTable relationTable = new CSQLTable(false, _view.Code, _view.Model, relation);
					// The relation-table FK that matches the FROM table's node comes first, so the
					// chain walks from the FROM table to the relation table to the joined table.
					if (relation.Node1.EntityName.CompareTo(_view.FromTable.Name) == 0)
					{
						_chain.Add(new CSQLKey(relationTable, relationTable.Columns.Find(new CSQLColumnFinder(relation.Node1.Name).FindFK)));
						_chain.Add(new CSQLKey(relationTable, relationTable.Columns.Find(new CSQLColumnFinder(relation.Node2.Name).FindFK)));
					}
					else
					{
						_chain.Add(new CSQLKey(relationTable, relationTable.Columns.Find(new CSQLColumnFinder(relation.Node2.Name).FindFK)));
						_chain.Add(new CSQLKey(relationTable, relationTable.Columns.Find(new CSQLColumnFinder(relation.Node1.Name).FindFK)));
					}

					_chain.Add(new CSQLKey(joinTable, joinTable.Columns.Find(new CSQLColumnFinder(string.Empty).FindID)));

				}
				else
				{
					CNode fkNode = CSQLForeignKey.GetNodeImplementingFK(relation);
					CNode pkNode = CSQLForeignKey.GetOtherNode(relation, fkNode);

					// In a self-referencing relation both nodes name the same entity, so table
					// names cannot tell the sides apart; extendWith.NodeName decides which side
					// holds the FK column, which is keyed by the PK node's name.
					if (fkNode.EntityName.CompareTo(pkNode.EntityName) == 0)
					{
						// Naming the FK node means the joined table holds the FK, so the FROM
						// table's ID pairs with the join's FK column; otherwise the FROM table
						// holds the FK and pairs with the join's ID.
						if (extendWith.NodeName.CompareTo(fkNode.Name) == 0)
						{
							_chain.Add(new CSQLKey(_view.FromTable, _view.FromTable.Columns.Find(new CSQLColumnFinder(string.Empty).FindID)));
							_chain.Add(new CSQLKey(joinTable, joinTable.Columns.Find(new CSQLColumnFinder(pkNode.Name).FindFK)));
						}
						else
						{
							_chain.Add(new CSQLKey(_view.FromTable, _view.FromTable.Columns.Find(new CSQLColumnFinder(pkNode.Name).FindFK)));
							_chain.Add(new CSQLKey(joinTable, joinTable.Columns.Find(new CSQLColumnFinder(string.Empty).FindID)));
						}
					}
					else if (fkNode.EntityName.CompareTo(joinTable.Name) == 0)
					{
						_chain.Add(new CSQLKey(_view.FromTable, _view.FromTable.Columns.Find(new CSQLColumnFinder(string.Empty).FindID)));
						_chain.Add(new CSQLKey(joinTable, joinTable.Columns.Find(new CSQLColumnFinder(pkNode.Name).FindFK)));
					}
					else if (fkNode.EntityName.CompareTo(_view.FromTable.Name) == 0)
					{
						_chain.Add(new CSQLKey(_view.FromTable, _view.FromTable.Columns.Find(new CSQLColumnFinder(pkNode.Name).FindFK)));
						_chain.Add(new CSQLKey(joinTable, joinTable.Columns.Find(new CSQLColumnFinder(string.Empty).FindID)));
					}
				}
			}
		}
	}
}
