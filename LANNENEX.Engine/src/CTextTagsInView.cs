/*
 * Performs the same rename and delete operations as CTextTagsInMethod, here on a view's
 * WhereClause and each GroupBy entry, driven by an STTVStackItem. Each text is built into a CBuild
 * for the view, changed or checked, and regenerated through CLEX.Refactor. A null text stays null,
 * and any exception keeps the original text. Build and UpdateNames let a caller run a
 * TraverseTreeDelegate over the names in a text and get the regenerated result.
 */
using System;
using LANNENEX.Engine.Execute;
using LANNENEX.Engine.Parser;

namespace LANNENEX.Engine
{
    public struct STTVStackItem
    {
        public ETTVStackOperation _op;
        public string _objectName;
        public string _attributeName;
        public string _newName;
        public STTVStackItem(ETTVStackOperation op, string objectName, string attributeName, string newName)
        {
            this._op = op;
            this._objectName = objectName;
            this._attributeName = attributeName;
            this._newName = newName;
        }
    }

    public class CTextTagsInView
    {
        private CView m_view;

        private static string DeleteObject(CBuild build, string name)
        {
            // Returns null when the name still occurs and the rebuilt text otherwise; the
            // delete-tag variant below does the same for an object and attribute pair.
            return ((build.Occurances(name, null) > 0) ? null : new CLEX().Refactor(build.Refactor()));
        }
        
        private static string DeleteTag(CBuild build, string objName, string attrName)
        {
            return ((build.Occurances(objName, attrName) > 0) ? null : new CLEX().Refactor(build.Refactor()));
        }

        private static string RenameObject(CBuild build, string oldName, string newName)
        {
            build.Replace(EParseReplace.ObjectName, oldName, null, newName);
            return new CLEX().Refactor(build.Refactor());
        }

        private static string RenameTag(CBuild build, string objName, string oldAttrName, string newAttrName)
        {
            build.Replace(EParseReplace.AttributeName, objName, oldAttrName, newAttrName);
            return new CLEX().Refactor(build.Refactor());
        }

        private string CallMethod(CBuild build, STTVStackItem stackItem)
        {
            switch (stackItem._op)
            {
                case ETTVStackOperation.DeleteObject:        return DeleteObject(build, stackItem._objectName);
                case ETTVStackOperation.DeleteTag:           return DeleteTag(build, stackItem._objectName, stackItem._attributeName);
                case ETTVStackOperation.RenameObject:        return RenameObject(build, stackItem._objectName, stackItem._newName);
                case ETTVStackOperation.RenameTag:           return RenameTag(build, stackItem._objectName, stackItem._attributeName, stackItem._newName);
                case ETTVStackOperation.NoOp:
                default:                                     return new CLEX().Refactor(build.Refactor());
            }
        }

        public string TryExecuteString(STTVStackItem stackItem, string code)
        {
            if(code == null)
                return null;
            try
            {
                CBuild build;
                build = new CBuild(m_view, code, true);
                return CallMethod(build, stackItem);
            }
            catch
            {
                return code;
            }
        }
 
        /// <summary>
        /// Perform a new tag operation
        /// </summary>
        /// <param name="stackItem">The operation to perform</param>
        public void TryExecute(STTVStackItem stackItem)
        {
            // Assigned without a null check because TryExecuteString passes null through; a delete
            // that finds the name still used sets the clause to null.
            m_view.WhereClause = this.TryExecuteString(stackItem, m_view.WhereClause);
            // Entries are replaced by index, so GroupBy keeps its count and order even when an
            // entry becomes null.
            for (int i = 0; i < m_view.GroupBy.Count; i++)
            {
                m_view.GroupBy[i] = this.TryExecuteString(stackItem, m_view.GroupBy[i]);
            }
        }

        public CTextTagsInView(CView view)
        {
            m_view = view;
        }

        public CBuild Build(string code)
        {
            return new CBuild(m_view, code, true);
        }

        /// <summary>
        /// TraverseNames runs before Refactor, so the returned text reflects whatever the callback
        /// did to the build.
        /// </summary>
        public string UpdateNames(CBuild build, TraverseTreeDelegate cb)
        {
            build.TraverseNames(cb);
            return new CLEX().Refactor(build.Refactor());
        }

    }
}
