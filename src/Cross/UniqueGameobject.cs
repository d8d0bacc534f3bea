/*
 * When base.Awake returns true and Instance belongs to another object, destroys this copy.
 */
namespace Cross {
	public class UniqueGameobject : Singleton<UniqueGameobject> {
		private void Awake() {
			if(base.Awake() && gameObject != Instance.gameObject){
				Destroy(this);
				GameObjectCustom.Destroy(gameObject);
			}
		}
	}
}
