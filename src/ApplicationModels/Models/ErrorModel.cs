/*
 * Error body with a nested message and numeric code; because ErrContent is a struct, the error
 * field is never null.
 */
using Newtonsoft.Json.Linq;

namespace ApplicationModels.Models
{
    public class ErrorModel
    {
        public ErrorModel()
        {
        }

        public ErrContent error;

        public struct ErrContent
        {
            public string msg;
            public int code;
        }
    }
}
