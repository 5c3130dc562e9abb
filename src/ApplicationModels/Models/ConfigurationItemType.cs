/*
 * Kinds of configuration item; numbering starts at 1, so 0 is unnamed.
 */
namespace ApplicationModels.Models
{
	public enum ConfigurationItemType
	{
		Text = 1,
		Number = 2,
		Date = 3,
		Select = 4
	}
}
