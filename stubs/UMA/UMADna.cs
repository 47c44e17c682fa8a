// Stand-in for UMA's DNA classes (UMA character plug-in, not available here): body-shape settings added
// to a recipe; no value is read, so they hold none.
namespace UMA
{
	public class UMADnaBase
	{
	}

	public class UMADnaHumanoid : UMADnaBase
	{
	}

	public class UMADnaTutorial : UMADnaBase
	{
	}
}
