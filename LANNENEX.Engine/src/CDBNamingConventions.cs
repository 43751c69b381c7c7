/*
 * Stores the naming templates for generated database objects (tables, columns, constraints,
 * indexes and views) and expands them into concrete names. A template is text with angle-bracket
 * tags such as <model> or <typedtable>. Each naming helper fills a CDBNamingArgs and passes one
 * template to Evaluate, which replaces tags with the argument values or with other templates of
 * this object. Replacement repeats until no tag is left, so a template's value may itself contain
 * tags. The templates are edited through the property-grid attributes, saved to and loaded from
 * XML, and rendered as an HTML key/value table.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using LANNENEX.Engine;
using System.Text.RegularExpressions;
using System.ComponentModel;

namespace LANNENEX.Engine
{
    public class CDBNamingConventions: CModelElement
    {
        /// <summary>
        /// Fills &lt;tableprefix&gt; when the arguments do not mark the table as deleted.
        /// </summary>
        private string m_tablePrefix = "t";
        [Category("Table"),
        DisplayName("Table prefix")]
        public string TablePrefix
        {
            get { return m_tablePrefix; }
            set{ m_tablePrefix=value; }
        }

        private string m_tableDeletedPrefix = "d";
        [Category("Table"),
         DisplayName("Table deleted prefix"),
         System.ComponentModel.Description("Prefix used for tables corresponding to deleted entities or relations.")]
        public string TableDeletedPrefix
        {
            get { return m_tableDeletedPrefix; }
            set { m_tableDeletedPrefix = value; }
        }

        /// <summary>
        /// Fills &lt;typedtable&gt; for entity tables. The &lt;entity&gt; tag inside it is expanded
        /// on a later pass of Evaluate.
        /// </summary>
        private string m_entityTable = "u_<entity>";
        [Category("Table"),
        DisplayName("Entity table")]
        public string EntityTable
        {
            get { return m_entityTable; }
            set{ m_entityTable=value; }
        }
        
        private string m_relationTable = "r_<relation>";
        [Category("Table"),
        DisplayName("Relation table")]
        public string RelationTable
        {
            get { return m_relationTable; }
            set{ m_relationTable=value; }
        }

        private string m_columnPrefix = "c";
        [Category("Column"),
        DisplayName("Column prefix")]
        public string ColumnPrefix
        {
            get { return m_columnPrefix; }
            set{ m_columnPrefix=value; }
        }

        private string m_columnDeletedPrefix = "d";
        [Category("Column"),
        DisplayName("Column deleted prefix"),
        System.ComponentModel.Description("Prefix used for column corresponding to deleted attributes or relation nodes.")]
        public string ColumnDeletedPrefix
        {
            get { return m_columnDeletedPrefix; }
            set { m_columnDeletedPrefix = value; }
        }
        
        private string m_idColumn = "id";
        [Category("Column"),
        DisplayName("Id column"),
        System.ComponentModel.Description("Entity ID column name")]
        public string IdColumn
        {
            get { return m_idColumn; }
            set{ m_idColumn=value; }
        }
        
        /// <summary>
        /// Fills &lt;typedcolumn&gt; for attribute columns. Its &lt;attribute&gt; tag is resolved
        /// after the outer template has been substituted.
        /// </summary>
        private string m_attributeColumn = "u_<attribute>";
        [Category("Column"),
        DisplayName("Attribute column")]
        public string AttributeColumn
        {
            get { return m_attributeColumn; }
            set{ m_attributeColumn=value; }
        }

        private string m_foreignKeyColumn = "r_<pknode>";
        [Category("Column"),
        DisplayName("Foreign key column")]
        public string ForeignKeyColumn
        {
            get { return m_foreignKeyColumn; }
            set{ m_foreignKeyColumn=value; }
        }
        
        /// <summary>
        /// The constraint templates depend on &lt;typedtable&gt; and &lt;typedcolumn&gt;. Those
        /// tags expand only if the caller's CDBNamingArgs marks a table kind and a column kind;
        /// otherwise they become empty.
        /// </summary>
        private string m_defaultValueConstraint = "df_<model>_<typedtable>_<typedcolumn>";
        [Category("Constraint"),
        DisplayName("Default value")]
        public string DefaultValueConstraint
        {
            get { return m_defaultValueConstraint; }
            set{ m_defaultValueConstraint=value; }
        }
                
        private string m_uniqueConstraint = "ix_<model>_<typedtable>_<typedcolumn>";
        [Category("Constraint"),
        DisplayName("Unique constraint")]
        public string UniqueConstraint
        {
            get { return m_uniqueConstraint; }
            set{ m_uniqueConstraint=value; }
        }
        
        private string m_checkConstraint = "ck_<model>_<typedtable>_<typedcolumn>";
        [Category("Constraint"),
        DisplayName("Check constraint")]
        public string CheckConstraint
        {
            get { return m_checkConstraint; }
            set{ m_checkConstraint=value; }
        }
        
        private string m_foreignKeyConstraint = "fk_<model>_<typedtable>_<typedcolumn>";
        [Category("Constraint"),
        DisplayName("Foreign key constraint")]
        public string ForeignKeyConstraint
        {
            get { return m_foreignKeyConstraint; }
            set{ m_foreignKeyConstraint=value; }
        }
        
        private string m_externalForeignKeyConstraint = "xf_<model>_<typedtable>_<typedcolumn>";
        [Category("Constraint"),
        DisplayName("External foreign key")]
        public string ExternalForeignKeyConstraint
        {
            get { return m_externalForeignKeyConstraint; }
            set{ m_externalForeignKeyConstraint=value; }
        }
        
        private string m_index = "idx_<model>_<typedtable>_<index>";
        [Category("Index"),
        DisplayName("Index name")]
        public string Index
        {        
            get { return m_index; }
            set{ m_index=value; }
        }

        /// <summary>
        /// This is the top-level table template. With the defaults, a live entity "Customer" in
        /// model "M" becomes "t_M_u_Customer", provided the arguments identify an entity table.
        /// </summary>
        private string m_table = "<tableprefix>_<model>_<typedtable>";
        [Category("Table"),
        DisplayName("Table name")]
        public string Table
        {
            get { return m_table; }
            set { m_table = value; }
        }

        private string m_column = "<columnprefix>_<typedcolumn>";
        [Category("Column"),
        DisplayName("Column name")]
        public string Column
        {
            get { return m_column; }
            set { m_column = value; }
        }

        private string m_view = "v_<model>_<view>";
        [Category("View"),
        DisplayName("View name")]
        public string View
        {
            get { return m_view; }
            set{ m_view=value; }
        }

        public CDBNamingConventions() {}

        /// <summary>
        /// Copies all eighteen templates and the Dirty flag, so the copy saves and compares exactly
        /// like the source.
        /// </summary>
        public CDBNamingConventions(CDBNamingConventions copyFrom)
        {
            AttributeColumn = copyFrom.AttributeColumn;
            CheckConstraint = copyFrom.CheckConstraint;
            Column = copyFrom.Column;
            ColumnDeletedPrefix = copyFrom.ColumnDeletedPrefix;
            ColumnPrefix = copyFrom.ColumnPrefix;
            DefaultValueConstraint = copyFrom.DefaultValueConstraint;
            EntityTable = copyFrom.EntityTable;
            ExternalForeignKeyConstraint = copyFrom.ExternalForeignKeyConstraint;
            ForeignKeyColumn = copyFrom.ForeignKeyColumn;
            ForeignKeyConstraint = copyFrom.ForeignKeyConstraint;
            IdColumn = copyFrom.IdColumn;
            Index = copyFrom.Index;
            RelationTable = copyFrom.RelationTable;
            Table = copyFrom.Table;
            TableDeletedPrefix = copyFrom.TableDeletedPrefix;
            TablePrefix = copyFrom.TablePrefix;
            UniqueConstraint = copyFrom.UniqueConstraint;
            View = copyFrom.View;
            Dirty = copyFrom.Dirty;
        }

        #region CModelElement Members
        
        /// <summary>
        /// Compares all eighteen templates by string value and ignores Dirty. A null argument gives
        /// false.
        /// </summary>
        public bool IsEqual(CDBNamingConventions cmp)
        {
            return (cmp != null)
                && cmp.AttributeColumn == AttributeColumn
                && cmp.CheckConstraint == CheckConstraint
                && cmp.Column == Column
                && cmp.ColumnDeletedPrefix == ColumnDeletedPrefix
                && cmp.ColumnPrefix == ColumnPrefix
                && cmp.DefaultValueConstraint == DefaultValueConstraint
                && cmp.EntityTable == EntityTable
                && cmp.ExternalForeignKeyConstraint == ExternalForeignKeyConstraint
                && cmp.ForeignKeyColumn == ForeignKeyColumn
                && cmp.ForeignKeyConstraint == ForeignKeyConstraint
                && cmp.IdColumn == IdColumn
                && cmp.Index == Index
                && cmp.RelationTable == RelationTable
                && cmp.Table == Table
                && cmp.TableDeletedPrefix == TableDeletedPrefix
                && cmp.TablePrefix == TablePrefix
                && cmp.UniqueConstraint == UniqueConstraint
                && cmp.View == View;
        }

        /// <summary>
        /// Builds a tag table from the arguments and this object's templates. It then repeatedly
        /// finds the first "&lt;...&gt;" in the text and replaces every occurrence of that exact
        /// text. Known tags get their value and anything else becomes empty. The text is rescanned
        /// after each replacement, so tags brought in by a value are also expanded. Dictionary
        /// lookup is case-sensitive, so "&lt;MODEL&gt;" matches the pattern but is removed rather
        /// than replaced.
        /// </summary>
        public string Evaluate(string property, CDBNamingArgs names)
        {
            Dictionary<string, string> tags = new Dictionary<string, string>();

            tags.Add("<model>", names.ModelPrefix);
            tags.Add("<entity>", names.Entity);
            tags.Add("<attribute>", names.Attribute);
            tags.Add("<relation>", names.Relation);
            tags.Add("<pknode>", names.PkNode);
            tags.Add("<index>", names.Index);
            tags.Add("<view>", names.View);
            // The deleted-table and deleted-column flags choose between the normal and the
            // "deleted" prefix.
            tags.Add("<tableprefix>", names.TableDelete ? TableDeletedPrefix : TablePrefix);
            tags.Add("<columnprefix>", names.ColumnDelete ? ColumnDeletedPrefix : ColumnPrefix);
            // Only one table kind and one column kind can apply. The checks run in the order
            // shown, and an unmatched kind yields an empty part.
            tags.Add("<typedtable>", names.IsEntityTable() ? EntityTable : names.IsRelationTable() ? RelationTable : "");
            tags.Add("<typedcolumn>", names.IsIdColumn() ? IdColumn : names.IsAttributeColumn() ? AttributeColumn : names.IsForeginKeyColumn() ? ForeignKeyColumn : "");

            Regex re = new Regex(@"(<[^>]*>)", RegexOptions.IgnoreCase);
            Match ma = re.Match(property);
            while (ma.Success)
            {
                // Replacing all copies of the matched text ensures each distinct tag is handled
                // once. Unknown tags vanish, so the loop moves forward.
                property = property.Replace(ma.Value, tags.ContainsKey(ma.Value) ? tags[ma.Value] : "");
                ma = re.Match(property);
            }
            return property;
        }

        /// <summary>
        /// A state of "d" selects the deleted column prefix. A type of "id", "u" or "r" selects the
        /// kind of column; a specialization's "p" column is a foreign key column as "r" is. Any
        /// other type gives an empty typed column part.
        /// </summary>
        public string ColumnName(string state, string type, string name)
        {
            CDBNamingArgs names = new CDBNamingArgs();

            // An id column also sets Attribute to the given name, the same as an attribute column.
            names.Id = (type.CompareTo("id") == 0);

            names.PkNode = (type.CompareTo("r") == 0 || type.CompareTo("p") == 0) ? name : String.Empty;
            names.Attribute = (names.Id || type.CompareTo("u") == 0) ? name : String.Empty;
            // Only a state of "d" counts as deleted. Callers pass "c" for a live column, but any
            // value other than "d" behaves the same.
            names.ColumnDelete = state.CompareTo("d") == 0;

            return Evaluate(Column, names);
        }
        
        public string ColumnName(CAttribute attribute)
        {
            // With default templates, an attribute "Name" yields "c_u_Name", provided the
            // arguments classify it as an attribute column.
            return ColumnName("c", "u", attribute.Name);
        }

        public string IDColumnName()
        {
            // An empty name is passed because the id column template does not use one. With the
            // defaults the result is "c_id" when the arguments classify it as an id column.
            return ColumnName("c", "id", "");
        }

        public string ColumnName(CNode fkNode)
        {
            return ColumnName("c", "r", fkNode.Name);
        }

        /// <summary>
        /// A tableType of "u" marks an entity table and "r" marks a relation table. Any other value
        /// leaves both empty, so &lt;typedtable&gt; expands to nothing. For example, ("M", "u",
        /// "Orders", "ByDate") gives "idx_M_u_Orders_ByDate" with the default templates, provided
        /// the arguments classify the table as an entity table.
        /// </summary>
        public string IndexName(string modelPrefix, string tableType, string tableName, string name)
        {
            CDBNamingArgs names = new CDBNamingArgs();

            names.ModelPrefix = modelPrefix;
            names.Entity = (tableType.CompareTo("u") == 0) ? tableName : String.Empty;
            names.Relation = (tableType.CompareTo("r") == 0) ? tableName : String.Empty;
            names.Index = name;

            return Evaluate(Index, names);
        }

        public string IndexName(CModel model, CIndex index)
        {
            // The index is attached to its entity by searching the model snapshot for the entity
            // that owns it. That entity's name then forms the table part.
            CEntity entity = model.Snapshot.Entities.Find(new CModelFinderByRef(index).FindEntityByIndex);

            return IndexName(model.ModelInfo.Prefix, "u", entity.Name, index.Name);
        }
        
        /// <summary>
        /// The state and type codes follow ColumnName: "d" selects the deleted prefix, "u" marks an
        /// entity table and "r" marks a relation table.
        /// </summary>
        public string TableName(string state, string modelPrefix, string type, string name)
        {
            CDBNamingArgs names = new CDBNamingArgs();

            names.TableDelete = state.CompareTo("d") == 0;
            names.ModelPrefix = modelPrefix;
            names.Entity = (type.CompareTo("u") == 0) ? name : String.Empty;
            names.Relation = (type.CompareTo("r") == 0) ? name : String.Empty;

            return Evaluate(Table, names);
        }

        public string TableName(CModel model, CEntity entity)
        {
            return TableName("t", model.ModelInfo.Prefix, "u", entity.Name);
        }

        public string TableName(CModel model, CRelation relation)
        {
            return TableName("t", model.ModelInfo.Prefix, "r", relation.Name);
        }

        /// <summary>
        /// The constraint helpers pass the caller's arguments through unchanged. The caller must
        /// set the model prefix, table kind and column kind that the template needs.
        /// </summary>
        public string DefaultConstraintName(CDBNamingArgs args)
        {
            return Evaluate(DefaultValueConstraint, args);
        }

        public string UniqueConstraintName(CDBNamingArgs args)
        {
            return Evaluate(UniqueConstraint, args);
        }

        public string ForeignKeyConstraintName(CDBNamingArgs args)
        {
            return Evaluate(ForeignKeyConstraint, args);
        }

        public string ExternalForeignKeyConstraintName(CDBNamingArgs args)
        {
            return Evaluate(ExternalForeignKeyConstraint, args);
        }

        public string CheckConstraintName(CDBNamingArgs args)
        {
            return Evaluate(CheckConstraint, args);
        }

        /// <summary>
        /// The codes are matched exactly. Note that "xk_" selects the external foreign key
        /// template, whose default text starts with "xf_". An unrecognised code returns an empty
        /// string instead of throwing.
        /// </summary>
        public string ConstraintName(string type, CDBNamingArgs args)
        {
            if (type.CompareTo("ix_") == 0)
                return UniqueConstraintName(args);
            else if (type.CompareTo("df_") == 0)
                return DefaultConstraintName(args);
            else if (type.CompareTo("fk_") == 0)
                return ForeignKeyConstraintName(args);
            else if (type.CompareTo("ck_") == 0)
                return CheckConstraintName(args);
            else if (type.CompareTo("xk_") == 0)
                return ExternalForeignKeyConstraintName(args);
            else
                return String.Empty;
        }

        /// <summary>
        /// With the default template, prefix "M" and view "Orders" give "v_M_Orders".
        /// </summary>
        public string ViewName(string modelPrefix, string name)
        {
            CDBNamingArgs names = new CDBNamingArgs();

            names.ModelPrefix = modelPrefix;
            names.View = name;

            return Evaluate(View, names);
        }

        public string ViewName(CModel model, CView view)
        {
            return ViewName(model.ModelInfo.Prefix, view.Name);
        }

        public override void FromXML(CXmlReader reader, XmlNode node)
        {
            // The node must be an element named "lannenex:dbNaming". Anything else is rejected with an
            // exception before any field changes.
            if(node.Name.CompareTo("lannenex:dbNaming")!=0 || node.NodeType!=XmlNodeType.Element)
                throw new CModelException(GetType().Name+": node of wrong type: "+node.NodeType.ToString()+" "+node.Name);

            // Non-element children such as whitespace or comments are skipped. Each recognised
            // element overwrites its template directly. A template whose element is missing keeps
            // its current value, so a partial file only changes what it lists.
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType != XmlNodeType.Element)
                    continue;
                
                switch (child.Name)
                {
                    case "lannenex:dbTablePrefix":
                        m_tablePrefix = child.InnerText;
                        break;
                    case "lannenex:dbTableDeletedPrefix":
                        m_tableDeletedPrefix = child.InnerText;
                        break;
                    case "lannenex:dbEntityTable":
                        m_entityTable = child.InnerText;
                        break;
                    case "lannenex:dbRelationTable":
                        m_relationTable = child.InnerText;
                        break;
                    case "lannenex:dbColumnPrefix":
                        m_columnPrefix = child.InnerText;
                        break;
                    case "lannenex:dbColumnDeletedPrefix":
                        m_columnDeletedPrefix = child.InnerText;
                        break;
                    case "lannenex:dbIdColumn":
                        m_idColumn = child.InnerText;
                        break;
                    case "lannenex:dbAttributeColumn":
                        m_attributeColumn = child.InnerText;
                        break;
                    case "lannenex:dbForeignKeyColumn":
                        m_foreignKeyColumn = child.InnerText;
                        break;
                    case "lannenex:dbDefaultValueConstraint":
                        m_defaultValueConstraint = child.InnerText;
                        break;
                    case "lannenex:dbUniqueConstraint":
                        m_uniqueConstraint = child.InnerText;
                        break;
                    case "lannenex:dbCheckConstraint":
                        m_checkConstraint = child.InnerText;
                        break;
                    case "lannenex:dbForeignKeyConstraint":
                        m_foreignKeyConstraint = child.InnerText;
                        break;
                    case "lannenex:dbExternalForeignKeyConstraint":
                        m_externalForeignKeyConstraint = child.InnerText;
                        break;
                    case "lannenex:dbIndex":
                        m_index = child.InnerText;
                        break;
                    case "lannenex:dbTable":
                        m_table = child.InnerText;
                        break;
                    case "lannenex:dbColumn":
                        m_column = child.InnerText;
                        break;
                    case "lannenex:dbView":
                        m_view = child.InnerText;
                        break;
                    default:
                        // An unknown element is passed to the reader's Raise rather than stopping
                        // the loop here.
                        reader.Raise(GetType().Name + ": unknown element " + child.Name + " in " + node.Name + "!");
                        break;
                }
            }
            // The object now matches what was loaded, so it is marked unchanged.
            Dirty = false;
        }

        public override void ToXML(CXmlWriter writer)
        {
            // Writes every template under the same element names that FromXML accepts, so saving
            // and loading again gives the same values.
            writer.WriteStartElement("lannenex:dbNaming");
            writer.WriteElementString("lannenex:dbTablePrefix", m_tablePrefix);
            writer.WriteElementString("lannenex:dbTableDeletedPrefix", m_tableDeletedPrefix);
            writer.WriteElementString("lannenex:dbEntityTable", m_entityTable);
            writer.WriteElementString("lannenex:dbRelationTable", m_relationTable);
            writer.WriteElementString("lannenex:dbColumnPrefix", m_columnPrefix);
            writer.WriteElementString("lannenex:dbColumnDeletedPrefix", m_columnDeletedPrefix);
            writer.WriteElementString("lannenex:dbIdColumn", m_idColumn);
            writer.WriteElementString("lannenex:dbAttributeColumn", m_attributeColumn);
            writer.WriteElementString("lannenex:dbForeignKeyColumn", m_foreignKeyColumn);
            writer.WriteElementString("lannenex:dbDefaultValueConstraint", m_defaultValueConstraint);
            writer.WriteElementString("lannenex:dbUniqueConstraint", m_uniqueConstraint);
            writer.WriteElementString("lannenex:dbCheckConstraint", m_checkConstraint);
            writer.WriteElementString("lannenex:dbForeignKeyConstraint", m_foreignKeyConstraint);
            writer.WriteElementString("lannenex:dbExternalForeignKeyConstraint", m_externalForeignKeyConstraint);
            writer.WriteElementString("lannenex:dbIndex", m_index);
            writer.WriteElementString("lannenex:dbTable", m_table);
            writer.WriteElementString("lannenex:dbColumn", m_column);
            writer.WriteElementString("lannenex:dbView", m_view);
            writer.WriteEndElement();
            Dirty = false;
        }

        public override void ToDocument(CHtmlWriter writer)
        {
            // Null templates are shown as empty cells rather than passed to the writer.
            Dictionary<string, string> rows = new Dictionary<string, string>();

            rows.Add("Table prefix", m_tablePrefix == null ? String.Empty : m_tablePrefix);
            rows.Add("Table deleted prefix", m_tableDeletedPrefix == null ? String.Empty : m_tableDeletedPrefix);
            rows.Add("Entity table", m_entityTable == null ? String.Empty : m_entityTable);
            rows.Add("Relation table", m_relationTable == null ? String.Empty : m_relationTable);
            rows.Add("Column prefix", m_columnPrefix == null ? String.Empty : m_columnPrefix);
            rows.Add("Column deleted prefix", m_columnDeletedPrefix == null ? String.Empty : m_columnDeletedPrefix);
            rows.Add("Id column", m_idColumn == null ? String.Empty : m_idColumn);
            rows.Add("Attribute column", m_attributeColumn == null ? String.Empty : m_attributeColumn);
            rows.Add("ForeignKey column", m_foreignKeyColumn == null ? String.Empty : m_foreignKeyColumn);
            rows.Add("Default value constraint", m_defaultValueConstraint == null ? String.Empty : m_defaultValueConstraint);
            rows.Add("Unique constraint", m_uniqueConstraint == null ? String.Empty : m_uniqueConstraint);
            rows.Add("Check constraint", m_checkConstraint == null ? String.Empty : m_checkConstraint);
            rows.Add("Foreign key constraint", m_foreignKeyConstraint == null ? String.Empty : m_foreignKeyConstraint);
            rows.Add("External foreign key constraint", m_externalForeignKeyConstraint == null ? String.Empty : m_externalForeignKeyConstraint);
            rows.Add("Index", m_index == null ? String.Empty : m_index);
            rows.Add("Table", m_table == null ? String.Empty : m_table);
            rows.Add("Column", m_column == null ? String.Empty : m_column);
            rows.Add("View", m_view == null ? String.Empty : m_view);

            writer.WriteKeyValueTable("<div class=\"namingConventionsLabel\">Database naming conventions</div>", rows);
        }

        /// <summary>
        /// Only the base flag is reported. The property setters here leave Dirty unchanged; it is
        /// set by the copy constructor, FromXML, ToXML and AssignDefaultImportConventions.
        /// </summary>
        public override bool IsDirty()
        {
            return base.IsDirty();
        }

        /// <summary>
        /// The parent is found once and cached. It can only be resolved when this object is the
        /// model's Naming.DbNaming, and any other placement throws. After caching, the model
        /// argument is ignored.
        /// </summary>
        public override CModelElement GetParent(CModel model)
        {
            if (m_parent == null)
            {
                if (model.Naming.DbNaming == this)
                {
                    m_parent = model.Naming;
                    return m_parent;
                }
                else
                    throw new NotImplementedException();
            }
            return m_parent;
        }

        #endregion

        /// <summary>
        /// Switches the given conventions to plain names with no model prefix and no separators.
        /// For example, the entity "Customer" becomes table "Customer", or "d_Customer" when
        /// deleted. The id column, constraint and index templates are left as they are.
        /// </summary>
        public static void AssignDefaultImportConventions(CDBNamingConventions conventions)
        {
            conventions.TablePrefix = "";
            conventions.TableDeletedPrefix = "d_";

            conventions.EntityTable = "<entity>";
            conventions.RelationTable = "<relation>";

            conventions.ColumnPrefix = "";
            conventions.ColumnDeletedPrefix = "d_";

            conventions.AttributeColumn = "<attribute>";
            conventions.ForeignKeyColumn = "<pknode>";

            conventions.Table = "<tableprefix><typedtable>";
            conventions.Column = "<columnprefix><typedcolumn>";

            conventions.View = "<view>";
            // The new values count as the baseline, not as user edits.
            conventions.Dirty = false;
        }

    };
}
