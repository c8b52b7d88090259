/*
 * Contract for options: match text, possibly consuming following elements.
 */
namespace QuadeRix
{
	public interface IOption
	{
		bool IsMatch (string optionText);
		bool IsMatch (string optionText, string[] commandLineElements, ref int index, out object value);
	}
}
