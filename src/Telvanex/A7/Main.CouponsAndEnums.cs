using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;
using System.IO;
using UnityEngine.SceneManagement;
using ZKWCryptoPlayerPrefs;
using DG.Tweening;

#pragma warning disable 0618

namespace Telvanex.A7
{
	public partial class Main : CandyBase
	{
		/// <summary>
		/// Applies a redeemed gift coupon. type picks the reward. amount is a hint count for hints
		/// and a cumulative level count for progress.
		/// </summary>
		public void CandyCreditRedeemedValue(int amount, string type)
		{
			if (type.Equals ("a7android-hints")) {
				MainInstance ().hintCount += amount;
				CandyBase.instance.noAds = true;
				MainInstance ().PlaySoundEffect (Game.instance.hintSound);
				AndroidMessage.Create ("Success", "Your gift coupon has been redeemed for " + amount + " free hints!");
			} else if (type.Equals ("a7android-progress")) {
				// Current Progress Levels
				int pack = CryptoPlayerPrefs.GetInt ("currentPack");
				int level = CryptoPlayerPrefs.GetInt ("currentLevel");
				int levelCount = LevelsCountAtPackAndLevel (pack, level);

				// Progress only moves forward. Zero, negative, at or below the current level's
				// cumulative count, or beyond the game's total levels changes nothing and shows no
				// message.
				if (amount > levelCount + 1 && amount > 0 && amount <= _totalGameLevels) {
					// Target Progress Levels
					int targetPack = PackForCumulativeLevelCount (amount);
					int targetLevel = LevelForCumulativeLevelCount (amount);

					DebugLog ("cp " + pack + " cl " + level + " clc " + levelCount + " ap " + targetPack + " al " + targetLevel + " -- FOR amount: " + amount);

					int sophisticationGained = 0;

					// Figure out the sophistication rewarded between pack/level and target pack/level.
					for (int p = pack; p <= targetPack; p++) {
						for (int l = 1; l <= MainInstance ().TotalLevelsForPack (p); l++) {
							// Skips levels before the current one in the starting pack, and
							// target-pack levels at or past the target level. Only levels in
							// between add sophistication.
							if (p == pack && l < level || p == targetPack && LevelsCountAtPackAndLevel (p, l) + 1 >= amount) {
								continue;
							}

							sophisticationGained += MainInstance ().SophisticationRewardedPerLevelInPack (p);
						}

						// If this is the last pack then the hints needed should account for the "star level hints" so don't add them now.
						if(p != targetPack){
							// We also need to account for the pack bonus hints for every pack finished from where we were to the target.
							int packBonusHints = MainInstance().hintsRewardedForPackCompletion;

							MainInstance().hintsRewardedNeededToBeDisplayed += packBonusHints;
						}
					}

					// The stored values are written and saved before the in-memory total is
					// raised. The player is then asked to relaunch so everything reloads from
					// storage.
					CryptoPlayerPrefs.SetInt ("currentPack", targetPack);
					CryptoPlayerPrefs.SetInt ("currentLevel", targetLevel);
					CryptoPlayerPrefs.SetInt ("totalSophistication", MainInstance().totalSophistication + sophisticationGained);
					CryptoPlayerPrefs.Save ();
					MainInstance ().totalSophistication += sophisticationGained;

					AndroidMessage message = AndroidMessage.Create ("Success", "Your progress has been restored!\n\nPlease re-launch the app.");
					message.ActionComplete += (obj) => {
						ExitingApp();
						Application.Quit();
					};
				}

			} else {
				AndroidMessage.Create ("Error", "There was an error redeeming this gift coupon.");
			}

			// Runs on every path, including unknown coupon types and a rejected progress amount.
			CryptoPlayerPrefs.Save ();

		}

		/// <summary>
		/// Starts at 1, so pack 1 is CAFE_AMERICAN. Reordering or inserting entries shifts every
		/// later value.
		/// </summary>
		public enum PACK_CAFES {
			CAFE_AMERICAN = 1,
			CAFE_ITALIAN,
			CAFE_MEXICAN,
			CAFE_CHINESE,
			CAFE_BRITISH,
			CAFE_GREEK,
			CAFE_AUSTRALIAN,
			CAFE_JAPANESE,
			CAFE_CANADIAN,
			CAFE_CUBAN,
			CAFE_FRENCH,
			CAFE_THAI,
			CAFE_GERMAN,
			CAFE_SPANISH,
			CAFE_JAMAICAN,
			CAFE_BRAZILIAN,
			CAFE_ARGENTINE,
			CAFE_INDIAN,
			CAFE_LEBANESE,
			CAFE_PERUVIAN,
			CAFE_KOREAN,
			CAFE_VIETNAMESE,
			CAFE_TURKISH,
			CAFE_MONGOLIAN,
			CAFE_PERSIAN,
			CAFE_INDONESIAN,
			CAFE_FILIPINO,
			CAFE_MOROCCAN,
			CAFE_AFGHAN,
			CAFE_ETHIOPIAN
		}

		public enum PACK_MUSIC
		{
			MUSIC_GENERAL = 0,
			MUSIC_LATIN_1,
			MUSIC_LATIN_2,
			MUSIC_MEDITERRANEAN,
			MUSIC_MEXICAN,
			MUSIC_BRITISH,
			MUSIC_AUSTRALIAN,
			MUSIC_ASIAN,
			MUSIC_GERMAN,
			MUSIC_JAMAICAN,
			MUSIC_INDIAN,
			MUSIC_MIDDLE_EASTERN,
			MUSIC_AFRICAN
		}

		public enum SOUP_COLORS
		{
			SOUP_RED = 1,
			SOUP_YELLOW,
			SOUP_BROWN
		}
	}
}
