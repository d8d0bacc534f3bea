// Stand-in for UnityEngine (Unity 4): Renderer, Material, Shader, Texture, Camera and Screen, as state; Camera maps screen to world linearly, orthographic or (the default) a 60 degree perspective.
namespace UnityEngine {
	public class Renderer : Component {
		Material mat;
		public bool enabled = true;
		public Material material { get { return mat ?? (mat = new Material (null)); } set { mat = value; } }
	}

	public class MeshRenderer : Renderer { }

	public class ParticleSystemRenderer : Renderer { }

	public class Shader : Object {
		/// <summary>
		/// Any name gives a shader here; Unity returns null for one it cannot find.
		/// </summary>
		public static Shader Find (string name) { return new Shader { name = name }; }
	}

	public class Material : Object {
		public Texture mainTexture;
		public Material (Shader shader) { name = shader == null ? "Default-Material" : shader.name; }
	}

	public class Texture : Object {
		public int width, height;
	}

	public class Texture2D : Texture {
		public Texture2D (int width, int height) { this.width = width; this.height = height; }
	}

	public static class Screen {
		public static int width = 640;
		public static int height = 960;
	}

	public class Camera : Behaviour {
		public bool orthographic;
		public float orthographicSize = 1f;

		/// <summary>
		/// Unlike Unity, which gives null when no enabled camera is tagged MainCamera, this falls
		/// back to the first active enabled camera.
		/// </summary>
		public static Camera main {
			get {
				Camera first = null;
				foreach (GameObject go in EngineLoop.objects) {
					if (!go.activeInHierarchy) continue;
					Camera c = go.GetComponent<Camera> ();
					if (c == null || !c.enabled) continue;
					if (go.tag == "MainCamera") return c;
					if (first == null) first = c;
				}
				return first;
			}
		}

		// in perspective a pixel spans more of the world the farther it is from the camera
		float UnitsPerPixel (float depth) { return (orthographic ? orthographicSize : depth * (float)System.Math.Tan (System.Math.PI / 6)) * 2f / Screen.height; }

		public Vector3 ScreenToWorldPoint (Vector3 p) {
			Vector3 c = transform.position;
			float k = UnitsPerPixel (p.z);
			return new Vector3 (c.x + (p.x - Screen.width / 2f) * k, c.y + (p.y - Screen.height / 2f) * k, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint (Vector3 p) {
			Vector3 c = transform.position;
			float k = UnitsPerPixel (p.z - c.z);
			return new Vector3 ((p.x - c.x) / k + Screen.width / 2f, (p.y - c.y) / k + Screen.height / 2f, p.z - c.z);
		}
		public Vector3 WorldToViewportPoint (Vector3 p) {
			Vector3 s = WorldToScreenPoint (p);
			return new Vector3 (s.x / Screen.width, s.y / Screen.height, s.z);
		}
		public Vector3 ViewportToScreenPoint (Vector3 p) { return new Vector3 (p.x * Screen.width, p.y * Screen.height, p.z); }
	}
}
