/*
 * Named value that carries an extra dictionary of attributes.
 */
using System.Collections.Generic;

namespace StoreExecution.Models
{
    public class Property
    {
        #region Properties
        private string _name;
        public string Name { get => _name; set => _name = value; }
        private object _value;
        public object Value { get => _value; set { _value = value; } }

        public Dictionary<string, object> Attributes { get; set; } 
        #endregion

        /// <summary>
        /// Starts with an empty name and a boxed integer 0 as the value, not null, so readers of
        /// Value see 0 until it is set.
        /// </summary>
        public Property()
        {
            _name = "";
            _value = 0;
            Attributes = new Dictionary<string, object>();
        }

        /// <summary>
        /// Value is stored as given, including null, and Attributes always starts empty.
        /// </summary>
        public Property(string name, object value)
        {
            _name = name;
            _value = value;
            Attributes = new Dictionary<string, object>();
        }
    }
}
