using UnityEngine;

/// <summary>
/// A label that shows the text of its LangElement in the current language.
/// </summary>
public class GUILocalizedText : MonoBehaviour {
	public LangElement Element;

	void Start() {
		UpdateText(null);
	}

	/// <summary>
	/// Reads the text again, after a language change or a new Element.
	/// </summary>
	public void UpdateText(object unused) {
		TextMeshController controller = GetComponent<TextMeshController>();
		if (controller != null) {
			controller.Text = LangManager.GetText(Element);
			controller.Commit();
			return;
		}
		TextMesh mesh = GetComponent<TextMesh>() ?? gameObject.AddComponent<TextMesh>();
		mesh.text = LangManager.GetText(Element);
	}
}
