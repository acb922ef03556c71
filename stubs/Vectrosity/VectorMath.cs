// Stand-in for Vectrosity's VectorMath: src only names it in a using alias, so it has no members here.
namespace Vectrosity
{
	public static class VectorMath
	{
	}
}
