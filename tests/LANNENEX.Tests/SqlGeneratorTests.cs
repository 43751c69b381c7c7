/*
 * Tests the MySQL, PostgreSQL and SQL Server DDL generators by generating one script from the
 * example model, from the example with its change history, or from an altered copy, and then
 * searching it for expected statements. Several facts compare IndexOf positions to pin order:
 * logged change steps before their statements, and PostgreSQL views dropped before the change
 * steps and recreated after them. The last fact calls CSQLForeignKey and CRelation directly to fix
 * how the two nodes' cardinalities choose the side holding a foreign key, whether that key is
 * nullable or unique, and when a relation needs its own table.
 */
using System.Collections.Generic;
using System.Linq;
using LANNENEX.Engine;
using LANNENEX.SQL;
using Xunit;

namespace LANNENEX.Tests
{
    /// <summary>The DDL generators for MySQL, PostgreSQL and SQL Server, and the SQL library's rules they rest on.</summary>
    public class SqlGeneratorTests
    {
        /// <summary>
        /// Single() throws unless the generator wrote exactly one file, so every caller also
        /// asserts a one-script output.
        /// </summary>
        static string Script(string typeName, CModel model)
        {
            return GeneratorTests.Generate(GeneratorTests.Load(typeName), model).Values.Single();
        }

        [Fact]
        public void MySqlInstallerCreatesTablesKeysIndexesAndViews()
        {
            Dictionary<string, string> files = GeneratorTests.Generate(GeneratorTests.Load("LANNENEX.Code.MySQL.CMySQLCodeGenerator"), GeneratorTests.Example());
            Assert.Equal("Shop-shp-mysql.sql", files.Keys.Single());
            string sql = files.Values.Single();
            // Entities give t_shp_u_ tables; the many-to-many OrderProduct relation gives a
            // t_shp_r_ table.
            foreach (string table in new[] { "t_shp_u_Customer", "t_shp_u_VipCustomer", "t_shp_u_Order", "t_shp_u_Product", "t_shp_r_OrderProduct" })
                Assert.Contains("CREATE TABLE \"" + table + "\"(", sql);
            Assert.Contains("\"c_u_Name\" VARCHAR(50) NOT NULL", sql);
            // The key column c_r_Customer sits on the order table and references the customer's
            // c_id.
            Assert.Contains("ADD CONSTRAINT \"fk_shp_u_Order_r_Customer\" FOREIGN KEY (\"c_r_Customer\") REFERENCES \"t_shp_u_Customer\" (\"c_id\")", sql);
            Assert.Contains("CREATE INDEX \"idx_shp_u_Customer_CustomerName\" ON \"t_shp_u_Customer\" (\"c_u_Name\")", sql);
            Assert.Contains("VIEW \"v_shp_CustomerOrders\" (\"ID\", \"Placed\", \"Total\", \"CustomerName\")", sql);
            // The example model's install script runs its logged steps up to number 8. The history
            // version continues with 9 and 10, as the next fact shows.
            Assert.Contains("AND c_u_sequenceNumber = 8;", sql);
            // By default the script ends with CRLF line breaks, which the OmitCarriageReturn fact
            // in StartsTests turns off.
            Assert.EndsWith("CALL sp_install_lannenex_model;\r\nGO -- 'end-of-command\r\nDELIMITER ;\r\n-- End\r\n", sql);

            CModel model = GeneratorTests.Example();
            // A mandatory, unique 20-character string attribute must come out as VARCHAR(20) NOT
            // NULL UNIQUE.
            ModelFactory.NewEntity(model, "Card", new CAttribute { Name = "Code", DataType = EDataType.dtString, Size = new CAttribute.CDataSize(20), MustExist = true, MustBeUnique = true });
            Assert.Contains("\"c_u_Code\" VARCHAR(20) NOT NULL UNIQUE", Script("LANNENEX.Code.MySQL.CMySQLCodeGenerator", model));
        }

        [Fact]
        public void MySqlInstallerFollowsRenameDeleteAndNewAttributeSteps()
        {
            // The history, as these assertions show, renames Age to Years, deletes Notes, adds
            // Note to Order, renames Product to Article and widens Balance.
            string sql = Script("LANNENEX.Code.MySQL.CMySQLCodeGenerator", GeneratorTests.ExampleWithHistory());
            Assert.Contains("ALTER TABLE \"t_shp_u_Customer\" CHANGE COLUMN \"c_u_Age\" \"c_u_Years\" BIGINT NULL;", sql);
            Assert.Contains("ALTER TABLE \"t_shp_u_Customer\" DROP COLUMN \"c_u_Notes\";", sql);
            Assert.Contains("ALTER TABLE \"t_shp_u_Order\" ADD COLUMN \"c_u_Note\" VARCHAR(80) NULL;", sql);
            Assert.Contains("ALTER TABLE \"t_shp_u_Product\" RENAME TO \"t_shp_u_Article\";", sql);
            Assert.Contains("ALTER TABLE \"t_shp_u_Customer\" MODIFY COLUMN \"c_u_Balance\" DECIMAL(14, 3) NULL;", sql);
            // each change is its own logged step, run once
            Assert.True(sql.IndexOf("c_u_sequenceNumber = 9;") < sql.IndexOf("CHANGE COLUMN \"c_u_Age\""));
            Assert.True(sql.IndexOf("c_u_sequenceNumber = 10;") < sql.IndexOf("DROP COLUMN \"c_u_Notes\""));
        }

        [Fact]
        public void PostgresScriptCreatesTheModelAndFollowsItsHistory()
        {
            string sql = Script("LANNENEX.Code.Postgres.CPostgreSQLCodeGenerator", GeneratorTests.Example());
            // The double space after "create table" is part of the expected text. Without a schema
            // setting, tables are qualified with "public".
            Assert.Contains("create table  \"public\".\"t_shp_u_Customer\"", sql);
            Assert.Contains("add constraint \"fk_shp_u_Order_r_Customer\" foreign key (\"c_r_Customer\") references \"public\".\"t_shp_u_Customer\" (\"c_id\")", sql);
            Assert.Contains("create index \"idx_shp_u_Customer_CustomerName\" on \"public\".\"t_shp_u_Customer\" (\"c_u_Name\")", sql);
            Assert.Contains("create view \"public\".\"v_shp_CustomerOrders\"", sql);

            // the views are dropped before the change steps and created again after them
            Assert.True(sql.IndexOf("drop view \"public\".\"v_shp_CustomerOrders\"") < sql.IndexOf("-- #1 "));
            // The last "-- #" marker starts the final change step, so every view is created after
            // all change steps.
            Assert.True(sql.IndexOf("create view") > sql.LastIndexOf("-- #"));

            ICodeGenerator generator = GeneratorTests.Load("LANNENEX.Code.Postgres.CPostgreSQLCodeGenerator");
            // as the dialog's property grid sets it
            System.ComponentModel.TypeDescriptor.GetProperties(generator.GeneratorProperties)["schema"].SetValue(generator.GeneratorProperties, "lib");
            string later = GeneratorTests.Generate(generator, GeneratorTests.ExampleWithHistory()).Values.Single();
            Assert.Contains("nextval('\"lib\".\"pk_shp_constraint_seq\"'", later);
            // Once the schema is set, no name is left qualified with "public"; sequences, tables
            // and helpers all follow the setting.
            Assert.DoesNotContain("\"public\"", later);
            Assert.Contains("rename column \"c_u_Age\" to \"c_u_Years\"", later);
            // PostgreSQL keeps a deleted column by renaming it with a d_ prefix, where MySQL drops
            // it; SQL Server also renames.
            Assert.Contains("rename column \"c_u_Notes\" to \"d_u_Notes\"", later);
            Assert.Contains("add column \"c_u_Note\" varchar(80) null", later);
            // the decimal is widened with its precision and scale
            Assert.Contains("\"f_lannenex_shp_altercolumn_helper\"('lib','t_shp_u_Customer','c_u_Balance','numeric',917511);", later);
        }

        [Fact]
        public void SqlServerScriptCreatesTheModelAndFollowsItsHistory()
        {
            string sql = Script("LANNENEX.Code.TSQL.CSqlServerCodeGenerator", GeneratorTests.Example());
            // SQL Server names are bracketed and not schema-qualified, and the index lists its
            // column as ASC.
            Assert.Contains("create table [t_shp_r_OrderProduct]", sql);
            Assert.Contains("add constraint [fk_shp_u_Order_r_Customer] foreign key ([c_r_Customer]) references [t_shp_u_Customer]([c_id])", sql);
            Assert.Contains("create index [idx_shp_u_Customer_CustomerName] on [t_shp_u_Customer] ([c_u_Name] ASC)", sql);
            Assert.Contains("create view [v_shp_CustomerOrders]", sql);

            string later = Script("LANNENEX.Code.TSQL.CSqlServerCodeGenerator", GeneratorTests.ExampleWithHistory());
            // Columns are renamed through sp_rename with the table-qualified old name and the bare
            // new name.
            Assert.Contains("exec sp_rename N'[t_shp_u_Customer].[c_u_Age]',N'c_u_Years','COLUMN'", later);
            Assert.Contains("exec sp_rename N'[t_shp_u_Customer].[c_u_Notes]',N'd_u_Notes','COLUMN'", later);
            Assert.Contains("alter table [t_shp_u_Order] add [c_u_Note] nvarchar(80) null", later);
        }

        [Fact]
        public void NumericViewFiltersAndSpecializationColumnsReachEveryScript()
        {
            CModel model = GeneratorTests.Example();
            // The filter uses attribute names, a numeric literal and "is null". Each script must
            // rewrite the names to columns under the "t" alias. AddAllFromAttributes is called
            // after the view joins the model, passing the model in.
            CView adults = new CView { Name = "Adults", EntityName = "Customer", WhereClause = "Age >= 18 and Balance is null" };
            model.Publish.Views.Add(adults);
            adults.AddAllFromAttributes(model);
            string mysql = Script("LANNENEX.Code.MySQL.CMySQLCodeGenerator", model);
            Assert.Contains("FROM \"t_shp_u_Customer\" \"t\" WHERE \"t\".\"c_u_Age\">=18 and \"t\".\"c_u_Balance\" is null", mysql);
            // The VipCustomer specialization gets a foreign key to Customer through its
            // c_r_Customer column in every dialect.
            Assert.Contains("ALTER TABLE \"t_shp_u_VipCustomer\" ADD CONSTRAINT \"fk_shp_u_VipCustomer_r_Customer\" FOREIGN KEY (\"c_r_Customer\")", mysql);
            string postgres = Script("LANNENEX.Code.Postgres.CPostgreSQLCodeGenerator", model);
            Assert.Contains("\"t\".\"c_u_Age\">=18 and \"t\".\"c_u_Balance\" is null", postgres);
            Assert.Contains("alter table \"public\".\"t_shp_u_VipCustomer\" add constraint \"fk_shp_u_VipCustomer_r_Customer\" foreign key (\"c_r_Customer\")", postgres);
            string tsql = Script("LANNENEX.Code.TSQL.CSqlServerCodeGenerator", model);
            Assert.Contains("\"t\".\"c_u_Age\">=18 and \"t\".\"c_u_Balance\" is null", tsql);
            Assert.Contains("alter table [t_shp_u_VipCustomer] add constraint [fk_shp_u_VipCustomer_r_Customer] foreign key ([c_r_Customer])", tsql);
        }

        /// <summary>
        /// Builds a relation named R whose Node1 is entity A and Node2 is entity B, each with the
        /// cardinality given.
        /// </summary>
        static CRelation Relation(ECardinality one, ECardinality other)
        {
            return new CRelation("R", new CNode { Name = "A", EntityName = "A", Cardinality = one }, new CNode { Name = "B", EntityName = "B", Cardinality = other });
        }

        [Fact]
        public void CardinalitiesDecideForeignKeySideNullabilityOrRelationTable()
        {
            // one customer, many orders: the order holds a mandatory key
            CRelation r = Relation(ECardinality.one, ECardinality.zeroToMany);
            // One A to many B needs no relation table; B holds the key pointing to A, so
            // FkEntityName is "B".
            Assert.False(CSQLForeignKey.RelationImplementsTable(r));
            Assert.False(r.IsAnEntity());
            Assert.True(CSQLForeignKey.NodeImplementsFK(r.Node2, r.Node1));
            Assert.False(CSQLForeignKey.NodeImplementsFK(r.Node1, r.Node2));
            Assert.Equal("B", r.FkEntityName());
            // The key is mandatory because A's side is exactly one, and not unique because many B
            // rows share one A.
            Assert.False(CSQLForeignKey.FKIsNullable(r.Node2, r.Node1));
            Assert.False(CSQLForeignKey.FKIsUnqiue(r.Node2, r.Node1));
            // an optional owner makes the key nullable
            CRelation optional = Relation(ECardinality.zeroOrOne, ECardinality.oneToMany);
            Assert.True(CSQLForeignKey.FKIsNullable(optional.Node2, optional.Node1));
            // one to one: a unique key on the optional side
            CRelation single = Relation(ECardinality.one, ECardinality.zeroOrOne);
            Assert.Equal("B", single.FkEntityName());
            Assert.True(CSQLForeignKey.NodeImplementsFK(single.Node2, single.Node1));
            // With at most one B per A, the key on B is unique, which keeps the relation one to
            // one.
            Assert.True(CSQLForeignKey.FKIsUnqiue(single.Node2, single.Node1));
            // many to many: a relation table, as the engine sees it
            CRelation many = Relation(ECardinality.zeroToMany, ECardinality.oneToMany);
            // Many on both sides needs a relation table, and the relation then counts as an
            // entity.
            Assert.True(CSQLForeignKey.RelationImplementsTable(many));
            Assert.True(many.IsAnEntity());
        }
    }
}
