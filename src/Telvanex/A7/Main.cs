/*
 * Holds the shared state of the game's main controller, one part of a partial class built on
 * CandyBase: store product identifiers, camera references, saved game state as JSON, hint counters
 * and reward amounts, starting pack and level, audio flags, ad thresholds and an embedded level
 * table. Each line of the level string gives pack, level, scrambled letters, a keyword or 0 for
 * none, then the accepted words. For example, "1,1,TCA,CAT,CAT,ACT" has keyword CAT and accepts
 * CAT and ACT. The _packLevels field is keyed by pack number, then level number, and holds a hash
 * for each level.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using SimpleJSON_Candy;

namespace Telvanex.A7
{	
	public partial class Main : CandyBase
	{
		/// <summary>
		/// The five store product identifiers share one prefix and differ only in their final
		/// number.
		/// </summary>
		public const string IAP1 = "com.telvanex.apollo7.iap1";
		public const string IAP2 = "com.telvanex.apollo7.iap2";
		public const string IAP3 = "com.telvanex.apollo7.iap3";
		public const string IAP4 = "com.telvanex.apollo7.iap4";
		public const string IAP5 = "com.telvanex.apollo7.iap5";

		[HideInInspector]
		public Camera mainCamera;

		[HideInInspector]
		public UnityStandardAssets.ImageEffects.BlurOptimized mainCameraBlur;

		[HideInInspector]
		public Camera overlayCamera;

		[HideInInspector]
		public JSONClass gameState;

		[HideInInspector]
		public bool gameCompletedBefore;

		private int _totalSophistication;
		
		private int _hintCount;

		// counter that resets to update visual hintCount
		private int _hintsRewardedNeededToBeDisplayed;

		// pack review rewards
		public int hintsRewardedForPackCompletion;

		// rewarded video while playing
		public int hintsRewardedForKeyword;
		public int hintsRewardedForDeepNotification;
		public int maxTotalHintsFromDeepNotification;

		// initial
		public int startHints;
		public int startPack;
		public int startLevel;
	
		public int kSuperlativesWordLengthMinimum;
		public int kSuperlativesIncorrectGuessesMinimum;
		public int kSuperlativesSecondsWithoutTouch;

		/// <summary>
		/// Starts as an empty array rather than null, so reading its Length gives zero before any
		/// titles are assigned.
		/// </summary>
		public string[] levelTitles = new string[0];
		
		public float packCellScaleXFactor = 1.4f;

		// audio
		public bool musicOn = true;
		public bool soundEffectsOn = true;
		public bool voiceEffectsOn = true;

		// iap
		public bool storeInited;

		// Select this many levels from the first packs:
		public int packForReviewRope = 1;

		// Integers are safe: Key: "pack_number": Value: "level_number" : Hash
		private Dictionary<int, Dictionary<int, Dictionary<string, object>>> _packLevels = 
			new Dictionary<int, Dictionary<int, Dictionary<string, object>>>();
			
		public int playtimeMinutesBeforeAds = 120;
		public int packBeforeAds = 3;
		
		#region IAP
		
		// Products catalog
		private static Dictionary<string, Dictionary<string, string>> _productInfoDict =
			new Dictionary<string, Dictionary<string, string>>();
		
		#endregion
		
		/// <summary>
		/// The embedded table holds 17 level lines: 3 in pack 1, 7 in pack 2 and 7 in pack 3.
		/// </summary>
		private int _totalGameLevels;
		
		// Level data, one level a line: pack,level,letters,keyword (or 0),solutions...
		private string _data =
			"1,1,TCA,CAT,CAT,ACT\n" +
			"1,2,AET,0,TEA,EAT,ATE\n" +
			"1,3,ONW,NOW,NOW,OWN,WON\n" +
			"2,1,PUOS,SOUP,SOUP,OPUS,UPS\n" +
			"2,2,TRSA,0,STAR,RATS,ARTS,ART,RAT,TAR,SAT\n" +
			"2,3,PILS,LIPS,LIPS,SLIP,LIP,SIP\n" +
			"2,4,NOET,0,NOTE,TONE,ONE,TEN,TOE\n" +
			"2,5,ILEM,LIME,LIME,MILE,LIE\n" +
			"2,6,ANEM,0,NAME,MEAN,MAN,MEN\n" +
			"2,7,SAPT,PAST,PAST,TAPS,SPAT,SAP,TAP\n" +
			"3,1,TSEA,EAST,EAST,SEAT,EATS,TEAS,SEA,EAT,TEA\n" +
			"3,2,NLPA,PLAN,PLAN,NAP,PAN,PAL,LAP\n" +
			"3,3,OCAT,TACO,TACO,COAT,OAT,COT\n" +
			"3,4,NEBA,0,BEAN,BAN,NAB\n" +
			"3,5,ICER,RICE,RICE,ICE,IRE\n" +
			"3,6,ONRC,0,CORN,CON,NOR\n" +
			"3,7,AEMT,MEAT,MEAT,TEAM,MATE,TAME,MAT\n";
		
		// Starting scene references
		private bool _mainStarted;
		private GameObject _background;
		private GameObject _currentHintCountText;

		private Tween _bgFadeOutTween;
		private Tween _bgFadeInTween;


	}
		
}
