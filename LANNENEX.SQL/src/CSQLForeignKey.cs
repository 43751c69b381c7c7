using System;
using LANNENEX.Engine;

namespace LANNENEX.SQL
{
	/// <summary>
	/// Summary description for CSQLForeignKey.
	/// </summary>
	public class CSQLForeignKey
	{
		/// <summary>
		/// InvolvesTable
		/// </summary>
		/// <param name="table"></param>
		/// <param name="relation"></param>
		/// <returns></returns>
		public static bool InvolvesTable(CSQLTable table, CRelation relation)
		{
			if(table.Name.CompareTo(relation.Node1.EntityName) == 0 || table.Name.CompareTo(relation.Node2.EntityName) == 0)
			{
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// InvolvesTable
		/// </summary>
		/// <param name="table"></param>
		/// <param name="specialization"></param>
		/// <returns></returns>
		public static bool InvolvesTable(CSQLTable table, CSpecialization specialization)
		{
			if(table.Name.CompareTo(specialization.SubEntity) != 0 && table.Name.CompareTo(specialization.SuperEntity) != 0)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// NodeImplementsFK
		/// </summary>
		/// <param name="node"></param>
		/// <param name="otherNode"></param>
		/// <returns></returns>
		public static bool NodeImplementsFK(CNode node, CNode otherNode)
		{
			// A ONE side holds the key only against a MANY side. An optional side (MCN or MCY)
			// holds it against ONE or MANY.
			if (node.Cardinality == ECardinality.zeroOrOne)
			{
				return (otherNode.Cardinality == ECardinality.one);
			}

			return (node.Cardinality == ECardinality.oneToMany || node.Cardinality == ECardinality.zeroToMany) && (otherNode.Cardinality == ECardinality.one || otherNode.Cardinality == ECardinality.zeroOrOne);
		}

		/// <summary>
		/// RelationImplementsTable
		/// </summary>
		/// <param name="relation"></param>
		/// <returns></returns>
		public static bool RelationImplementsTable(CRelation relation)
		{
			// Equal cardinalities on both ends, or optional on both ends, need a separate relation
			// table instead of a foreign key column.
			return relation.Node1.Cardinality == relation.Node2.Cardinality || (relation.Node1.Cardinality == ECardinality.oneToMany || relation.Node1.Cardinality == ECardinality.zeroToMany) && (relation.Node2.Cardinality == ECardinality.oneToMany || relation.Node2.Cardinality == ECardinality.zeroToMany);
		}

		/// <summary>
		/// FKIsUnqiue
		/// </summary>
		/// <param name="node"></param>
		/// <param name="otherNode"></param>
		/// <returns></returns>
		public static bool FKIsUnqiue(CNode node, CNode otherNode)
		{
			// The foreign key is unique only when both ends are ONE or MANY, never when either end
			// is optional.
			return (node.Cardinality == ECardinality.zeroOrOne || node.Cardinality == ECardinality.one) && (otherNode.Cardinality == ECardinality.zeroOrOne || otherNode.Cardinality == ECardinality.one);
		}

		/// <summary>
		/// FKIsNullable
		/// </summary>
		/// <param name="node"></param>
		/// <param name="otherNode"></param>
		/// <returns></returns>
		public static bool FKIsNullable(CNode node, CNode otherNode)
		{
			// The column may be null only when the holding side is optional and the other side is
			// ONE.
			return (node.Cardinality == ECardinality.oneToMany || node.Cardinality == ECardinality.zeroToMany) && otherNode.Cardinality == ECardinality.zeroOrOne;
		}

		/// <summary>
		/// RelationImplementsUniqueTable
		/// </summary>
		/// <param name="relation"></param>
		/// <returns></returns>
		public static bool RelationImplementsUniqueTable(CRelation relation)
		{
			if (!RelationImplementsTable(relation))
			{
				return false;
			}
			
			// A relation table gets a unique key unless both ends are optional.
			return relation.Node1.Cardinality != ECardinality.oneToMany && relation.Node1.Cardinality != ECardinality.zeroToMany || relation.Node2.Cardinality != ECardinality.oneToMany && relation.Node2.Cardinality != ECardinality.zeroToMany;
		}

		/// <summary>
		/// GetNodeImplementingFK
		/// </summary>
		/// <param name="relation"></param>
		/// <returns></returns>
		public static CNode GetNodeImplementingFK(CRelation relation)
		{
			if (RelationImplementsTable(relation))
			{
				// Returns null for relations implemented as their own table. Callers must check
				// RelationImplementsTable first.
				return null;
			}

			if (NodeImplementsFK(relation.Node1, relation.Node2))
			{
				return relation.Node1;
			}

			return relation.Node2;
		}

		/// <summary>
		/// GetNodeImplementingPK
		/// </summary>
		/// <param name="relation"></param>
		/// <returns></returns>
		public static CNode GetNodeImplementingPK(CRelation relation)
		{
			// Null under the same rule as GetNodeImplementingFK.
			if (RelationImplementsTable(relation))
			{
				return null;
			}

			if (NodeImplementsFK(relation.Node1, relation.Node2))
			{
				return relation.Node2;
			}

			return relation.Node1;
		}

		/// <summary>
		/// GetOtherNode
		/// </summary>
		/// <param name="relation"></param>
		/// <param name="node"></param>
		/// <returns></returns>
		public static CNode GetOtherNode(CRelation relation, CNode node)
		{
			// The comparison is by reference, so a node with equal values that is a different
			// object yields Node1.
			if (relation.Node1 != node)
			{
				return relation.Node1;
			}
 
			return relation.Node2;
		}

		/// <summary>
		/// TableShouldImplementRelation
		/// </summary>
		/// <param name="tableName"></param>
		/// <param name="relation"></param>
		/// <returns></returns>
		public static bool TableShouldImplementRelation(string tableName, CRelation relation)
		{
			if (relation.Node1.EntityName.CompareTo(tableName) == 0 || relation.Node2.EntityName.CompareTo(tableName) == 0)
			{
				// Only relations implemented as a column can belong to a single table. Relations
				// implemented as their own table always give false.
				if (!RelationImplementsTable(relation))
				{
					return GetNodeImplementingFK(relation).EntityName.CompareTo(tableName) == 0;
				}
			}

			return false;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		private CSQLForeignKey()
		{
		}
	}
}
