/*
 * Declares the text generators that a SQL dialect implementation supplies, one method per DDL or
 * data operation, each returning statement text as a string.
 */
namespace LANNENEX.SQL
{
    public enum EConstraint { ix_, df_, fk_, ck_, xk_ }
    
    public interface ISQL
    {
        string CreateTable(CSQLTable table);
        
        string AddColumn(CSQLColumn column);
        
        string AlterColumn(CSQLColumn column);
        string ResizeColumn(CSQLColumn column);

        string CreateIndex(CSQLIndex index);

        /// <summary>
        /// The overloads cover the constraints of a whole table or of a single column, and
        /// DropConstraints mirrors them.
        /// </summary>
        string AddConstraints(CSQLTable table);
        string AddConstraints(CSQLColumn column);
        
        string DropTable(CSQLTable table);
        
        string DropColumn(CSQLColumn column);

        string DropIndex(CSQLIndex index);

        string DropConstraints(CSQLTable table);
        string DropConstraints(CSQLColumn column);
        
        /// <summary>
        /// renameRelated is passed on to the implementation, which decides what it covers.
        /// </summary>
        string RenameTable(CSQLTable table, string newTableName, bool renameRelated);
        string RenameColumn(CSQLColumn column, string newColumnName, bool renameRelated);

        string DropView(CSQLView view);
        string CreateView(CSQLView view);

        string SafeName(string name);
        string Comment(string comment);

        /// <summary>
        /// Row methods take the target table separately from the row that holds the values.
        /// </summary>
        string InsertRow(CSQLTable table, CSQLDataRow row);
        string UpdateRow(CSQLTable table, CSQLDataRow row);
    }
}
