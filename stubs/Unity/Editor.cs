// Stand-in for the Unity editor's namespace (UnityEditor); headless, nothing drawn or heard. Not
// the editor. The editor-side files only import the namespace, so it holds one attribute.
namespace UnityEditor
{
	[System.AttributeUsage(System.AttributeTargets.Class)]
	public sealed class InitializeOnLoadAttribute : System.Attribute { }
}
