// Stand-in for UnityEngine (Unity 4): the inspector attributes the scripts carry.
using System;

namespace UnityEngine {
	[AttributeUsage (AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage (AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
