/*
 * Stand-in for the LED controller library's LedDisplay namespace. MonsterLevel.cs imports it but
 * uses nothing from it; this placeholder only gives the namespace a type so the import resolves.
 */
namespace LedDisplay
{
	internal static class NamespacePlaceholder
	{
	}
}
