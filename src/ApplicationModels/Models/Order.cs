/*
 * Sort direction; ASCEND is 0 and DESCEND is 1 implicitly.
 */
namespace ApplicationModels.Models
{
    public enum Order
    {
        ASCEND,
        DESCEND
    }
}
