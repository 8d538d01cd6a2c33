/*
 * Balance data for a localization: window title, main menu logo sprite per language, load notice
 * text and logo id.
 */
using System;
using UnityEngine;


public class LocalizationSettings : BalanceObject {
	[Serializable]
	public struct LocalizedSprite {
		public SystemLanguage Language;
		public Sprite Sprite;
	}

	public string WindowTitle;
	public LocalizedSprite[] MainMenuLogo;
	public string LoadNotice;
	public string LogoId;
}
