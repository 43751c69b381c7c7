namespace LANNENEX.MySQL
{
    using System.Collections;
    using System.Collections.Generic;

    public abstract class MySQLElement
    {
        #region - Members
        /// <summary>
        /// Any custom data to be passed into generators
        /// </summary>
        public object Tag;
        /// <summary>
        /// Every element keeps the MySQL instance it was built with; the comma separator and the
        /// IgnoreColumnDefaults switch are read from it when text is generated.
        /// </summary>
        private MySQL _MySQL;
        protected MySQL MySQL
        {
            get { return this._MySQL; }
        }
        #endregion

        #region - Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        protected internal MySQLElement(MySQL mySQL)
        {
            this._MySQL = mySQL;
        }
        #endregion

        #region - Methods
        /// <summary>
        /// Return a ToString() representation of this MySQL element
        /// </summary>
        /// <returns>Generated MySQL</returns>
        public override string ToString()
        {
            // With no indentation given, the empty string is passed on as the indentation.
            return this.ToString(string.Empty);
        }
        /// <summary>
        /// Translate the element to MySQL form with custom indentation level
        /// </summary>
        /// <param name="idnt">The indentation string associated with this MySQL element</param>
        /// <returns>Generated MySQL</returns>
        public abstract string ToString(string idnt);
        /// <summary>
        /// Join the contents of a collection, delimiting them by commas
        /// </summary>
        /// <param name="items">Collection of items to join</param>
        /// <returns>String containing the joined collection</returns>
        protected string JoinItems(ICollection items)
        {
            // A null item stays null in the list; string.Join writes it as an empty string, so two
            // separators end up next to each other.
            List<string> list = new List<string>();

            foreach (object item in items)
                list.Add(item == null ? null : item.ToString());

            // The separator comes from the MySQL instance rather than a fixed ", ", so every
            // generated list uses the same spacing.
            return string.Join(this.MySQL.Comma, list.ToArray());
        }
        #endregion
    }
}
