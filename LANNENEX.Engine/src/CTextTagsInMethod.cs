/*
 * Applies one rename or delete operation, described by an STTMStackItem, to a method's FilterBy
 * and OrderBy expression texts. Each text is turned into a CBuild for the method. The operation
 * then either replaces an object or attribute name or counts remaining occurrences. The result is
 * regenerated by passing build.Refactor() through CLEX.Refactor. A null text stays null, and any
 * exception returns the text unchanged.
 */
using System;
using LANNENEX.Engine.Execute;
using LANNENEX.Engine.Parser;

namespace LANNENEX.Engine
{
    // The Text TAG stack action
    public struct STTMStackItem
    {
        /// <summary>
        /// Which fields are read depends on _op: DeleteObject uses the object name, DeleteTag the
        /// object and attribute names, RenameObject the object and new name, RenameTag all three,
        /// and NoOp none.
        /// </summary>
        public ETTMStackOperation _op;
        public string _objectName;
        public string _attributeName;
        public string _newName;
        public STTMStackItem(ETTMStackOperation op, string objectName, string attributeName, string newName)
        {
            this._op = op;
            this._objectName = objectName;
            this._attributeName = attributeName;
            this._newName = newName;
        }
    }

    public class CTextTagsInMethod
    {
        private CMethod                 _method; // Our method
        
        private static string RenameObject(CBuild build, string oldName, string newName)
        {
            build.Replace(EParseReplace.ObjectName, oldName, null, newName);
            return new CLEX().Refactor(build.Refactor());
        }

        private static string DeleteObject(CBuild build, string objectName)
        {
            // Returns null when the object still occurs in the expression and the rebuilt text
            // when it doesn't; TryExecute writes that null back, which clears the expression.
            return ((build.Occurances(objectName, null) > 0) ? null : new CLEX().Refactor(build.Refactor()));
        }

        private static string RenameTag(CBuild build, string objectName, string oldName, string newName)
        {
            build.Replace(EParseReplace.AttributeName, objectName, oldName, newName);
            return new CLEX().Refactor(build.Refactor());
        }

        private static string DeleteTag(CBuild build, string objectName, string attributeName)
        {
            return ((build.Occurances(objectName, attributeName) > 0) ? null : new CLEX().Refactor(build.Refactor()));
        }

        private string CallMethod(CBuild build, STTMStackItem stackItem)
        {
            switch (stackItem._op)
            {
                case ETTMStackOperation.DeleteObject:        return DeleteObject(build, stackItem._objectName);
                case ETTMStackOperation.DeleteTag:           return DeleteTag(build, stackItem._objectName, stackItem._attributeName);
                case ETTMStackOperation.RenameObject:        return RenameObject(build, stackItem._objectName, stackItem._newName);
                case ETTMStackOperation.RenameTag:           return RenameTag(build, stackItem._objectName, stackItem._attributeName, stackItem._newName);
                case ETTMStackOperation.NoOp:
                // NoOp and any unlisted operation still pass the text through the build and
                // refactor round trip.
                default:                                     return new CLEX().Refactor(build.Refactor());
            }
        }

        public string TryExecuteString(STTMStackItem stackItem, string code)
        {
            if (code == null)
                return null;
            try
            {
                CBuild build = new CBuild(_method, code, true);
                return this.CallMethod(build, stackItem);
            }
            catch
            {
                // Catching every exception keeps a text the build cannot process as it was,
                // instead of aborting the whole operation.
                return code;
            }
        }

        /// <summary>
        /// Perform a new stack operation on the method's filter and order expressions
        /// </summary>
        /// <param name="stackItem">Our stack action</param>
        public void TryExecute(STTMStackItem stackItem)
        {
            if (_method.FilterBy != null) _method.FilterBy = TryExecuteString(stackItem, _method.FilterBy);
            if (_method.OrderBy != null) _method.OrderBy = TryExecuteString(stackItem, _method.OrderBy);
        }

        public CTextTagsInMethod(CMethod method)
        {
            _method = method;
        }
    }
}
