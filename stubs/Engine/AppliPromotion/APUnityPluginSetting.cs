// Stand-in for the AppliPromotion Unity plug-in: APUnityPluginSetting, the parameters of an ad wall.
using System.Collections.Generic;

public class APUnityPluginSetting {
	public const string isClose = "isClose";
	public const string AndroidAppKey = "AndroidAppKey";

	public readonly Dictionary<string, object> param = new Dictionary<string, object> ();

	public void setParam (string key, object value) {
		param[key] = value;
	}
}
