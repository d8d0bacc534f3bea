/*
 * Android manager component that adds nothing to Singleton's lazy Instance lookup.
 */
namespace Cross.Android {
	public class AndroidManager : Singleton<AndroidManager> {
	}
}
