/*
 * Adds a Deleted flag to a model element. Changing the flag does not set Dirty, and GetParent
 * throws with the runtime type name.
 */
using System;

namespace LANNENEX.Engine
{
	public class CDataModelElement : CModelElement
	{
        #region Members

        private bool m_deleted;

		#endregion Members

		#region Properties

		public bool Deleted
		{
			get => m_deleted;
            set => m_deleted = value;
        }

		#endregion Properties

		#region Navigation methods

		public override CModelElement GetParent(CModel model)
		{
			throw new System.NotImplementedException(GetType().ToString());
		}

		#endregion
	}
}
