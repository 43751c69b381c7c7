/*
 * Instance evolution built with the lannenex:newInstance element name, whose HasEffect checks
 * carried entity instances against the snapshot entity before applying the base rules. When no
 * entity is carried, relation and specialization cases go straight to the base checks.
 */
namespace LANNENEX.Engine
{
    //*****************************************************************************
    public class CNewInstance : CInstanceEvolution
    {
        //*********************************************************************
        //	HasEffect
        public override bool HasEffect(CModel model)
        {
            // Without an entity, for example when a relation or specialization is carried, only
            // the base checks run.
            if (Entity != null)
            {
                // Find returns null when the entity is missing, and there is then no effect.
                // The copied instances are checked before the base rules
                // run.
                var entity = model.Snapshot.Entities.Find(new CModelFinder(Entity.Name).FindEntity);
                if (entity == null)
                {
                    return false;
                }
                entity.VerifyCopyInstances(Entity);
            }
            // Reached when there is no entity or when VerifyCopyInstances returns normally.
            return base.HasEffect(model);
        }

        //*********************************************************************
        //	ToString
        public override string ToString()
        {
            // Entity takes precedence over Relation, and Relation over Specialization, when more
            // than one is set.
            if (Entity != null)
            {
                return "New instances of entity " + Entity.Name;
            }

            if (Relation != null)
            {
                return "New instances of relation " + Relation.Name;
            }

            if (Specialization != null)
            {
                return "New instances of specialization " + Specialization.Name;
            }

            return base.ToString();
        }

        //*********************************************************************
        //	CNewInstance
        public CNewInstance() : base("lannenex:newInstance") { }

        //*********************************************************************
        //	CNewInstance [copy constructor]
        public CNewInstance(CNewInstance copyFrom)
          : base(copyFrom)
        {
        }

    }	// CNewInstance	//*****************************************************************************

}
