namespace LANNENEX.Engine.Patches
{
	/// <summary>
	/// Removes extend-withs that point to views without an ID attribute, since those cannot be
	/// extended.
	/// </summary>
	class CPatch4_4_4216_26990 : CPatchBase
	{
		public CPatch4_4_4216_26990()
			: base("4.4.4216.26990")
		{ }

		public override bool NeedsPatching(string modelEngineVersion, string currentEngineVersion)
		{
			return base.NeedsPatching(modelEngineVersion, currentEngineVersion);
		}

		public override void PostLoadPatch(CModel model)
		{
			model.Publish.Views.ForEach(v => 
			{ 
				//a view without an ID attribute cannot be extended with
				if (v.GetIDAttribute(model) == null)
				{
					//remove extend with that possibly target to this node
					model.Publish.Views.ForEach(delegate(CView vo)
					{
						// A view's own extend-withs are skipped.
						if ((object)vo == (object)v)
							return;

						if (vo.Extenders.Count > 0)
						{
							CExtendWith ew = vo.Extenders.Find(ewT => string.Compare(ewT.ViewName, v.Name) == 0);
							// Searches again after each delete, since one view may hold several
							// extend-withs to the same target.
							while (ew != null)
							{
								vo.DeleteExtendWith(model, ew);
								ew = vo.Extenders.Find(ewT => string.Compare(ewT.ViewName, v.Name) == 0);
							}
						}
					});
				}
			});
		}
	}
}
