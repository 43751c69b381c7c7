/*
 * Tests the two PHP code generators by loading each by type name through the GeneratorTests
 * helpers, generating from the shared example model and searching the text of the files they
 * write. The Generate helper first checks the five file names and that every signature in
 * Functions appears both as a PHP method and as a WSDL operation. After that, the MySQL and
 * PostgreSQL facts look for lines specific to each database driver. One fact sets the ticket and
 * login properties before generating, and the last one calls the PHP5 expression writer directly.
 */
using System.Collections.Generic;
using LANNENEX.Code.PHP;
using LANNENEX.Code.PHP.Generators;
using LANNENEX.Engine;
using Xunit;

namespace LANNENEX.Tests
{
    /// <summary>PHP classes and WSDL for MySQL and PostgreSQL, and the PHP writer's rules.</summary>
    public class PhpGeneratorTests
    {
        /// <summary>
        /// Signatures expected in the DB class, with parameters in generated order. The WSDL check
        /// reuses only the name before the parenthesis, so each entry covers both outputs.
        /// </summary>
        static readonly string[] Functions = {
            "NewCustomer($Name)", "GetCustomer($ID)", "SetCustomer($ID, $Name, $Age, $Balance, $Rating, $Born, $Active, $Notes)",
            "DeleteCustomer($ID)", "ListCustomer($maxRowsToReturn)", "UploadCustomerPhoto($transactionId, $endOfTransaction, $ID, $Photo)",
            "DownloadCustomerPhoto($transactionId, $startReadingAt, $maxBytesToRead, $ID)", "CustomerOrders($maxRowsToReturn)",
            "NewOrderProduct($OrderID, $ProductID)", "ListOrderProduct($maxRowsToReturn)", "RenameCustomer($ID, $NewName)" };

        static Dictionary<string, string> Generate(string generator)
        {
            Dictionary<string, string> files = GeneratorTests.Generate(GeneratorTests.Load("LANNENEX.Code.PHP.Generators." + generator), GeneratorTests.Example());
            // The keys are compared as an ordered array, so the order in which the dictionary
            // lists the generated files is pinned as well as their names.
            Assert.Equal(new[] { "shp.config.php", "shp.DB.ShopService.php", "shp.Proxy.ShopService.php", "shp.WS.ShopService.php", "shp.WSDL.ShopService.xml" },
                new List<string>(files.Keys).ToArray());
            foreach (string function in Functions)
                Assert.Contains("public function " + function, files["shp.DB.ShopService.php"]);
            foreach (string function in Functions)
                Assert.Contains("<wsdl:operation name=\"" + function.Substring(0, function.IndexOf('(')) + "\">", files["shp.WSDL.ShopService.xml"]);
            return files;
        }

        [Fact]
        public void MySqlForPhpWritesMysqliClassesAndWsdl()
        {
            Dictionary<string, string> files = Generate("MySQLforPHP");
            string db = files["shp.DB.ShopService.php"];
            // The insert quotes identifiers with double quotes and binds the value through a ?
            // placeholder. Those quotes name columns only because the connection puts MySQL into
            // ANSI sql_mode, as checked two lines below.
            Assert.Contains("$sql_stmt = 'INSERT INTO \"t_shp_u_Customer\"(\"c_u_Name\") VALUES (?)';", db);
            Assert.Contains("$mysqli_stmt = $this->ConnectionResource->prepare($sql_stmt);", db);
            Assert.Contains("$ConnectionResource->options(MYSQLI_INIT_COMMAND, \"SET sql_mode = 'ANSI'\");", files["shp.WS.ShopService.php"]);
        }

        [Fact]
        public void PostgresForPhpWritesPgClassesAndWsdl()
        {
            Dictionary<string, string> files = Generate("PostgresForPHP");
            Assert.Contains("pg_prepare($this->ConnectionResource", files["shp.DB.ShopService.php"]);
            // set and delete report the rows that they changed
            Assert.DoesNotContain("$rv = 1;", files["shp.DB.ShopService.php"]);
            Assert.Contains("$rv = ((int)pg_affected_rows($pg_result));", files["shp.DB.ShopService.php"]);
            Assert.Contains("$ConnectionResource = pg_connect(shp_ConnectionString);", files["shp.WS.ShopService.php"]);
        }

        [Fact]
        public void ProxySendsTheTicketAndLoginThatItIsGiven()
        {
            ICodeGenerator generator = GeneratorTests.Load("LANNENEX.Code.PHP.Generators.MySQLforPHP");
            PHPProperties properties = (PHPProperties)generator.GeneratorProperties;
            // Both switches are set on the loaded generator's own properties object before it
            // generates, so this run's output reflects them.
            properties.supportTicket = true;
            properties.userLogin = true;
            Dictionary<string, string> files = GeneratorTests.Generate(generator, GeneratorTests.Example());
            string proxy = files["shp.Proxy.ShopService.php"];
            Assert.Contains("public function __construct($url, $ticket, $userid, $password)", proxy);
            // The expected text includes the CRLF and tab characters, so line endings and
            // indentation are pinned. The call's own argument comes first, followed by ticket,
            // userid and password in that order.
            Assert.Contains("$rv = array('ID'=>$ID);\r\n\t\t$rv['ticket'] = $this->ticket;\r\n\t\t$rv['userid'] = $this->userid;\r\n\t\t$rv['password'] = $this->password;\r\n", proxy);
            // SoapClient sends only what the request declares
            Assert.Contains("name=\"password\" type=\"s:string\"", files["shp.WSDL.ShopService.xml"]);
        }

        [Fact]
        public void OperatorsAreWrittenAsPhp()
        {
            PHP5 php = new PHP5();
            // php._ writes a literal, so "x" becomes 'x'. Concat joins its operands with '.'
            // inside one pair of parentheses.
            Assert.Equal("$a = ($b.$c.'x')", php.Assign(php.Var("a"), php.Concat(php.Var("b"), php.Var("c"), php._("x"))).ToString());
            Assert.Equal("$this->db", php.ThisAttr("db").ToString(true));
            // A null right operand writes the operator after the left one, here as a postfix
            // increment.
            Assert.Equal("($i++)", php.BinOp(php.Var("i"), "++", null).ToString(true));
            // With a literal right operand and the parameterless ToString, the comparison comes
            // out without surrounding parentheses or spaces.
            Assert.Equal("$i<3", php.BinOp(php.Var("i"), "<", php._(3)).ToString());
        }
    }
}
