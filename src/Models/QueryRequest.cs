/*
 * Query parameters: a list of EntityDto filters, the output entity and its level, a dependency
 * entity and its id, a study id and paging values.
 */
using System;
using System.Collections.Generic;

namespace StoreExecution.Models
{
    [Serializable]
    public class QueryRequest
    {
        public List<EntityDto> Filters { get; set; }
        public int EntidadSalida { get; set; }
        public int EntidadSalidaNivel { get; set; }
        public int EntidadDepencia { get; set; }
        public int EntidadDepenciaId { get; set; }
        public long EstudioId { get; set; }
        public int Page { get; set; }
        public int PageSize { get; set; }

        public QueryRequest()
        {
            Filters = new List<EntityDto>();
        }

        /// <summary>
        /// Chains to the parameterless constructor so that Filters is created empty. EstudioId,
        /// Page and PageSize stay 0 and must be set separately.
        /// </summary>
        public QueryRequest(int entidadSalida, int entidadSalidaNivel, int entidadDependencia, int entidadDependenciaId) : this()
        {
            EntidadSalida = entidadSalida;
            EntidadSalidaNivel = entidadSalidaNivel;
            EntidadDepencia = entidadDependencia;
            EntidadDepenciaId = entidadDependenciaId;
        }
    }
}
