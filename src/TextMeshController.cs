using UnityEngine;

/// <summary>
/// A text label: Text is set, then Commit shows it on the object's TextMesh and on the shadow or outline copy
/// that Effect names.
/// </summary>
public class TextMeshController : MonoBehaviour {
	public TextMeshEffect Effect;
	public TextMesh EffectMesh;
	public Color EffectColor = Color.black;

	private string _text;
	private TextMesh _textMesh;

	public TextMesh TextMesh {
		get {
			if (_textMesh == null) {
				_textMesh = GetComponent<TextMesh>() ?? gameObject.AddComponent<TextMesh>();
			}
			return _textMesh;
		}
	}

	public string Text {
		get { return _text ?? TextMesh.text; }
		set { _text = value; }
	}

	public void Commit() {
		TextMesh.text = Text;
		if (Effect != TextMeshEffect.None && EffectMesh != null) {
			EffectMesh.text = Text;
		}
	}

	public void RefreshEffect() {
		if (EffectMesh != null) {
			EffectMesh.color = EffectColor;
		}
	}
}
