// Stand-ins for namespaces that files import with `using` but take nothing from (Facebook's JSON
// helper, a dialog plug-in). C# needs each namespace to hold a type, so each gets an empty one.
namespace Facebook.MiniJSON
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace DialogToolkit
{
	internal static class NamespacePlaceholder
	{
	}
}
