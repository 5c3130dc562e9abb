/*
 * Names four button style classes: accent, ghost, inverted and link.
 */
namespace ApplicationInterfaces.Brandings
{
    public enum StyleClasses
    {
        AccentButton,
        GhostButton,
        InvertedButton,
        LinkButton
    }
}
