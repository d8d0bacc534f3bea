/*
 * A target object and method name set in the inspector; Send sends that message.
 */
using UnityEngine;

[System.Serializable]
public class CallMethod
{
	public GameObject target;
	public string methodName;

	public void Send ()
	{
		target.SendMessage (methodName);
	}
}
