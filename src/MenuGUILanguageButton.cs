/*
 * Sets the button's icon sprite from its Language value: RU and CN get their own icons, and every
 * other value shows the English one.
 */
using UnityEngine;

public class MenuGUILanguageButton : MonoBehaviour
{
	public LangType Language;
	public tk2dSprite LangIcon;

	public void RefreshButtonIcon ()
	{
		switch (Language) {
		case LangType.RU:
				LangIcon.SetSprite ("iconRu");
				break;
			case LangType.CN:
				LangIcon.SetSprite ("iconCn");
				break;
			default:
				LangIcon.SetSprite ("iconEn");
				break;
		}
	}
}
