/*
 * Base preloader screen holding the background, logo and loading label. ChangeLogoSprite, callable
 * from subclasses, shows the logo for the current language, with English for anything other than
 * RU or CN.
 */
using UnityEngine;

public class PreloaderController : MonoBehaviour
{
	public tk2dSprite Background;
	public tk2dSprite LogoSprite;
	
	public TextMeshController LoadingLabel;

	protected virtual void Start() {
		RescaleBackground();
	}
	
	protected void ChangeLogoSprite() {
		switch (LangManager.CurrentLanguage) {
			case LangType.RU:
				LogoSprite.SetSprite("logoRu");
				break;
			case LangType.CN:
				LogoSprite.SetSprite("logoCn");
				break;
			default:
				LogoSprite.SetSprite("logoEn");
				break;
		}
	}
	
	protected void RescaleBackground() {
	}
}
