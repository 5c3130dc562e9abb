namespace ApplicationModels.Models
{
    /// <summary>
    /// A filter of a list request (Request.query), by field name.
    /// </summary>
    public class Query
    {
    }
}
