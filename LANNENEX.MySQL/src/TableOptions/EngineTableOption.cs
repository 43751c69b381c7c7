/*
 * Renders an ENGINE table option from a free engine string.
 */
namespace LANNENEX.MySQL.TableOptions
{
    public enum EngineEnum
    {
        InnoDB
    }

    public class EngineTableOption : TableOption
    {
        public string Engine;

        public EngineTableOption(MySQL mySQL, string engine) : base(mySQL) 
        {
            this.Engine = engine;
        }

        public override string ToString(string idnt)
        {
            // The engine name is written as given, with no quoting or checking, e.g. "ENGINE =
            // InnoDB"; the indent is not used.
            return "ENGINE = " + this.Engine;
        }
    }
}
