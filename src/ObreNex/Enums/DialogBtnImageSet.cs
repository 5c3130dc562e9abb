/*
 * Numbered options for which side a dialog button's image appears on, with zero meaning no image.
 */
namespace ObreNex.Enums
{
    public enum DialogBtnImageSet
    {
        None = 0,
        ImageVisibleLeft = 1,
        ImageVisibleRight = 2
    }
}
