/*
 * Evolution step that deletes instance data rather than schema; its XML handling comes from
 * CInstanceEvolution under the lannenex:deleteInstance tag. Evolve checks Entity, then Relation,
 * then Specialization, and acts on the first one that is set. It passes that element's listed
 * instances to DeleteInstances on the snapshot element with the same name. When none of the three
 * is set, nothing happens.
 */
namespace LANNENEX.Engine
{// 継承: CInstanceEvolution
    public class CDeleteInstance : CInstanceEvolution
    {   
        public /*#15. */ CDeleteInstance() : base("lannenex:deleteInstance")
        {
        }
        
        public /*#30. */ CDeleteInstance(CDeleteInstance copyFrom) : base(copyFrom)
        {
        }

        public override void /*#401*/ Evolve(CModel modelBeforeChange)
        {   //#415:
            if (Entity != null)
            {   //#416:
                CEntity entity = modelBeforeChange.Snapshot.Entities.Find(new CModelFinder(Entity.Name).FindEntity);
                if (entity == null)
                {   //#417:
                    throw new CModelInstanceException(GetType().Name + ": Entity '" + Entity.Name + "' not found in model!");
                }

                // Only the entity path also passes the model to DeleteInstances.
                entity.DeleteInstances(modelBeforeChange, Entity.Instances);
            }
            else if (Relation != null)
            {   //#418:
                CRelation relation = modelBeforeChange.Snapshot.Relations.Find(new CModelFinder(Relation.Name).FindRelation);
                if (relation == null)
                {   //#419:
                    throw new CModelInstanceException(GetType().Name + ": Relation '" + Relation.Name + "' not found in model!");
                }

                relation.DeleteInstances(Relation.Instances);
            }
            else if (Specialization != null)
            {   //#422:
                CSpecialization spec = modelBeforeChange.Snapshot.Specializations.Find(new CModelFinder(Specialization.Name).FindSpecialization);
                if (spec == null)
                {   //#423:
                    throw new CModelInstanceException("CInstance.DeleteInstances: Specialization '" + Specialization.Name + "' not found in model!");
                }

                spec.DeleteInstances(Specialization.Specialized);
            }
        }
        
        public override string /*#901)*/ ToString()
        {   //#903:
            // Uses the same Entity, Relation, Specialization priority as Evolve. When none is set,
            // the text ends right after "Delete instances of ".
            return "Delete instances of " + (Entity != null ? " entity " + Entity.Name : Relation != null ? " relation " + Relation.Name : Specialization != null ? " specialization " + Specialization.Name : string.Empty);
        }
        
    }
}
