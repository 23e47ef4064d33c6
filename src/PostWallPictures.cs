/*
 * Picks the picture for wall posts about level completion, championship and chests. For VK it
 * returns a fixed photo ID. For other networks it fills a URL pattern with "ru" when the current
 * language is RU and "en" otherwise.
 */
using UnityEngine;

public class PostWallPictures
{
	private const string SEAFRIEND_PATTERN_FB = "http://static.example/storage/social/{0}/{1}.jpg";
	private const string LEVEL_COMPETE_PATTERN_FB = "http://static.example/storage/social/{0}/level.jpg";
	private const string CHAMPION_PATTERN_FB = "http://static.example/storage/social/{0}/champion.jpg";
	private const string CHEST_PATTERN_FB = "http://static.example/storage/social/{0}/chest.jpg";
	
	
	/// <summary>
	/// VK posts use these IDs as they are, with no language variant.
	/// </summary>
	private const string LEVEL_COMPLETE_VK = "photo-71036477_328664191";
	private const string CHAMPION_VK = "photo-71036477_328664193";
	private const string CHEST_VK = "photo-71036477_328664190";
	
	public PostWallPictures()
	{
	}
	
	public static void Init() {
		
	}	
	
	public static string GetLevelCompleteCommonPicture(SocialNetworkType type) {
		if (type == SocialNetworkType.VK) {
			return LEVEL_COMPLETE_VK;
		}
		
		// Any language other than RU, including CN, falls back to the "en" picture.
		string language = "en";
		if (LangManager.CurrentLanguage == LangType.RU) {
			language = "ru";
		}
		
		return string.Format(LEVEL_COMPETE_PATTERN_FB, language);
	}
	
	public static string GetChampionPicture(SocialNetworkType type) {
		if (type == SocialNetworkType.VK) {
			return CHAMPION_VK;
		}
		string language = "en";
		if (LangManager.CurrentLanguage == LangType.RU) {
			language = "ru";
		}
		
		return string.Format(CHAMPION_PATTERN_FB, language);
	}
	
	public static string GetChestPicture(SocialNetworkType type) {
		if (type == SocialNetworkType.VK) {
			return CHEST_VK;
		}
		string language = "en";
		if (LangManager.CurrentLanguage == LangType.RU) {
			language = "ru";
		}
		
		return string.Format(CHEST_PATTERN_FB, language);
	}
	
}
