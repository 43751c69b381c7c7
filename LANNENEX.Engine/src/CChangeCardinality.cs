/*
 * Event carrying a relation and the new cardinalities of its two ends, routed by OnEvent to
 * OnChangeCardinality.
 */
namespace LANNENEX.Engine
{
	#region events
	public class CChangeCardinality : CModelEvent
	{
		// data
		private ECardinality[]m_cardinality = new ECardinality[2];

		// attributes
		public ECardinality[] NewCardinality { get { return m_cardinality; } }

		// methods
		protected CChangeCardinality()
		{
		}
		public CChangeCardinality(CRelation relation, ECardinality cardinalityNode1, ECardinality cardinalityNode2) : base(relation)
		{
			// Index 0 holds the first node's cardinality and index 1 holds the second's.
			m_cardinality[0] = cardinalityNode1;
			m_cardinality[1] = cardinalityNode2;
		}
	}
	#endregion
}
