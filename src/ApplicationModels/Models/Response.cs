/*
 * Generic result envelope holding a count and a list of T items.
 */
using System.Collections.Generic;

namespace ApplicationModels.Models
{
    public class Response<T>
    {

        public int count { set; get; }
        public List<T> list { set; get; }
    }

}
