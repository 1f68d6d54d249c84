/*
 * Builds a description of each column of a DataTable by running every supplied selector on the
 * column. Each selector yields one key-value pair, and the pairs for one column form one
 * dictionary in the result list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace StoreExecution.Models
{
    public static class QueryResponseExtensions
    {

        /// <summary>
        /// Returns null, not an empty sequence, when the table is null, has no columns, or gets no
        /// selectors. Selectors run in order, and a later one with the same key overwrites an
        /// earlier one. Example: selectors for "name" and "type" on a 3-column table give 3
        /// dictionaries with 2 entries each.
        /// </summary>
        public static IEnumerable<Dictionary<string, object>> ProcessDataTableScheme(this DataTable dt, params Func<DataColumn, KeyValuePair<string, object>>[] actions)
        {
            // A null params array stays null, so the check below rejects it.
            List<Func<DataColumn, KeyValuePair<string, object>>> actionList = actions != null ? actions.ToList() : null;
            if (dt?.Columns.Count > 0 && actionList != null && actionList.Any())
            {
                List<Dictionary<string, object>> schema = new List<Dictionary<string, object>>();

                var collection = dt.Columns;
                for (var i = 0; i < collection.Count; i++)
                {
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    var column = collection[i];
                    foreach (Func<DataColumn, KeyValuePair<string, object>> func in actionList)
                    {
                        var item = func(column);
                        dict[item.Key] = item.Value;
                    }

                    schema.Add(dict);
                }

                return schema;
            }

            return null;
        }
    }
}
