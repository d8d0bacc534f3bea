// Stand-in for JsonFx: the namespace JsonFx.Json that the game's `using` names; nothing in it is called.
namespace JsonFx.Json {
	internal static class JsonFxNamespace {
	}
}
