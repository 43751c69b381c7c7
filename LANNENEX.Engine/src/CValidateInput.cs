using System;
using System.Linq;
using LANNENEX.Engine.Parser;

namespace LANNENEX.Engine
{
    /// <summary>
    /// Checks user-entered expressions at design time and turns any parser error into
    /// CInvalidStatementException.
    /// </summary>
    public class CValidateInput
    {
        private CModel m_model;

        public /*#120. */ CValidateInput(CModel model)
        {   
            m_model = model;
        }


        //view
        public /*#150. */ void CheckDefault(CAttribute attribute, string value)
        {
            ParseSafe(value);
        }
        
        /// <summary>
        /// Unlike the other checks, a constraint is built against the entity that owns the
        /// attribute, so attribute references are resolved too.
        /// </summary>
        public /*#160. */ void CheckConstraint(CAttribute attribute, string value)
        {   
            BuildSafe(m_model.Snapshot.Entities.Find(new CModelFinderByRef(/*#161*/attribute as CModelElement).FindEntityByAttribute), value);
        }
        
        public /*#170. */ void CheckWhere(CView view, string value)
        {
            ParseSafe(value);
        }
        
        public /*#180. */ void CheckPostprocess(CView view, CViewAttribute viewAttribute, string value)
        {
            ParseSafe(value);
        }


        //method
        public /*#210. */ void CheckWhere(CMethod method, string value)
        {
            ParseSafe(value);
        }
        
        public /*#220. */ void CheckOrderBy(CMethod method, string value)
        {
            ParseSafe(value);
        }

        

        /// <summary>
        /// Checks syntax only; the result is a parse tree and no names are looked up.
        /// </summary>
        protected /*#521. */ CParserToken ParseSafe(string value)
        {
            try
            {
                return new CParser(value).Top;
            }
            catch (Exception e)
            {   
                throw new CInvalidStatementException(e.Message);
            }
        }

        protected /*#522. */ CParserToken BuildSafe(IDataContext context, string value)
        {   
            //variables/command: include all attributes, parameters and local variables from context since it is impossible to check variable availability during model design 
            //if (recursively == false) do not check if transitively referenced entities exist in database since they won't exist in model design phase
            try
            {   
                return new LANNENEX.Engine.Execute.CBuild(context, value, true).Top;
            }
            catch (Exception e)
            {   
                throw new CInvalidStatementException(e.Message);
            }
        }
    }
}
