/*
 * Generic entity record with id, references, type, name, parent and level, plus a Meta bag that a
 * string indexer reads and writes without regard to case.
 */
using System;
using System.Collections.Generic;

namespace StoreExecution.Models
{
    public class EntityDto
    {
        public int Id { get; set; }
        public string RefId { get; set; }
        public string ParentRefId { get; set; } 
        public int Type { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Dictionary<string, object> Meta { get; set; }
        public int ParentID { get; set; }
        public int Nivel { get; set; } 
        /// <summary>
        /// Reading a missing key returns null instead of throwing, and writing adds or replaces the
        /// entry. Both go through Meta, so if Meta is replaced with a dictionary built without the
        /// ignore-case comparer, lookups become case-sensitive.
        /// </summary>
        public object this[string key]
        {
            get
            {
                if (Meta.TryGetValue(key, out object value))
                {
                    return value;
                }
                return null;
            }
            set
            {
                Meta[key] = value;
            }
        }

        public  EntityDto()
        {
            // With ordinal ignore-case comparison, "Code" and "CODE" are the same Meta key.
            var comparer = StringComparer.OrdinalIgnoreCase;
            Meta = new Dictionary<string,object>(comparer);
        }
    }
}
