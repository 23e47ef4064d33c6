/*
 * Fills the season description window with a localized message and per-fish entries for one
 * season.
 */
using UnityEngine;
using System;

public class SeasonDescriptionWindow : BaseInfoWindow {

	public TextMeshController Message;
	public TextMeshController[] FishNames;
	public tk2dSprite[] FishSprites;
	
	public void Init(int season)
	{
		RefreshMessage(season);
		RefreshFishes(season);
	}

	private void RefreshMessage(int season)
	{
		string enumLocation = "SeasonDescription";
		// Seasons are zero-based here: season 0 builds the name SeasonDescription1. Enum.Parse
		// throws if no member has the built name.
		enumLocation += season + 1;
		LangElement element = LangElement.SeasonDescription1;
		element = (LangElement)Enum.Parse(typeof(LangElement), enumLocation);
		Message.Text = LangManager.GetText(element);
		Message.Commit();
	}

	private void RefreshFishes(int season)
	{
		// Each call pairs a level number with a slot index from 0 to 3 in the fish arrays.
		RefreshSingleFish(season, 9, 0);
		RefreshSingleFish(season, 19, 1);
		RefreshSingleFish(season, 29, 2);
		RefreshSingleFish(season, 39, 3);
	}

	private void RefreshSingleFish(int season, int level, int index)
	{
	}
}
