/*
 * Generic list query built from public fields: paging, a field filter, and keyed query and
 * ordering maps.
 */
using System.Collections.Generic;

namespace ApplicationModels.Models
{
    public class Request
    {
        public int offset;
        public int limit;
        public List<string> filter;
        public IDictionary<string, Query> query;
        public IDictionary<string, Order> order;
    }
}
