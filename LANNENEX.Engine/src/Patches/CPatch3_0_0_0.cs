namespace LANNENEX.Engine.Patches
{
	public class CPatch3_0_0_0 : CPatchBase
	{
		public CPatch3_0_0_0() : base("3.0.0.0")
		{}

		public override bool NeedsPatching(string modelEngineVersion, string currentEngineVersion)
		{
			return base.NeedsPatching(modelEngineVersion, currentEngineVersion);
		}

		public override void PostLoadPatch(CModel model)
		{
			model.ModelInfo.IntegerSize = 32;
		}
	}
}
