/*
 * An instance-editing evolution step, tagged lannenex:editInstance through the base constructor.
 * When it targets an entity, it decides whether it changes anything by comparing its instances
 * with the snapshot; relation and specialization edits fall back to the base HasEffect.
 */
using System.Collections.Generic;

namespace LANNENEX.Engine
{
    public class CEditInstance : CInstanceEvolution
    {
        public override bool HasEffect(CModel model)
        {
            // Returns true when an edited instance is absent from the snapshot entity, or when a
            // key present in both data sets has a different value; for example, original {Name:
            // "A"} against edited {Name: "B"} gives true. Keys found in only one side are ignored.
            if (Entity != null)
            {
                CEntity originalEntity = model.Snapshot.Entities.Find(new CModelFinder(Entity.Name).FindEntity);
                // Runs before any comparison, so anything it throws ends the check.
                originalEntity.VerifyCopyInstances(Entity);
                foreach (string i in Entity.Instances)
                    if (!originalEntity.Instances.Contains(i))
                        return true;
                    else
                    {
                        Dictionary<string, string> myInstanceData = Entity.GetInstanceData(i);
                        Dictionary<string, string> originalInstanceData = originalEntity.GetInstanceData(i);
                        foreach (KeyValuePair<string, string> d in originalInstanceData)
                            if (myInstanceData.ContainsKey(d.Key) && myInstanceData[d.Key] != d.Value)
                                return true;
                    }
                return false;
            }
            return base.HasEffect(model);
        }

        public override string ToString()
        {
            if (Entity != null)
                return "Edit instances of entity " + Entity.Name;
            if (Relation != null)
                return "Edit instances of relation " + Relation.Name;
            if (Specialization != null)
                return "Edit instances of specialization " + Specialization.Name;
            return base.ToString();
        }

        public CEditInstance()
            : base("lannenex:editInstance")
        { }

        public CEditInstance(CEditInstance copyFrom)
            : base(copyFrom)
        { }
    }
}
