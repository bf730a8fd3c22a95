// Stand-in for the maker's RENNONEX framework (not available): the parent of a widget.
namespace RENNONEX.Core.Interfaces
{
	/// <summary>
	/// A widget that can be handed on as the parent of another
	/// </summary>
	public interface IWidget
	{
	}
}
