// Stand-in for Google2u: the row interface its generated tables implement.
namespace Google2u
{
	public interface IGoogle2uRow
	{
	}
}
