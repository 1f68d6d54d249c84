/*
 * Result envelope for a query: an untyped Result, integer counters keyed by name, column schema in
 * two forms, and a message. TryGetResponseWithMessage runs a delegate that produces a response.
 * Any exception becomes a response whose Result is null and whose ResultMessage holds the
 * exception text.
 */
using System;
using System.Collections.Generic;

namespace StoreExecution.Models
{
    public class QueryResponse
    {
        #region Propiedades

        private object _result;

        public Dictionary<string, int> Counters { get; set; }

        public object Result
        {
            get
            {
                return _result;
            }
            set
            {
                _result = value;
                if (value is System.Data.DataTable)
                {
                    try
                    {
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }
                }
            }
        }
        public List<Dictionary<string, object>> DataTableSchema { get; set; }

        public List<DataSchema> Schema { get; set; }

        public string ResultMessage { get; set; }

        #endregion

        /// <summary>
        /// Counters and Schema start empty, while DataTableSchema and ResultMessage start null.
        /// </summary>
        public QueryResponse()
        {
            Counters = new Dictionary<string, int>();
            Schema = new List<DataSchema>();
        }

        /// <summary>
        /// The exception is caught and not rethrown, so callers must check ResultMessage. A
        /// response from a delegate that succeeds is returned unchanged, even if it is null.
        /// </summary>
        public static QueryResponse TryGetResponseWithMessage(Func<QueryResponse> action)
        {
            try
            {
                return action();
            }
            catch (Exception e)
            {

                return new QueryResponse()
                {
                    Result = null,
                    ResultMessage = e.Message
                };
            }
        }
    }
}
