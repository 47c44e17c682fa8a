// Stand-in for UMA's UMAUtils (UMA character plug-in, not available here): StringToHash gives a stable
// int for a name, the same for the same text in every run.
namespace UMA
{
	public static class UMAUtils
	{
		public static int StringToHash(string name)
		{
			// FNV-1a over the UTF-16 code units.
			unchecked
			{
				int hash = (int)2166136261;
				for(int i = 0; i < name.Length; i++)
				{
					hash = (hash ^ name[i]) * 16777619;
				}
				return hash;
			}
		}
	}
}
