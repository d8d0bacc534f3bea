// Stand-in for NGUI 2.x: UILabel, a text widget; relativeSize measures the text in a square monospaced placeholder font.
using UnityEngine;

public class UILabel : UIWidget {
	public string text = string.Empty;

	public Vector2 relativeSize {
		get {
			string[] lines = (text ?? string.Empty).Split ('\n');
			int width = 0;
			foreach (string line in lines) {
				width = Mathf.Max (width, line.Length);
			}
			return new Vector2 (Mathf.Max (1, width), lines.Length);
		}
	}
}
