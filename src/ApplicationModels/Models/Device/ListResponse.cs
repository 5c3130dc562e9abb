/*
 * Generic list reply whose count is a string, beside a list of T.
 */
using System.Collections.Generic;

namespace ApplicationModels.Models.Device
{
    public class ListResponse<T>
    {
        public string count { get; set; }
        public List<T> list { get; set; }
    }
}
