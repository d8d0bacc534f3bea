// Stand-in for the AppliPromotion Unity plug-in: APUnityPlugin, the ad wall; it prints what the device would show.
using System.Linq;
using UnityEngine;

public static class APUnityPlugin {
	public static void ShowAppliPromotionWall (APUnityPluginSetting setting) {
		Debug.Log ("APUnityPlugin: ShowAppliPromotionWall " + string.Join (", ", setting.param.Select (p => p.Key + "=" + p.Value)));
	}
}
