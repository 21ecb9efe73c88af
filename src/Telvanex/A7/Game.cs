/*
 * Runs the word-swipe level screen. Letters sit on a circle in the soup bowl, the player drags
 * across them to spell a word, and the word is checked against the level's solutions, which are
 * shown as rows of letter boxes on a board. Each frame, Update either feeds touches to
 * CheckNoodleTouch, CheckForTap and ClearNoodleTouch, or runs the fade-out of the drawn path
 * chosen by ShowNeutral, ShowIncorrect or ShowSolution; the solution fade ends in AdvanceLevel
 * once every word is solved. Per-level progress (solved words, hint prefixes, letter order,
 * keyword) lives in Main's gameState under "pack{p}level{l}": SaveGame writes it and SetupLevel
 * restores it. StartAfterStart must have resolved the scene objects before InitAndShow or
 * SetupLevel run, and a completed level moves through NextLevel, IncrementLevel and then
 * FadeInNewLevel or PackComplete and PackIntro.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;

namespace Telvanex.A7 {
	public class Game : CandyScene {
		/// <summary>
		/// Assigned in Start, so other components reach the running game scene through it.
		/// </summary>
		public static Game instance;
		public Color answerBoxNormalColor, answerBoxKeywordColor, answerBoxHintColor, answerBoxDuplicateColor, answerBoxTextDuplicateColor; 
		/// <summary>
		/// World-space points of the current drag path. Update treats a non-empty list as a path
		/// still being drawn or faded, and replaces it with a new empty list when a fade ends.
		/// </summary>
		public List<Vector3> bezierPoints;
		public Color bezierNormalColor, bezierNeutralColor, bezierIncorrectColor, bezierSolutionColor;
		/// <summary>
		/// Widths are in the units given to Noodle.DrawNoodle; bezierClearAnimationDuration sets
		/// every fade speed, so a width or alpha of 1 drains to 0 in that many seconds.
		/// </summary>
		public float bezierNormalWidth, bezierNeutralMinWidth, bezierIncorrectMaxWidth, bezierClearAnimationDuration;
		public AudioClip[] sinkLetterSounds;
		public AudioClip neutralSound, incorrectSound, solutionSound, keywordSound, hintSound, stirSound;

		GameObject _inProgress, _inProgressText;
		/// <summary>
		/// Stays null until StartAfterStart assigns string.Empty through the property; the setter
		/// calls Trim, so it cannot take null.
		/// </summary>
		string _currentWord = null;
		float _lastTimeTouched;
		int _currentGuesses;
		public string shallowNotificationWord;
		public bool levelIncremented = false;

		/// <summary>
		/// Setting the word also updates the in-progress label. It is visible only when the word
		/// has non-whitespace text, and it is 100 plus 80 units per character wide, so "SOUP" gives
		/// 420.
		/// </summary>
		public string currentWord {
			get {
				return _currentWord;
			}
			set {
				_currentWord = value;
				_inProgress.SetActive (!_currentWord.Trim ().Equals (string.Empty));
				_inProgressText.GetComponent<UnityEngine.UI.Text> ().text = _currentWord;

				if (_inProgress.activeSelf) {
					float length = 100 + _currentWord.Length * 80;
					RectTransform rectTransform = _inProgress.GetComponent<RectTransform> ();
					rectTransform.sizeDelta = new Vector2 (length, rectTransform.sizeDelta.y);
				}
			}
		}

		/// <summary>
		/// 1-based level within the current pack; it is shown after "#" in the title, and
		/// IncrementLevel wraps it back to 1.
		/// </summary>
		public int currentLevel;
		/// <summary>
		/// Letters in their current circle order. Stir rewrites it so a saved game brings back the
		/// stirred layout.
		/// </summary>
		string[] _currentChars;
		/// <summary>
		/// The one solution that gets the keyword sound and hint reward, and that hints and the
		/// notification word leave until last.
		/// </summary>
		string _currentKeyword;
		string[] _levelSolutions;
		/// <summary>
		/// Set form of _levelSolutions, used for the membership tests on finished drags.
		/// </summary>
		HashSet<string> _levelSolutionsSet;
		HashSet<string> _currentSolved;
		/// <summary>
		/// Maps a solution to the prefix of it that hints have revealed so far, for example "SO"
		/// for "SOUP".
		/// </summary>
		Dictionary<string,string> _currentHints;
		/// <summary>
		/// For each solution, its letter boxes in letter order; Hint reveals box index k for the
		/// k-th hinted letter.
		/// </summary>
		Dictionary<string,AnswerBox[]> _currentAnswerBoxes;
		List<SoupNoodle> _currentSoupNoodles;
		/// <summary>
		/// Counters for the staggered +1 hint reward: the number still to add, and the number shown
		/// so far (this picks the sound).
		/// </summary>
		int _hintsAnimating, _hintsAnimatedSoFar;

		GameObject _blackboard, _noodleCanvas, _answerCanvas, _levelTitle, _kSuperlative, _hintButton, _devButton, _soupBowl, _jpHand;
		SpriteRenderer _soupPlateSpriteRenderer;

		/// <summary>
		/// Distance from the bowl centre to each letter's centre; InitAndShow computes it and
		/// SetupLevel and Stir reuse it.
		/// </summary>
		float _noodlePositionRadius;
		Noodle _noodle;
		bool _dragging, _wasTouched;
		Color _currentBezierColor;
		float _currentBezierWidth;
		/// <summary>
		/// Only one fade runs at a time. While any flag is set, Update ignores touches and animates
		/// the fade for that outcome.
		/// </summary>
		bool _clearBezierNeutral, _clearBezierIncorrect, _clearBezierSolution;

		AudioSource _gameAudioSource;

		/// <summary>
		/// Tweens found by id in StartAfterStart and restarted in StartLevel and AdvanceLevel.
		/// </summary>
		Tween _soupTweenIn, _handTweenIn;

		Dictionary<string,Sprite> _kSuperlativeSprites, _superlativeSprites, _packIconSprites;
		/// <summary>
		/// World y of the level blackboard before PackComplete moves it off-screen; PackIntro and
		/// GoHome move it back with this value.
		/// </summary>
		float _blackBoardY;

		/// <summary>
		/// Points total shown in the celebration panel, counted up one step at a time by
		/// IncrementSophisticationByOne.
		/// </summary>
		int _currentSophistication;
		/// <summary>
		/// Points still to be added to the shown total. SaveIncrementedLevel sets it to the pack's
		/// reward, but only on the newest open level.
		/// </summary>
		int _sophisticationAnimating;
		/// <summary>
		/// True once the awarded total has been written to prefs, so Shortcut does not write it a
		/// second time.
		/// </summary>
		bool _sophisticationUpdated;

		/// <summary>
		/// True from NextLevel until the celebration ends or is skipped. While it is set, a touch
		/// start skips straight to the next level.
		/// </summary>
		bool _shortcutPossible;

		DateTime _tapsStarted;
		int _tapCount;
		/// <summary>
		/// Counts quick single-letter taps. When it reaches 3 the setter resets it to 0 and shows
		/// the swipe hint popup.
		/// </summary>
		public int tapCount {
			get { 
				return _tapCount;
			}
			set {
				_tapCount = value;
				if (value == 3) {
					_tapCount = 0;
					SwipeWarn.instance.Show ();
				}
			}
		}
		/// <summary>
		/// The last incorrect word. Guessing the same incorrect word twice in a row can bring up
		/// the dictionary disclaimer.
		/// </summary>
		string _previouslyGuessedWord;

		public bool wasTouched {
			get { 
				return _wasTouched;
			}
			set {
				_wasTouched = value;
			}
		}
		UnityEngine.UI.Button _stirButton;
		int _stirPopCount;
		/// <summary>
		/// Stir sets this to the number of noodles. When it is set back to zero, the stir button is
		/// enabled again and interaction is unblocked.
		/// </summary>
		public int stirPopCount {
			get { 
				return _stirPopCount;
			}
			set {
				_stirPopCount = value;
				if (_stirPopCount == 0) {
					_stirButton.interactable = true;
					CandyBase.UnblockInteraction ();
				}
			}
		}

		/// <summary>
		/// The furthest pack and level in prefs, read when a level is finished. Matching the level
		/// just played means it was the newest open level and earns points.
		/// </summary>
		int _sophisticationPack, _sophisticationLevel;

		bool _started;
		/// <summary>
		/// Start only records the instance and raises a flag; the scene lookups run in
		/// StartAfterStart on the first Update.
		/// </summary>
		void Start () {
			instance = this;
			_started = true;
		}
		/// <summary>
		/// Resolves scene objects by exact name. GameObject.Find returns only active objects, so
		/// each named object must be active at that point.
		/// </summary>
		void StartAfterStart () {
			_gameAudioSource = GetComponent<AudioSource> ();

			_blackboard = GameObject.Find ("Game Blackboard");
			_noodleCanvas = GameObject.Find ("Noodle Canvas");
			_answerCanvas = GameObject.Find ("Answer Canvas");
			_levelTitle = GameObject.Find ("Game Level Title");
			_inProgress = GameObject.Find ("InProgress");
			_inProgressText = GameObject.Find ("InProgress Text");
			_kSuperlative = GameObject.Find ("kSuperlative");
			_hintButton = GameObject.Find ("Hint Button");
			_devButton = GameObject.Find ("Dev Advance Button");
			_soupBowl = GameObject.Find ("Soup Bowl");
			_jpHand = GameObject.Find ("JP's Hand");
			_stirButton = GameObject.Find ("Stir Button").GetComponent<UnityEngine.UI.Button> ();

			// This needs _inProgress and _inProgressText found first, because the property setter
			// uses both.
			currentWord = string.Empty;
			_dragging = false;
			_wasTouched = false;
			bezierPoints = new List<Vector3> ();
			_noodle = GameObject.Find ("Noodle").GetComponent<Noodle> ();

			_soupPlateSpriteRenderer = GameObject.Find ("Soup Bowl").GetComponent<SpriteRenderer> ();
			// Picks the bowl's entry tween by its id from the DOTweenAnimation components on the
			// bowl.
			foreach (DOTweenAnimation anim in GameObject.Find ("Soup Bowl").GetComponents<DOTweenAnimation> ()) {
				if (anim.tween.id.Equals ("Soup_IN")) {
					_soupTweenIn = anim.tween;
					break;
				}
			}
			foreach (DOTweenAnimation anim in GameObject.Find ("JP's Hand").GetComponents<DOTweenAnimation> ()) {
				if (anim.tween.id.Equals ("JP_IN")) {
					_handTweenIn = anim.tween;
					break;
				}
			}

			// Sprites are indexed by asset name; Dictionary.Add throws if two sprites share a
			// name.
			Sprite[] kSuperlativeSprites = Resources.LoadAll<Sprite> ("Sprites/kSuperlatives");
			_kSuperlativeSprites = new Dictionary<string, Sprite> ();
			for (int si = 0; si < kSuperlativeSprites.Length; si++) {
				_kSuperlativeSprites.Add (kSuperlativeSprites [si].name, kSuperlativeSprites [si]);
			}

			Sprite[] superlativeSprites = Resources.LoadAll<Sprite> ("Sprites/superlatives");
			_superlativeSprites = new Dictionary<string, Sprite> ();
			for (int si = 0; si < superlativeSprites.Length; si++) {
				_superlativeSprites.Add (superlativeSprites [si].name, superlativeSprites [si]);
			}

			// Both icon sheets go into one dictionary, but only sprites whose names carry the
			// pack-completion prefix are kept; PackComplete and PackIntro look them up by that
			// prefix plus the pack number.
			Sprite[] packIconSprites1 = Resources.LoadAll<Sprite> ("Sprites/cafeIcons_1");
			Sprite[] packIconSprites2 = Resources.LoadAll<Sprite> ("Sprites/cafeIcons_2");
			_packIconSprites = new Dictionary<string, Sprite> ();
			for (int pic = 0; pic < packIconSprites1.Length; pic++) {
				string name = packIconSprites1 [pic].name; 
				if (name.StartsWith ("a7_icon_completion_pack")) {
					_packIconSprites.Add (name, packIconSprites1 [pic]);
				}
			}
			for (int pic = 0; pic < packIconSprites2.Length; pic++) {
				string name = packIconSprites2 [pic].name; 
				if (name.StartsWith ("a7_icon_completion_pack")) {
					_packIconSprites.Add (name, packIconSprites2 [pic]);
				}
			}
		}

		/// <summary>
		/// The first frame runs deferred setup. After that, touches are accepted only when a
		/// celebration skip is possible, or when Main exists, interaction is not blocked, no popup
		/// is open and no fade is running.
		/// </summary>
		void Update () {
			if (_started) {
				_started = false;
				StartAfterStart ();
			}

			if (_shortcutPossible || (Main.MainInstance() != null && (!CandyBase.IsInteractionBlocked () && CandyBase.instance.currentPopup == null) && !_clearBezierNeutral && !_clearBezierIncorrect && !_clearBezierSolution)) {
				// Stays zero unless a touch began or a drag was in progress this frame; with
				// several touches the last one processed wins.
				Vector3 currentPosition = Vector3.zero;
				foreach (Touch touch in Input.touches) {
					// Every frame of a drag re-runs the letter hit test, so letters are added
					// while the finger moves, not only on touch down.
					if (touch.phase == TouchPhase.Began || _dragging) {
						if (_shortcutPossible) {
							Shortcut ();
						} else {
							_wasTouched = true;
							currentPosition = touch.position;
							CheckNoodleTouch (currentPosition);
						}
					}
					// On release, the tap counter is checked first while bezierPoints still holds
					// the path, and then the spelled word is judged.
					if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
						if (_wasTouched) {
							CheckForTap (currentPosition);
							_wasTouched = false;
							ClearNoodleTouch ();
						}
					}
				}
				// Redraws the live path, including a segment out to the finger, at normal width
				// and colour.
				if (_dragging) {
					DrawBezier (currentPosition, bezierNormalWidth, bezierNormalColor);
				}
			} else if (bezierPoints.Count > 0) {
				if (_clearBezierNeutral) {
					// The neutral fade thins the path by deltaTime/duration per frame. DrawBezier
					// stores the new width, so the next frame continues from it; a width of 0.3
					// with a duration of 0.5 s is gone after 0.15 s.
					float currentWidth = _currentBezierWidth - (Time.deltaTime / bezierClearAnimationDuration);
					DrawBezier (bezierPoints [bezierPoints.Count - 1], currentWidth, _currentBezierColor);
					if (currentWidth <= 0.0) {
						_clearBezierNeutral = false;
						bezierPoints = new List<Vector3> ();
						_noodle.Clear ();
					}
				} else if (_clearBezierIncorrect) {
					// The incorrect fade widens the path by (max - normal)/duration per second
					// while alpha drops by 1/duration. With normal 0.2, max 0.6 and duration 0.5,
					// the path reaches width 0.6 just as alpha reaches 0.
					float currentWidth = _currentBezierWidth + ((bezierIncorrectMaxWidth - bezierNormalWidth) * Time.deltaTime / bezierClearAnimationDuration);
					float alpha = _currentBezierColor.a - (Time.deltaTime / bezierClearAnimationDuration);
					Color currentColor = new Color (_currentBezierColor.r, _currentBezierColor.g, _currentBezierColor.b, alpha);
					DrawBezier (bezierPoints [bezierPoints.Count - 1], currentWidth, currentColor);
					if (alpha <= 0.0) {
						_clearBezierIncorrect = false;
						bezierPoints = new List<Vector3> ();
						_noodle.Clear ();
					}
				} else if (_clearBezierSolution) {
					// The solution fade keeps the normal width and fades only alpha. When it ends
					// with every solution found, the solved set is emptied first so the completion
					// check cannot fire again next frame.
					float alpha = _currentBezierColor.a - (Time.deltaTime / bezierClearAnimationDuration);
					Color currentColor = new Color (_currentBezierColor.r, _currentBezierColor.g, _currentBezierColor.b, alpha);
					DrawBezier (bezierPoints [bezierPoints.Count - 1], bezierNormalWidth, currentColor);
					if (alpha <= 0.0) {
						_clearBezierSolution = false;
						bezierPoints = new List<Vector3> ();
						_noodle.Clear ();
						if (_currentSolved.Count == _levelSolutions.Length) {
							_currentSolved = new HashSet<string> ();
							AdvanceLevel ();
						}
					}
				}
			} else {
				// With no path, any leftover fade flag is cleared here. This branch also catches a
				// level finished by Hint, where no path was drawn; the Length > 0 test stops an
				// empty solution list from counting as complete.
				_clearBezierNeutral = false;
				_clearBezierIncorrect = false;
				_clearBezierSolution = false;
				if (_levelSolutions.Length > 0 && _currentSolved.Count == _levelSolutions.Length) {
					_currentSolved = new HashSet<string> ();
					AdvanceLevel ();
				}
			}
		}


		/// <summary>
		/// Must run after StartAfterStart. The radius is half of (canvas width - one noodle width),
		/// both scaled, so every letter stays inside the canvas; a 600-wide canvas and a 100-wide
		/// noodle give 250.
		/// </summary>
		public void InitAndShow () {
			GameObject view = (GameObject)Instantiate (Resources.Load ("Prefabs/SoupNoodle"));
			_noodlePositionRadius = ((_noodleCanvas.transform.localScale.x * _noodleCanvas.GetComponent<RectTransform> ().rect.width) - (view.transform.localScale.x * view.GetComponent<RectTransform> ().rect.width)) / 2.0f;
			Destroy (view);

			SetupLevel (LevelSelect.instance.currentPack, currentLevel);

			// An onBoardStep of -1 means no onboarding is running; otherwise StartOnBoardLevel
			// starts the level later.
			if (JpOnboard.instance.onBoardStep == -1) {
				StartLevel ();
			}
		}

		void PlayAudioClip (AudioClip audioClip) {
			_gameAudioSource.PlayOneShot (audioClip);
		}

		/// <summary>
		/// Copies the stored points to z = -0.01, just in front of the z = 0 plane. The finger
		/// position is appended only while no fade runs, so a fade draws the stored path alone; the
		/// width and colour drawn become the starting values for the next fade step.
		/// </summary>
		void DrawBezier (Vector3 currentPosition, float width, Color color) {
			if (bezierPoints.Count == 0) {
				return;
			}

			_currentBezierColor = color;
			_currentBezierWidth = width;

			List<Vector3> points = new List<Vector3> ();
			foreach (Vector3 point in bezierPoints) {
				points.Add (new Vector3 (point.x, point.y, -0.01f));
			}
			if (currentPosition != points [points.Count - 1] && !_clearBezierNeutral && !_clearBezierIncorrect && !_clearBezierSolution) {
				Vector3 currentWorldPosition = Camera.main.ScreenToWorldPoint (currentPosition);
				points.Add (new Vector3 (currentWorldPosition.x, currentWorldPosition.y, -0.01f));
			}
			_noodle.DrawNoodle (points, width, color);
		}


		/// <summary>
		/// Rebuilds the whole level view for the given pack and level, using saved progress when it
		/// matches the current level definition. It places the letters, lays out the answer board,
		/// and then shows saved solved and hinted words.
		/// </summary>
		public void SetupLevel (int pack, int level) {
			LevelSelect.instance.currentPack = pack;
			currentLevel = level;
			_levelTitle.GetComponent<UnityEngine.UI.Text> ().text = Main.MainInstance ().levelTitles [pack - 1] + " #" + level;
			_currentSolved = new HashSet<string> ();
			_currentHints = new Dictionary<string, string> ();

			string gameStateKey = "pack" + pack + "level" + level;
			string levelDefinition = Main.MainInstance ().LevelDefinitionForLevelAndPack (level, pack);
			// Saved progress is used only if its stored level definition equals the current one;
			// otherwise the level starts fresh with the default letters.
			if (Main.MainInstance ().gameState [gameStateKey] != null && levelDefinition.Equals ((string)Main.MainInstance().gameState[gameStateKey]["levelDefinition"])) {
				int countSolved = Main.MainInstance ().gameState [gameStateKey] ["solved"] == null ? 0 : ((SimpleJSON_Candy.JSONArray) Main.MainInstance().gameState[gameStateKey]["solved"]).Count;
				for (int i = 0; i < countSolved; i++) {
					_currentSolved.Add ((string)((SimpleJSON_Candy.JSONArray) Main.MainInstance().gameState[gameStateKey]["solved"])[i]);
				}

				foreach (string key in ((SimpleJSON_Candy.JSONClass)Main.MainInstance().gameState[gameStateKey]["hinted"]).m_Dict.Keys) {
					_currentHints.Add (key, (string)Main.MainInstance().gameState[gameStateKey]["hinted"][key]);
				}

				int countChars = ((SimpleJSON_Candy.JSONArray)Main.MainInstance().gameState[gameStateKey]["chars"]).Count;
				_currentChars = new string[countChars];
				for (int i = 0; i < countChars; i++) {
					_currentChars [i] = (string)((SimpleJSON_Candy.JSONArray)Main.MainInstance().gameState[gameStateKey]["chars"])[i];
				}
					
				_currentKeyword = (string)Main.MainInstance ().gameState[gameStateKey] ["keyword"];

// Debug output only; concatenating the collections prints their type names, not their contents.
CandyBase.DebugLog ("LOADED SOLVED (" + countSolved + "): " + _currentSolved + "\nLOADED HINTS (" + _currentHints.Keys.Count + "): " + _currentHints + "\nLOADED CHARS (" + countChars + "): " + _currentChars + "\nKEYWORD: " + _currentKeyword);
			} else {
				// Clone gives this level its own array, so Stir can reorder _currentChars without
				// touching Main's data.
				_currentChars = (string[])Main.MainInstance ().GetCharsForPackAndLevel (pack, level).Clone ();
				_currentKeyword = Main.MainInstance ().GetKeywordForPackAndLevel (pack, level);
				// Saving at once creates the gameState entry with its definition and levelStarted
				// = "false", which CheckNoodleTouch reads on the first touch.
				SaveGame ();
			}

			_levelSolutions = Main.MainInstance ().GetSolutionsForPackAndLevel (pack, level);
			_levelSolutionsSet = new HashSet<string> (_levelSolutions);
				
			// Removes the previous level's letter instances from the bowl and from the swipe
			// hint's mirror bowl; they are recognised by their instance name.
			foreach (Transform child in _noodleCanvas.transform) {
				if (child.gameObject.name.Equals ("SoupNoodle(Clone)")) {
					Destroy (child.gameObject);
				}
			}
			foreach (Transform child in SwipeWarn.instance.soupCanvas.transform) {
				if (child.gameObject.name.Equals ("SoupNoodle(Clone)")) {
					Destroy (child.gameObject);
				}
			}

			// Letters start at the top (π/2) and step 2π/n counter-clockwise; six letters land at
			// 90°, 150°, 210°, 270°, 330° and 30°.
			float currentAngle = (Mathf.PI) / 2.0f;
			float angleChange = ((2.0f * Mathf.PI) / _currentChars.Length);
			int angleMultiplier = 0;

			float size = 1.1f;
			// More than five letters are drawn at size 0.9 instead of 1.1 so they fit on the
			// circle.
			if (_currentChars.Length > 5) {
				size = 0.9f;
			}

			_currentSoupNoodles = new List<SoupNoodle> ();
			int letterCount = 0;
			foreach (string letter in _currentChars) {
				GameObject noodle = (GameObject)Instantiate (Resources.Load ("Prefabs/SoupNoodle"));
				noodle.GetComponent<SoupNoodle> ().letterOrder = letterCount;
				noodle.GetComponent<UnityEngine.UI.Text> ().text = letter;
				noodle.GetComponent<UnityEngine.UI.Text> ().font = Resources.Load<Font> ("Fonts/noodle_" + ((int)Main.MainInstance ().SoupForPack ((Main.PACK_CAFES)LevelSelect.instance.currentPack)) + "_209");
				noodle.transform.SetParent (_noodleCanvas.transform);
				noodle.transform.localScale = new Vector3 (CandyBase.instance.transform.localScale.x * noodle.transform.localScale.x * size, CandyBase.instance.transform.localScale.y * noodle.transform.localScale.y * size, 1.0f);

				// Random tilt below 12°, with the sign alternating by index (even negative, odd
				// positive). Random.Range(0, 100) on ints yields 0..99, so the largest tilt is
				// 11.88°.
				float rotation = (letterCount % 2 == 0 ? -1.0f : 1.0f) * (12.0f * UnityEngine.Random.Range (0, 100) / 100.0f);
				noodle.transform.localRotation = Quaternion.Euler (new Vector3 (0.0f, 0.0f, rotation));

				float currentAngleAtStep = currentAngle + (angleChange * angleMultiplier);

				float cosValue = Mathf.Cos (currentAngleAtStep);
				float sinValue = Mathf.Sin (currentAngleAtStep);

				float x = cosValue * _noodlePositionRadius;
				float y = sinValue * _noodlePositionRadius;

				noodle.transform.localPosition = new Vector3 (x, y, 0.0f);
				_currentSoupNoodles.Add (noodle.GetComponent<SoupNoodle> ());

				angleMultiplier++;

				// During onboarding, a matching copy of each letter is placed on the onboarding
				// canvas with the same transform.
				if (JpOnboard.instance.onBoardStep != -1) {
					GameObject onBoardNoodle = (GameObject)Instantiate (Resources.Load ("Prefabs/SoupNoodle"));
					onBoardNoodle.GetComponent<SoupNoodle> ().letterOrder = letterCount;
					onBoardNoodle.GetComponent<UnityEngine.UI.Text> ().text = letter;
					onBoardNoodle.GetComponent<UnityEngine.UI.Text> ().font = noodle.GetComponent<UnityEngine.UI.Text> ().font;
					onBoardNoodle.transform.SetParent (GameObject.Find ("JP Onboard Noodle Canvas").transform);
					onBoardNoodle.transform.localScale = noodle.transform.localScale;
					onBoardNoodle.transform.localPosition = noodle.transform.localPosition;
					onBoardNoodle.transform.localRotation = noodle.transform.localRotation;
				}

				// A mirror copy is always placed on the swipe hint's soup canvas. Stir later finds
				// it by letterOrder and moves it to match.
				GameObject soupViewNoodle = (GameObject)Instantiate (Resources.Load ("Prefabs/SoupNoodle"));
				soupViewNoodle.GetComponent<SoupNoodle> ().letterOrder = letterCount;
				soupViewNoodle.GetComponent<UnityEngine.UI.Text> ().text = letter;
				soupViewNoodle.GetComponent<UnityEngine.UI.Text> ().font = noodle.GetComponent<UnityEngine.UI.Text> ().font;
				soupViewNoodle.transform.SetParent (SwipeWarn.instance.soupCanvas.transform);
				soupViewNoodle.transform.localScale = noodle.transform.localScale;
				soupViewNoodle.transform.localPosition = noodle.transform.localPosition;
				soupViewNoodle.transform.localRotation = noodle.transform.localRotation;

				letterCount++;
			}

			// Answer board layout. More than 16 solutions use 3 columns, 4 to 16 use 2, and up to
			// 3 use 1; for example, 7 words give 2 columns of ceil(7/2) = 4 rows.
			foreach (Transform child in _answerCanvas.transform) {
				Destroy (child.gameObject);
			}
			int solutionsCount = _levelSolutions.Length;
			const int columnsMax = 16;
			const int rowsMax = 3;
			int columns = solutionsCount > columnsMax ? rowsMax : (solutionsCount > rowsMax ? 2 : 1);
			int rows = (int)Math.Ceiling ((float)solutionsCount / (float)columns);

			float answerBoxScaleCompensator = 1.15f;
			float answerCanvasWidth = _answerCanvas.transform.GetComponent<RectTransform> ().rect.width;
			float answerCanvasHeight = _answerCanvas.transform.GetComponent<RectTransform> ().rect.height;

			// Words fill the board column by column (index col*rows + row). The total adds up the
			// longest word in each column, so lengths 3,4,5,3 | 6,3,4 give 5 + 6 = 11.
			int maxWordLengthTotal = 0;
			for (int col = 0; col < columns; col++) {
				int maxWordLengthInColumn = 0;
				for (int row = 0; row < rows; row++) {
					if (col * rows + row < solutionsCount) {
						int wordLength = _levelSolutions [col * rows + row].Length;
						if (wordLength > maxWordLengthInColumn) {
							maxWordLengthInColumn = wordLength;
						}
					}
				}
				maxWordLengthTotal += maxWordLengthInColumn;
			}

			// A temporary answer box supplies the design size of its "Letter Box" sprite; it is
			// destroyed after layout.
			GameObject answerBox = (GameObject)Instantiate (Resources.Load ("Prefabs/AnswerBox"));
			SpriteRenderer answerBoxLetterBoxSpriteRenderer = null;
			foreach (SpriteRenderer answerBoxSpriteRenderer in answerBox.GetComponentsInChildren<SpriteRenderer>()) {
				if (answerBoxSpriteRenderer.gameObject.name.Equals ("Letter Box")) {
					answerBoxLetterBoxSpriteRenderer = answerBoxSpriteRenderer;
				}
			}
			float answerBoxDesignWidth = answerBoxLetterBoxSpriteRenderer.transform.localScale.x;
			float answerBoxDesignHeight = answerBoxLetterBoxSpriteRenderer.transform.localScale.y;

			// The width budget divides the canvas by the total letters, plus half a box between
			// columns, plus one box of margin; a width of 1100 with 11 letters and 2 columns gives
			// 1100 / 12.5 = 88. The height budget is canvas height / (rows + 1).
			float letterBoxWidth = (answerCanvasWidth / (maxWordLengthTotal + ((columns - 1) / 2.0f) + 1.0f));
			float letterBoxHeight = (answerCanvasHeight / (rows + 1));

			CandyBase.DebugLog ("AW: " + answerCanvasWidth + " -- LBW: " + letterBoxWidth + " -- DW: " + answerBoxDesignWidth + "\nAH: " + answerCanvasHeight + " -- LBH: " + letterBoxHeight + " -- DH: " + answerBoxDesignHeight);

			bool filledWidth = true;
			// The tighter side wins. If the width-based scale divided by 1.15 is still larger than
			// the height-based scale, height limits and the width is derived from it; otherwise
			// the height is derived from the width.
			if ((letterBoxWidth / answerBoxDesignWidth) / answerBoxScaleCompensator > (letterBoxHeight / answerBoxDesignHeight)) {
				letterBoxWidth = answerBoxDesignWidth * (letterBoxHeight / answerBoxDesignHeight);
				filledWidth = false;
			} else {
				letterBoxHeight =  answerBoxDesignHeight * (letterBoxWidth / answerBoxDesignWidth);
			}
			// Box width is capped at a sixth of the canvas width, with height scaled to match. A
			// lone 3-letter word on a 600-wide canvas would get 150 and is capped to 100.
			float maxColumnWidth = answerCanvasWidth / 6f;
			if (letterBoxWidth > maxColumnWidth) {
				letterBoxHeight *= maxColumnWidth / letterBoxWidth;
				letterBoxWidth = maxColumnWidth;
			}
			// When width fills, the scale takes the 1.15 compensator off the width ratio; when
			// height limits, it is the height ratio. Both are then multiplied by this object's x
			// scale.
			float scale = (letterBoxWidth / answerBoxDesignWidth) / answerBoxScaleCompensator;
			if (!filledWidth) {
				scale = (letterBoxHeight / answerBoxDesignHeight);
			}
			scale *= transform.localScale.x;

			CandyBase.DebugLog ("SCALE: " + scale);

			_currentAnswerBoxes = new Dictionary<string, AnswerBox[]> ();
			float startX = -(answerCanvasWidth / 2.0f);
			float startY = answerCanvasHeight / 2.0f;
			// Leftover height is split evenly between rows. With a height of 500, 4 rows and boxes
			// 88 high, each row gains 37, and row 0 is centred at 250 - 44 - 18.5 = 187.5.
			float perRowExtraY = (answerCanvasHeight - (letterBoxHeight * rows)) / rows;
			// When height limits the layout, boxes are spaced 1.15 times their fitted width apart.
			float boxWidth = letterBoxWidth;
			if (!filledWidth) {
				boxWidth *= answerBoxScaleCompensator;
			}
			for (int col = 0; col < columns; col++) {
				float nextStartX = startX;
				float maxColumnWidthFound = 0.0f;
				for (int row = 0; row < rows; row++) {
					if (col * rows + row < solutionsCount) {
						string word = _levelSolutions [col * rows + row];
						bool isKeyword = word.Equals (_currentKeyword);
						float y = startY - (row * letterBoxHeight) - (row * perRowExtraY) - (letterBoxHeight / 2.0f) - (perRowExtraY / 2.0f);
						_currentAnswerBoxes [word] = ShowAnswerBoxes (word, isKeyword, startX, y, boxWidth, scale);
						float columnWidth = (word.Length * boxWidth);
						if (maxColumnWidthFound < columnWidth) {
							maxColumnWidthFound = columnWidth;
						}
					}
				}
				// The next column starts after the widest word in this column plus half a box.
				startX = nextStartX + maxColumnWidthFound + (boxWidth / 2.0f);
			}
			// Second pass: every box moves right by one box width. A height-limited board with
			// several columns is also centred using half of its unused width.
			float xCompensator = boxWidth;
			CandyBase.DebugLog ("WFilled? " + filledWidth);
			if (!filledWidth && columns > 1) {
				xCompensator += (answerCanvasWidth - (boxWidth * (maxWordLengthTotal + ((columns - 1) / 2.0f) + 1.0f))) / 2.0f;
			}
			CandyBase.DebugLog ("AW: " + answerCanvasWidth + " -- LBW: " + letterBoxWidth + " -- DW: " + answerBoxDesignWidth + "\nAH: " + answerCanvasHeight + " -- LBH: " + letterBoxHeight + " -- DH: " + answerBoxDesignHeight + 
				"\nxtraMarginX: " + xCompensator + "\nperRowExtraY: " + perRowExtraY);
			float accumulatedXOffset = 0.0f;
			foreach (string word in _currentAnswerBoxes.Keys) {
				AnswerBox[] answerBoxes = _currentAnswerBoxes [word];
				foreach (AnswerBox ab in answerBoxes) {
					if (columns == 1) {
						// A single column centres each word on its own. With a width of 600, a box
						// of 100 and 3 letters, the offset is (600 - 100 - 300) / 2 = 100, so the
						// boxes sit at -100, 0 and 100.
						accumulatedXOffset = (answerCanvasWidth - xCompensator - (word.Length * boxWidth)) / 2.0f;
					}
					float newX = ab.gameObject.transform.localPosition.x + xCompensator + accumulatedXOffset;
					float newY = ab.gameObject.transform.localPosition.y;
					CandyBase.DebugLog ("ORIGINALX: " + ab.gameObject.transform.localPosition.x + " -- NEWX: " + newX + " -- CENT: " + accumulatedXOffset + "\nORIGINALY: " + ab.gameObject.transform.localPosition.y + " -- NEWY: " + newY);
					ab.gameObject.transform.localPosition = new Vector3 (newX, newY);
				}
			}
			Destroy (answerBox);

			// Shows restored progress without animation: solved words in full, and hinted words
			// only up to their revealed prefix.
			if (Main.MainInstance ().gameState [gameStateKey] != null) {
				foreach (string word in _levelSolutionsSet) {
					if (_currentSolved.Contains (word)) {
						foreach (AnswerBox ab in _currentAnswerBoxes[word]) {
							ab.ShowAnswer (false, false);
						}
					} else if (_currentHints.ContainsKey (word)) {
						for (int i = 0; i < _currentHints [word].Length; i++) {
							CandyBase.DebugLog ("AB Count: " + _currentAnswerBoxes [word].Length + "\nAB : " + _currentAnswerBoxes [word] [i].isHint);
							_currentAnswerBoxes [word] [i].isHint = true;
							_currentAnswerBoxes [word] [i].ShowAnswer (true, false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Creates one box per letter at startX + i * letterBoxWidth on a single row, scaled by the
		/// root scale times the fitted scale. The result is in letter order, so index i is the box
		/// for letter i.
		/// </summary>
		AnswerBox[] ShowAnswerBoxes (string solution, bool isKeyword, float startX, float startY, float letterBoxWidth, float letterBoxWidthHeightScale) {
			AnswerBox[] returnArray = new AnswerBox[solution.Length];
			for (int i = 0; i < solution.Length; i++) {
				string letter = solution.Substring (i, 1);
				GameObject answerBox = (GameObject)Instantiate (Resources.Load ("Prefabs/AnswerBox"));
				answerBox.transform.localScale = new Vector3 (CandyBase.instance.transform.localScale.x * letterBoxWidthHeightScale, CandyBase.instance.transform.localScale.y * letterBoxWidthHeightScale, 1.0f);
				answerBox.GetComponentInChildren<UnityEngine.UI.Text> ().text = letter;
				answerBox.transform.SetParent (_answerCanvas.transform);

				float x = startX + (i * letterBoxWidth);

				answerBox.transform.localPosition = new Vector3 (x, startY, 0.0f);
				returnArray [i] = answerBox.GetComponent<AnswerBox> ();
				returnArray [i].isKeyword = isKeyword;
				returnArray [i].order = i;
				returnArray [i].Init ();
			}
			return returnArray;
		}

		/// <summary>
		/// Onboarding entry point; starts the level with no fade.
		/// </summary>
		public void StartOnBoardLevel () {
			StartLevel (false, false);
		}

		/// <summary>
		/// Sets the bowl art from the pack's soup index and copies it to the swipe hint view. It
		/// restarts the bowl's entry tween and resets the guess count and idle timer used for
		/// kSuperlatives. Fades the answer boxes when asked, then picks the notification word, may
		/// show the review prompt, and shows the banner.
		/// </summary>
		void StartLevel (bool fade = false, bool toInsteadOfFrom = false) {
			_soupPlateSpriteRenderer.sprite = Resources.Load<Sprite> ("Sprites/SoupBowls/a7_soup_plate" + ((int)Main.MainInstance ().SoupForPack ((Main.PACK_CAFES)LevelSelect.instance.currentPack)));
			SwipeWarn.instance.soupPlateSpriteRenderer.sprite = _soupPlateSpriteRenderer.sprite;
			// On onboarding step 3 the tween is restarted through DOTween's global id lookup
			// instead of the stored reference.
			if (JpOnboard.instance.onBoardStep == 3) {
				DOTween.Restart ("Soup_IN");
			} else {
				_soupTweenIn.Restart ();
			}

			_currentGuesses = 0;
			_lastTimeTouched = Time.time;

			if (fade) {
				float fadeInDuration = .5f;
				foreach (string word in _currentAnswerBoxes.Keys) {
					foreach (AnswerBox ab in _currentAnswerBoxes[word]) {
						UnityEngine.UI.Text txt = ab.GetComponentInChildren<UnityEngine.UI.Text> ();
						// toInsteadOfFrom fades up to opaque, which SlideIn prepares by first
						// setting the boxes transparent; otherwise the boxes tween from
						// transparent to their current alpha.
						if (toInsteadOfFrom) {
							txt.DOFade (1.0f, fadeInDuration);
						} else {
							txt.DOFade (0.0f, fadeInDuration).From ();
						}
						foreach (SpriteRenderer sr in ab.GetComponentsInChildren<SpriteRenderer> ()) {
							if (toInsteadOfFrom) {
								sr.DOFade (1.0f, fadeInDuration);
							} else {
								sr.DOFade (0.0f, fadeInDuration).From ();
							}
						}
					}
				}
			}

			AssignNotificationWord ();

			if (CryptoPlayerPrefs.HasKey ("reviewRopeTimeThreshold")) {
				// The threshold was stored with DateTime.ToString in SaveIncrementedLevel and is
				// parsed back here. The prompt shows once UtcNow has passed it and the "should
				// show" flag is 1.
				if (DateTime.UtcNow.CompareTo (DateTime.Parse (CryptoPlayerPrefs.GetString ("reviewRopeTimeThreshold"))) > 0 && CryptoPlayerPrefs.GetInt ("reviewRopeShouldShow") == 1) {
					CandyBase.LogFlurryEvent ("Review Rope - Alert");
					JpReview.instance.Show ();
				}
			}

			CandyBase.instance.ShowBanner ();
		}

		/// <summary>
		/// Expects the gameState entry for the level to exist, which SetupLevel ensures. The first
		/// touch of a level marks it started in memory (SaveGame later keeps that value) and logs
		/// the level with its 1-based overall number.
		/// </summary>
		public void CheckNoodleTouch (Vector3 position) {
			string levelKey = "pack" + LevelSelect.instance.currentPack + "level" + currentLevel;
			if (!Main.MainInstance().gameState[levelKey]["levelStarted"].AsBool) {
				Main.MainInstance ().gameState [levelKey] ["levelStarted"] = "true";
				int allLevelsCountDisplay = Main.MainInstance ().LevelsCountAtPackAndLevel (LevelSelect.instance.currentPack, currentLevel);
				CandyBase.LogFlurryEventWithParameters ("Progress - Level Started", new Dictionary<string,string> { { "Level", "" + (allLevelsCountDisplay + 1) } });
			}

			_dragging = true;
			// Only letters not yet hit in this drag are tested, so a letter cannot be added twice
			// in one word.
			foreach (Transform child in _noodleCanvas.transform) {
				if (child.gameObject.name.Equals ("SoupNoodle(Clone)")) {
					SoupNoodle noodle = child.gameObject.GetComponent<SoupNoodle> ();
					if (!noodle.touched) {
						noodle.CheckTouched (position);
					}
				}
			}
		}

		/// <summary>
		/// A release counts as a tap only when the path has exactly one point and the release is
		/// within 1 world unit of it. Elapsed seconds are rounded by Convert.ToInt64, so a gap of
		/// 1.4 s (rounds to 1) continues the sequence and 1.6 s (rounds to 2) resets it. Taps at 0,
		/// 0.8 and 1.3 s reach three and trigger the popup.
		/// </summary>
		void CheckForTap (Vector3 position) {
			if (bezierPoints.Count == 1) {
				Vector3 currentWorldPosition = Camera.main.ScreenToWorldPoint (position);
				float distance = Vector3.Distance (bezierPoints [0], new Vector3 (currentWorldPosition.x, currentWorldPosition.y, 0));
				float tolerance = 1.0f;
				int secondsBetweenTaps = 2;
				long differenceSeconds = Convert.ToInt64 ((DateTime.UtcNow - _tapsStarted).TotalSeconds);
				if (distance < tolerance) {
					if (tapCount == 0) {
						_tapsStarted = DateTime.UtcNow;
						tapCount++;
					} else if (differenceSeconds < secondsBetweenTaps) {
						tapCount++;
					} else {
						tapCount = 0;
					}
				} else {
					tapCount = 0;
				}
			} else {
				tapCount = 0;
			}
		}

		/// <summary>
		/// Judges the finished word. A found word plays neutral and flashes its boxes; a new
		/// solution is added to the solved set before ShowSolution, whose notification and
		/// completion logic rely on it; any other non-empty word is incorrect. Finally the word and
		/// every letter's touched flag are cleared.
		/// </summary>
		public void ClearNoodleTouch () {
			_dragging = false;

			if (_levelSolutionsSet.Contains (currentWord)) {
				tapCount = 0;
				if (_currentSolved.Contains (currentWord)) {
					ShowNeutral ();
					foreach (AnswerBox ab in _currentAnswerBoxes[currentWord]) {
						ab.ShowAlreadyFound ();
					}
				} else {
					_currentSolved.Add (currentWord);
					string solution = currentWord;
					ShowSolution (solution);
					ShowKSuperlativeAsNeeded (solution);
					CandyBase.LogFlurryEvent ("Progress - Correct Word");
				}
			} else if (!currentWord.Equals (string.Empty)) {
				ShowIncorrect (); 
				CandyBase.LogFlurryEvent ("Progress - Incorrect Word");
				// The disclaimer is considered only on the second identical wrong guess in a row;
				// the remembered word is cleared so a third guess starts a new pair.
				if (currentWord.Equals (_previouslyGuessedWord)) {
					_previouslyGuessedWord = string.Empty;
					// Shown from pack 3 onward, fewer than three times in total, and at least 24
					// hours after the last recorded showing.
					if (CryptoPlayerPrefs.GetInt ("dictionaryDisclaimerCount") < 3 && LevelSelect.instance.currentPack >= 3) {
						bool dateFlag = true;
						if (CryptoPlayerPrefs.HasKey ("dateOfLastDictionaryDisclaimer")) {
							DateTime lastDictionaryDisclaimer = DateTime.Parse (CryptoPlayerPrefs.GetString ("dateOfLastDictionaryDisclaimer"));
							dateFlag = DateTime.UtcNow.CompareTo (lastDictionaryDisclaimer.AddHours (24)) > 0;
						}
						if (dateFlag) {
							JpDictionaryDisclaimer.instance.Show ();
						}
					}
				} else {
					_previouslyGuessedWord = currentWord;
				}
			}
			currentWord = string.Empty;

			foreach (Transform child in _noodleCanvas.transform) {
				if (child.gameObject.name.Equals ("SoupNoodle(Clone)")) {
					SoupNoodle noodle = child.gameObject.GetComponent<SoupNoodle> ();
					noodle.touched = false;
				}
			}
		}

		/// <summary>
		/// ShowNeutral and ShowIncorrect start their fade by flag, count a guess, and restart the
		/// idle timer that ShowKSuperlativeAsNeeded measures.
		/// </summary>
		void ShowNeutral () {
			if (((Main)Main.instance).soundEffectsOn) {
				PlayAudioClip (neutralSound);
			}
			_clearBezierNeutral = true;
			_currentBezierColor = bezierNeutralColor;
			_currentGuesses++;
			_lastTimeTouched = Time.time;
		}

		void ShowIncorrect () {
			if (((Main)Main.instance).soundEffectsOn) {
				PlayAudioClip (incorrectSound);
			}
			_clearBezierIncorrect = true;
			_currentBezierColor = bezierIncorrectColor;
			_currentGuesses++;
			_lastTimeTouched = Time.time;
		}

		/// <summary>
		/// If the solved word was the notification word, another is picked. The keyword rewards
		/// hints only before the game has been completed and only on the furthest pack and level
		/// saved in prefs. The boxes animate, the solution fade starts, and progress is saved.
		/// </summary>
		void ShowSolution (string solution) {
			if (solution.Equals (shallowNotificationWord)) {
				AssignNotificationWord ();
			}
			if (solution.Equals (_currentKeyword)) {
				if (((Main)Main.instance).soundEffectsOn) {
					PlayAudioClip (keywordSound);
				}
				if (CryptoPlayerPrefs.GetString ("gameCompletedBefore").Equals ("false") && LevelSelect.instance.currentPack == CryptoPlayerPrefs.GetInt ("currentPack") && currentLevel == CryptoPlayerPrefs.GetInt ("currentLevel")) {
					CandyBase.LogFlurryEvent ("Hints Rewarded - Keyword Solve");
					AnimatePlusOne (Main.MainInstance ().hintsRewardedForKeyword);
				}
			} else if (((Main)Main.instance).soundEffectsOn) {
				PlayAudioClip (solutionSound);
			}
			foreach (AnswerBox ab in _currentAnswerBoxes[solution]) {
				ab.AnimateAnswer (false);
			}
			_clearBezierSolution = true;
			_currentBezierColor = bezierSolutionColor;

			SaveGame ();
		}

		/// <summary>
		/// Picks the first unsolved solution in list order, skipping the keyword unless it is the
		/// only word left. With [A, KEY, B] and {A} solved the result is B; with {A, B} solved it
		/// is KEY. It is empty when all are solved.
		/// </summary>
		void AssignNotificationWord () {
			shallowNotificationWord = "";
			foreach (string solution in _levelSolutions) {
				if (!_currentSolved.Contains (solution)) {
					if (!solution.Equals (_currentKeyword) || _currentSolved.Count() == _levelSolutions.Count() - 1) {
						shallowNotificationWord = solution;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Shuffles the letters to new places on the circle while interaction is blocked. The pop
		/// count it sets unblocks interaction once it falls back to zero.
		/// </summary>
		public void Stir () {
			if (!CandyBase.IsInteractionBlocked ()) {
				CandyBase.BlockInteraction ();
				stirPopCount = _currentSoupNoodles.Count;
				CandyBase.LogFlurryEvent ("Progress - Stir");
				if (((Main)Main.instance).soundEffectsOn) {
					PlayAudioClip (stirSound);
				}
				System.Random rnd = new System.Random ();
				List<SoupNoodle> noodles = null;
				bool shuffled = false;
				// Random-key ordering. Only with exactly three letters is every letter required to
				// move, and the shuffle retries until it does (2 of the 6 orders qualify); other
				// counts accept any order, including the same one.
				while (!shuffled) {
					noodles = _currentSoupNoodles.OrderBy (x => rnd.Next ()).ToList ();
					shuffled = true;
					if (noodles.Count == 3) {
						for (int nIndex = 0; nIndex < noodles.Count; nIndex++) {
							if (noodles [nIndex] == _currentSoupNoodles [nIndex]) {
								shuffled = false;
								break;
							}
						}
					}
				}
				_currentSoupNoodles = noodles;

				float currentAngle = (Mathf.PI) / 2.0f;
				float angleChange = ((2.0f * Mathf.PI) / _currentSoupNoodles.Count);
				int angleMultiplier = 0;
				foreach (SoupNoodle noodle in noodles) {
					float currentAngleAtStep = currentAngle + (angleChange * angleMultiplier);

					float cosValue = Mathf.Cos (currentAngleAtStep);
					float sinValue = Mathf.Sin (currentAngleAtStep);

					float x = cosValue * _noodlePositionRadius;
					float y = sinValue * _noodlePositionRadius;

					// Same angle and tilt rules as SetupLevel. Each letter receives its target
					// rotation and animates to its new spot, and _currentChars is rewritten in the
					// new order.
					float rotation = (angleMultiplier % 2 == 0 ? -1.0f : 1.0f) * (12.0f * UnityEngine.Random.Range (0, 100) / 100.0f);
					noodle.nextRotation = Quaternion.Euler (new Vector3 (0.0f, 0.0f, rotation));

					noodle.StirAndPopToPosition (new Vector3 (x, y, 0.0f));

					_currentChars [angleMultiplier] = noodle.gameObject.GetComponent<UnityEngine.UI.Text> ().text;
					// The mirror copy in the swipe hint view is matched by letterOrder and moved
					// at once, without animation.
					foreach (SoupNoodle n in SwipeWarn.instance.soupCanvas.GetComponentsInChildren<SoupNoodle>()) {
						if (n.letterOrder == noodle.letterOrder) {
							n.transform.localPosition = new Vector3 (x, y, 0.0f);
							n.transform.localRotation = noodle.nextRotation;
							break;
						}
					}

					angleMultiplier++;
				}
				SaveGame ();
			} else {
				_stirButton.interactable = true;
			}
		}

		/// <summary>
		/// Picks the same word AssignNotificationWord would and reveals its next letter. The
		/// revealed prefix length k selects solution[k], so "SO" for "SOUP" becomes "SOU" and box 2
		/// animates. Revealing the final letter counts the word as solved through ShowSolution.
		/// With no hints left, the store opens instead.
		/// </summary>
		public void Hint () {
			if (!CandyBase.IsInteractionBlocked ()) {
				if (Main.MainInstance ().hintCount > 0) {
					foreach (string solution in _levelSolutions) {
						if (!_currentSolved.Contains (solution)) {
							if (!solution.Equals (_currentKeyword) || _currentSolved.Count() == _levelSolutions.Count() - 1) {
								int hintsCount = 0;
								if (_currentHints.ContainsKey (solution)) {
									hintsCount = _currentHints [solution].Length;
									string nextLetter = solution.Substring (hintsCount, 1);
									_currentHints [solution] = _currentHints [solution] + nextLetter;
								} else {
									string nextLetter = solution.Substring (hintsCount, 1);
									_currentHints [solution] = nextLetter;
								}
								if (((Main)Main.instance).soundEffectsOn) {
									PlayAudioClip (hintSound);
								}
								if (hintsCount == solution.Length - 1) {
									_currentSolved.Add (solution);
									ShowSolution (solution);
								} else {
									_currentAnswerBoxes [solution] [hintsCount].AnimateAnswer (true);
									SaveGame ();
								}
								break;
							}
						}
					}
					// One hint is spent per call; first use and first time reaching zero are each
					// logged once, guarded by flags in prefs.
					Main.MainInstance ().hintCount--;
					int allLevelsCountDisplay = Main.MainInstance ().LevelsCountAtPackAndLevel (LevelSelect.instance.currentPack, currentLevel);
					int minutes = CandyBase.UserMinutesInApp ();
					if (!CryptoPlayerPrefs.HasKey ("userHasUsedHintsBefore")) {
						CandyBase.LogFlurryEventWithParameters ("Progress - Hint Used (First)", new Dictionary<string,string> { { "Level", "" + (allLevelsCountDisplay + 1) }, { "Minutes", "" + minutes } });
						CryptoPlayerPrefs.SetInt ("userHasUsedHintsBefore", 1);
						CryptoPlayerPrefs.Save ();
					} else {
						CandyBase.LogFlurryEventWithParameters ("Progress - Hint Used", new Dictionary<string,string> { { "Level", "" + (allLevelsCountDisplay + 1) } });
					}
					if (Main.MainInstance ().hintCount == 0 && !CryptoPlayerPrefs.HasKey ("userHasRunOutOfHintsBefore")) {
						CandyBase.LogFlurryEventWithParameters ("Progress - Zero Hint Balance (First)", new Dictionary<string,string> { { "Level", "" + (allLevelsCountDisplay + 1) }, { "Minutes", "" + minutes } });
						CryptoPlayerPrefs.SetInt ("userHasRunOutOfHintsBefore", 1);
						CryptoPlayerPrefs.Save ();
					}
				} else {
					Home.instance.Store ();
				}
			}
		}

		public void SetDevAdvanceButton (bool enabled) {
			_devButton.GetComponent<UnityEngine.UI.Button> ().enabled = false;
		}

		public void DevAdvance () {
			if (!CandyBase.IsInteractionBlocked ()) {
				CandyBase.DebugLog ("DEV ADVANCE");
			}
		}

		/// <summary>
		/// A kSuperlative is shown for words at least the minimum length when enough guesses, or
		/// enough idle seconds, passed since the last solve, or when the word had been hinted. The
		/// counters reset either way.
		/// </summary>
		void ShowKSuperlativeAsNeeded (string solvedWord) {
			if (solvedWord.Length >= Main.MainInstance ().kSuperlativesWordLengthMinimum) {
				float differenceTouchTime = Time.time - _lastTimeTouched;
				if (_currentGuesses >= Main.MainInstance ().kSuperlativesIncorrectGuessesMinimum || differenceTouchTime >= Main.MainInstance ().kSuperlativesSecondsWithoutTouch || _currentHints.ContainsKey(solvedWord)) {
					// Random.Range(0, 7) on ints gives 0..6, so the name runs from 1 to 7.
					ShowKSuperlative ("" + (UnityEngine.Random.Range (0, 7) + 1)); // 1-7 are the existing kSuperlatives
				}
			}
			_lastTimeTouched = Time.time;
			_currentGuesses = 0;
		}

		/// <summary>
		/// The badge scales from 0 to 1 with overshoot over 0.3 s. After a 0.3 s delay it grows to
		/// 4× while fading out over 0.4 s, then hides and snaps back to opaque so the next showing
		/// starts visible.
		/// </summary>
		void ShowKSuperlative (string kSuperlativeName) {
			float kSuperlativeScaleUpDuration = 0.3f;
			float kSuperlativeOutAndFadeDuration = 0.4f;
			float kSuperlativeOutAndFadeDelay = 0.3f;
			_kSuperlative.GetComponent<SpriteRenderer> ().sprite = _kSuperlativeSprites ["a7_kSuperlative" + kSuperlativeName];

			Vector3 inScale = new Vector3 (1f, 1f, 1f);
			Vector3 outScale = new Vector3 (4f, 4f, 1f);

			_kSuperlative.transform.localScale = new Vector3 (0f, 0f, 0f);
			_kSuperlative.SetActive (true);
			_kSuperlative.transform.DOScale (inScale, kSuperlativeScaleUpDuration).SetEase (Ease.OutBack).OnComplete (() => {
				_kSuperlative.transform.DOScale (outScale, kSuperlativeOutAndFadeDuration).SetDelay (kSuperlativeOutAndFadeDelay);
				_kSuperlative.GetComponent<SpriteRenderer> ().DOFade (0.0f, kSuperlativeOutAndFadeDuration).SetDelay (kSuperlativeOutAndFadeDelay).OnComplete (() => {
					_kSuperlative.SetActive (false);
					_kSuperlative.GetComponent<SpriteRenderer> ().DOFade (1.0f, .01f);
				});
			});
			if (((Main)Main.instance).voiceEffectsOn) {
				PlayAudioClip (Resources.Load<AudioClip> ("Sounds/a7_sndKSuperlative" + kSuperlativeName));
			}
		}

		/// <summary>
		/// Progress is recorded before the hand tween plays.
		/// </summary>
		void AdvanceLevel () {
			SaveIncrementedLevel ();
			_handTweenIn.Restart ();
		}

		/// <summary>
		/// Skips the celebration panel by clearing the answer canvas and writing the awarded points
		/// if that has not happened yet, then moves to the next level. Clearing the flag first
		/// makes repeat calls from other touches in the same frame return early.
		/// </summary>
		void Shortcut () {
			if (!_shortcutPossible) {
				return;
			}
			_shortcutPossible = false;
			foreach (Transform child in _answerCanvas.transform) {
				Destroy (child.gameObject);
			}
			if (!_sophisticationUpdated) {
				CryptoPlayerPrefs.SetInt ("totalSophistication", _currentSophistication + _sophisticationAnimating);
				CryptoPlayerPrefs.Save ();
				Main.MainInstance ().totalSophistication = CryptoPlayerPrefs.GetInt ("totalSophistication");
				_sophisticationUpdated = true;
			}
			IncrementLevel ();
		}

		/// <summary>
		/// Fades every answer box out over 0.25 s and builds the celebration panel in one box's
		/// fade completion. The pack is copied now so the closure uses the finished level's pack.
		/// </summary>
		public void NextLevel () {
			_shortcutPossible = true;
			_sophisticationUpdated = false;

			int packCopy = LevelSelect.instance.currentPack;

			int wordIndex = 0;
			float fadeDuration = 0.25f;

			foreach (string word in _currentAnswerBoxes.Keys) {
				int letterIndex = 0;
				foreach (AnswerBox ab in _currentAnswerBoxes[word]) {
					UnityEngine.UI.Text txt = ab.GetComponentInChildren<UnityEngine.UI.Text> ();
					// Exactly one box gets the callback: in the last word enumerated, the one
					// whose index equals its own text length minus one. With the one-letter texts
					// set in ShowAnswerBoxes, that is index 0.
					if (wordIndex == _currentAnswerBoxes.Keys.Count - 1 && letterIndex == txt.text.Length - 1) {
						txt.DOFade (0.0f, fadeDuration).OnComplete (() => {
							// Only the newest open level gets the points panel; replayed levels
							// use the no-points prefab.
							bool isOpenLevel = _sophisticationPack == packCopy && currentLevel == _sophisticationLevel;
							GameObject superlativePoints = (GameObject)Instantiate (Resources.Load ("Prefabs/Superlative" + (isOpenLevel ? "" : "No") + "Points"));
							superlativePoints.transform.SetParent (_answerCanvas.transform);
							superlativePoints.transform.localPosition = new Vector3 (0f, 0f, 0f);
							superlativePoints.transform.localScale = new Vector3 (1f / _blackboard.transform.localScale.x, 1f, 1f);
							// Random.Range on ints excludes the upper bound, so the index runs
							// from 1 to the sprite count minus 1.
							int superlativeIndex = UnityEngine.Random.Range (1, _superlativeSprites.Keys.Count);
							Sprite superlativeSprite = _superlativeSprites ["a7_superlative" + superlativeIndex];
							if (isOpenLevel) {
								int soph = CryptoPlayerPrefs.GetInt ("totalSophistication");
								int packLevelsCountDisplay = Main.MainInstance ().LevelsCountAtPackAndLevel (packCopy, currentLevel + 1);
								string prevRank = Main.MainInstance ().PositionForGameLevelsCompleted (packLevelsCountDisplay - 1);
								string rank = Main.MainInstance ().PositionForGameLevelsCompleted (packLevelsCountDisplay);
								// A promotion happens when the rank for the completed-level count
								// differs from the rank one level earlier.
								bool promotion = !rank.Equals (prevRank);

								GameObject.Find ("Experience Points").GetComponent<UnityEngine.UI.Text> ().text = "" + soph + "pt" + (soph == 1 ? "" : "s");
								GameObject titleName = GameObject.Find ("Title Name");
								titleName.GetComponent<UnityEngine.UI.Text> ().text = rank;
								if (rank.Length > 13) {
									titleName.GetComponent<UnityEngine.UI.Text> ().fontSize = 50;
								}
								GameObject nextRankAnnouncement = GameObject.Find ("Announcement Label");
								int levelsUntilNextPosition = Main.MainInstance ().GameLevelsUntilNextPosition ();
								int cafeLevelsRemaining = Main.MainInstance ().TotalLevelsForPack (packCopy) - currentLevel;
								// The café countdown shows when levels remain in the pack and they
								// are fewer than the levels to the next title, or no further title
								// exists (0). With 3 left and 5 to a promotion, it reads "Next
								// Café in 3 Levels".
								if (cafeLevelsRemaining > 0 && (cafeLevelsRemaining < levelsUntilNextPosition || levelsUntilNextPosition == 0)) {
									nextRankAnnouncement.GetComponent<UnityEngine.UI.Text> ().text = "Next Café in " + cafeLevelsRemaining + " Level" + (cafeLevelsRemaining == 1 ? "" : "s");
								} else if (levelsUntilNextPosition > 0) {
									nextRankAnnouncement.GetComponent<UnityEngine.UI.Text> ().text = "Promotion in " + levelsUntilNextPosition + " Level" + (levelsUntilNextPosition == 1 ? "" : "s");
								} else {
									nextRankAnnouncement.SetActive (false);
								}
								if (promotion) {
									superlativeSprite = _superlativeSprites ["a7_superlative_promotion"];
									GameObject.Find ("Title Label").GetComponent<UnityEngine.UI.Text> ().text = "New Title:";
								}
								// The announcement is hidden after a promotion and throughout pack
								// 1.
								if (promotion || _sophisticationPack == 1) {
									nextRankAnnouncement.SetActive (false);
								}
							}

							GameObject superlative = GameObject.Find ("Superlative");
							superlative.GetComponent<UnityEngine.UI.Image> ().sprite = superlativeSprite;
							// The superlative art is 15 wide with proportional height, clamped
							// near 6.81 high. A 400×200 sprite would be 7.5 high, so it becomes
							// 6.8108 high and 13.62 wide.
							float newWidth = 15f;
							float newHeight = superlativeSprite.rect.height / superlativeSprite.rect.width * newWidth;
							if (newHeight > 6.8109f) {
								newHeight = 6.8108f;
								newWidth = superlativeSprite.rect.width / superlativeSprite.rect.height * newHeight;
							}
							superlative.GetComponent<RectTransform> ().sizeDelta = new Vector2 (newWidth, newHeight);

							// Points count up after half a second. The panel's fade-out tween,
							// found by id, then ends the celebration and moves on to the next
							// level.
							CandyBase.GameWait (.5f, gameObject, IncrementSophistication);
							foreach (DOTweenAnimation anim in superlativePoints.GetComponentsInChildren<DOTweenAnimation> ()) {
								if (anim.tween.id.Equals ("superlativeFade_OUT_NEXT")) {
									anim.tween.OnComplete (() => {
										_shortcutPossible = false;
										IncrementLevel ();
									});
								}
							}
						});
					} else {
						txt.DOFade (0.0f, fadeDuration);
					}
					foreach (SpriteRenderer sr in ab.GetComponentsInChildren<SpriteRenderer>()) {
						sr.DOFade (0.0f, fadeDuration);
					}
					letterIndex++;
				}
				wordIndex++;
			}
		}

		/// <summary>
		/// Applies only to the newest open level. The final total is written to prefs at once; the
		/// shown number then counts up one every 0.25 s, so 40 with 3 to add shows 41, 42 and 43.
		/// </summary>
		public void IncrementSophistication () {
			int packCopy = LevelSelect.instance.currentPack;
			if (packCopy == _sophisticationPack && currentLevel == _sophisticationLevel) {
				CryptoPlayerPrefs.SetInt ("totalSophistication", _currentSophistication + _sophisticationAnimating);
				CryptoPlayerPrefs.Save ();
				Main.MainInstance ().totalSophistication = CryptoPlayerPrefs.GetInt ("totalSophistication");
				_sophisticationUpdated = true;
				CandyBase.GameWait (0.25f, gameObject, IncrementSophisticationByOne);
			}
		}

		public void IncrementSophisticationByOne () {
			_sophisticationAnimating--;
			_currentSophistication++;
			GameObject.Find ("Experience Points").GetComponent<UnityEngine.UI.Text> ().text = "" + _currentSophistication + "pt" + (_currentSophistication == 1 ? "" : "s");
			if (_sophisticationAnimating > 0) {
				CandyBase.GameWait (0.25f, gameObject, IncrementSophisticationByOne);
			}
		}

		/// <summary>
		/// Records a finished level. It reads the furthest progress, awards points if this level
		/// was the furthest one, clears the level's saved state, and moves the furthest pack or
		/// level forward when this result goes past it.
		/// </summary>
		public void SaveIncrementedLevel () {
			_sophisticationPack = CryptoPlayerPrefs.GetInt ("currentPack");
			_sophisticationLevel = CryptoPlayerPrefs.GetInt ("currentLevel");
			int packCopy = LevelSelect.instance.currentPack;
			_sophisticationAnimating = 0;
			if (packCopy == _sophisticationPack && currentLevel == _sophisticationLevel) {
				_sophisticationAnimating = Main.MainInstance ().SophisticationRewardedPerLevelInPack (packCopy);
			}
			_currentSophistication = CryptoPlayerPrefs.GetInt ("totalSophistication");

			ClearSavedGame (packCopy, currentLevel);

			// After the pack's last level, lastLevel becomes 1. Only if the next pack is new is it
			// unlocked at level 1 and the pack reward queued for PendingPlusOne; the review prompt
			// time is set 24 hours ahead once the new pack reaches the configured pack and none is
			// set.
			if (currentLevel == Main.MainInstance ().TotalLevelsForPack (packCopy)) {
				CryptoPlayerPrefs.SetInt ("lastLevel", 1);
				if (CryptoPlayerPrefs.GetInt ("currentPack") < packCopy + 1) {
					CryptoPlayerPrefs.SetInt ("currentPack", packCopy + 1);
					CryptoPlayerPrefs.SetInt ("currentLevel", 1);
					Main.MainInstance ().hintsRewardedNeededToBeDisplayed += Main.MainInstance ().hintsRewardedForPackCompletion;
					int packLevelsCountDisplay = Main.MainInstance ().LevelsCountAtPackAndLevel (packCopy, Main.MainInstance ().TotalLevelsForPack (packCopy));
					CandyBase.LogFlurryEventWithParameters ("Progress - Level Completed", new Dictionary<string,string> { { "Level", "" + (packLevelsCountDisplay + 1) } });
					CandyBase.LogFlurryEventWithParameters ("Progress - Pack Completed", new Dictionary<string,string> { { "Pack", "" + packCopy } });
					CandyBase.LogFlurryEvent ("Hints Rewarded - Pack Completed");
					if (packCopy + 1 >= Main.MainInstance ().packForReviewRope && !CryptoPlayerPrefs.HasKey ("reviewRopeTimeThreshold")) {
						DateTime toShow = DateTime.UtcNow.AddHours (24);
						CryptoPlayerPrefs.SetString ("reviewRopeTimeThreshold", toShow.ToString ());
						CryptoPlayerPrefs.Save ();
					}
					CryptoPlayerPrefs.Save ();
				}
			} else {
				// Otherwise lastLevel becomes the following level, and the furthest level advances
				// only when playing the furthest one; finishing 2/5 with 2/5 furthest stores 6,
				// while replaying 2/3 leaves it unchanged.
				CryptoPlayerPrefs.SetInt ("lastLevel", currentLevel + 1);
				if (CryptoPlayerPrefs.GetInt ("currentPack") == packCopy && currentLevel + 1 > CryptoPlayerPrefs.GetInt ("currentLevel")) {
					CryptoPlayerPrefs.SetInt ("currentLevel", currentLevel + 1);
					int packLevelsCountDisplay = Main.MainInstance ().LevelsCountAtPackAndLevel (packCopy, currentLevel);
					CandyBase.LogFlurryEventWithParameters ("Progress - Level Completed", new Dictionary<string,string> { { "Level", "" + (packLevelsCountDisplay + 1) } });
				}
				CryptoPlayerPrefs.Save ();
			}
			Main.MainInstance ().totalSophistication = Main.MainInstance ().totalSophistication;
		}

		/// <summary>
		/// Moves to the next level. After the pack's last level the level wraps to 1 and the
		/// pack-complete board takes over; the pack number itself is raised later in PackIntro.
		/// </summary>
		public void IncrementLevel () {
			levelIncremented = true;
			int packCopy = LevelSelect.instance.currentPack;
			if (currentLevel == Main.MainInstance ().TotalLevelsForPack (packCopy)) {
				currentLevel = 1;
				PackComplete ();
			} else {
				currentLevel++;
				CryptoPlayerPrefs.Save ();
				FadeInNewLevel ();
			}
			Main.MainInstance ().totalSophistication = Main.MainInstance ().totalSophistication;
		}

		/// <summary>
		/// "Yes" opens a mail composer whose subject names the product and final rank. EscapeURL
		/// encodes spaces as '+', so those are rewritten to %20. Interaction is unblocked before
		/// GoHome, which does nothing while blocked.
		/// </summary>
		void OnDialogCloseGameComplete (AndroidDialogResult result)
		{
			switch (result)
			{
			case AndroidDialogResult.YES:
				string email = "support@telvanex.com";
				string subject = WWW.EscapeURL("Feedback from a " + CandyBase.instance.productName + " " + Main.MainInstance ().PositionForGameLevelsCompleted (Main.MainInstance ().TotalLevelsForGame ())).Replace("+","%20");
				Application.OpenURL ("mailto:" + email + "?subject=" + subject); 
				break;
			case AndroidDialogResult.NO:
				break;
			default:
				break;
			}
			CandyBase.UnblockInteraction ();
			GoHome ();
		}

		/// <summary>
		/// Scales a board sprite to fill the orthographic view: view height is 2 × orthographicSize
		/// and width follows the screen aspect. Size 5 on a 1080×1920 screen gives a 5.625×10 view,
		/// so a 5×10 sprite gets scale (1.125, 1).
		/// </summary>
		void ResizePackCompleteIntroBoards (Transform t, Sprite boardSprite) {
			float height = 2f * Camera.main.orthographicSize;
			float width = Screen.width * (height / Screen.height);
			Vector3 newScale = new Vector3 (1f, 1f, 1f);
			newScale.x = width / boardSprite.bounds.size.x;
			newScale.y = height / boardSprite.bounds.size.y;
			t.localScale = newScale;
		}

		/// <summary>
		/// Slides the level blackboard up off-screen, remembering its y, and slides the
		/// pack-complete board in from below. Its labels are looked up by name right after
		/// instantiation and widened by the board's x scale. The bonus label shows only if this
		/// pack was the furthest one when the level was recorded.
		/// </summary>
		public void PackComplete () {
			float height = 2f * Camera.main.orthographicSize;
			float boardPackTransitionTime = 0.25f;
			float boardPackTransitionDelay = 0.05f;
			float boardPackMiscDelay = 0.15f;
			Vector3 blackboardFrom = new Vector3(0f, height, 0f);
			_blackBoardY = _blackboard.transform.position.y;
			_blackboard.transform.DOMove(blackboardFrom, boardPackTransitionTime).SetDelay(boardPackTransitionDelay).SetEase (Ease.InQuad);

			Vector3 packFromToBottom = new Vector3 (0f, -height, 0f);
			GameObject packComplete = (GameObject)Instantiate (Resources.Load ("Prefabs/PackComplete"));
			GameObject.Find("Cafe Complete Icon").GetComponent<SpriteRenderer>().sprite = _packIconSprites["a7_icon_completion_pack" + LevelSelect.instance.currentPack];
			GameObject completedTitle = GameObject.Find("Completed Title");
			completedTitle.GetComponent<UnityEngine.UI.Text>().text = Main.MainInstance().levelTitles[LevelSelect.instance.currentPack - 1];
			GameObject completedBonus = GameObject.Find("Completed Bonus");
			completedBonus.SetActive (LevelSelect.instance.currentPack == _sophisticationPack);
			packComplete.transform.SetParent (transform.parent);
			GameObject completedBoard = GameObject.Find ("Completed");
			GameObject completeBlackboard = GameObject.Find ("Complete Blackboard");
			ResizePackCompleteIntroBoards (completeBlackboard.transform, completeBlackboard.GetComponent<SpriteRenderer> ().sprite);
			completedTitle.GetComponent<RectTransform> ().sizeDelta = new Vector2 (completedTitle.GetComponent<RectTransform> ().rect.width * completeBlackboard.transform.localScale.x, completedTitle.GetComponent<RectTransform> ().rect.height);
			completedBonus.GetComponent<RectTransform> ().sizeDelta = new Vector2 (completedBonus.GetComponent<RectTransform> ().rect.width * completeBlackboard.transform.localScale.x, completedBonus.GetComponent<RectTransform> ().rect.height);
			completedBoard.GetComponent<RectTransform> ().sizeDelta = new Vector2 (completedBoard.GetComponent<RectTransform> ().rect.width * completeBlackboard.transform.localScale.x, completedBoard.GetComponent<RectTransform> ().rect.height);

			packComplete.transform.DOMove (packFromToBottom, boardPackTransitionTime).SetDelay (boardPackMiscDelay).From ().SetEase (Ease.OutBack);
			// The continue button slides the board out. If packs remain, the next pack's intro
			// follows; otherwise the game is marked completed, currentPack moves past the last
			// pack (GoHome checks this), and a feedback dialog opens.
			packComplete.GetComponentInChildren<UnityEngine.UI.Button>().onClick.AddListener(() => {
				packComplete.transform.DOMove (packFromToBottom, boardPackTransitionTime).SetEase (Ease.InQuad).OnComplete(() => {
					int packCopy = LevelSelect.instance.currentPack;
					if (packCopy < Main.MainInstance().TotalPacks()) {
						((Main)Main.instance).PlaySoundEffect (GameObject.Find ("Completed Canvas").GetComponent<AudioSource> ().clip);
						Destroy (packComplete);
						PackIntro ();
					} else {
						Destroy (packComplete);
						CryptoPlayerPrefs.SetString ("gameCompletedBefore", "true");
						Main.MainInstance ().gameCompletedBefore = true;
						CandyBase.LogFlurryEvent ("Progress - Game Completed");
						LevelSelect.instance.currentPack++;
						CryptoPlayerPrefs.Save ();
							
						AndroidDialog dialog = AndroidDialog.Create("Congratulations", "Wow! You have beaten the entire game and are quite a " + CandyBase.instance.productName + " " + Main.MainInstance ().PositionForGameLevelsCompleted (Main.MainInstance ().TotalLevelsForGame ()) + " indeed!\n\nWould you be interested in sharing your impressions of the game with us via email?", "Send Email", "No, thanks");
						dialog.ActionComplete += OnDialogCloseGameComplete;
					}
				});
			});
			if (((Main)Main.instance).soundEffectsOn) {
				packComplete.GetComponent<AudioSource> ().Play ();
			}
		}

		/// <summary>
		/// Advances to the next pack and shows its intro board, built and sized the same way as the
		/// completion board. Its button slides it away, loads level 1 of the new pack
		/// (IncrementLevel already set the level to 1), and brings the blackboard back to its saved
		/// y after 0.65 s.
		/// </summary>
		public void PackIntro () {
			LevelSelect.instance.currentPack++;
			float height = 2f * Camera.main.orthographicSize;
			float packTransitionTime = 0.25f;
			float packMiscDelay = 0.05f;
			Vector3 packFromToBottom = new Vector3 (0f, -height, 0f);
			GameObject packIntro = (GameObject)Instantiate (Resources.Load ("Prefabs/PackIntro"));
			GameObject.Find("Cafe Intro Icon").GetComponent<SpriteRenderer>().sprite = _packIconSprites["a7_icon_completion_pack" + LevelSelect.instance.currentPack];
			GameObject languageWelcome = GameObject.Find ("Language Welcome");
			languageWelcome.GetComponent<UnityEngine.UI.Text> ().text = Main.MainInstance ().NativeWelcomeForPack ((Main.PACK_CAFES)LevelSelect.instance.currentPack);
			GameObject introCafeTitle = GameObject.Find ("Intro Cafe Title");
			introCafeTitle.GetComponent<UnityEngine.UI.Text> ().text = Main.MainInstance ().levelTitles [LevelSelect.instance.currentPack - 1];
			packIntro.transform.SetParent (transform.parent);
			GameObject introBoard = GameObject.Find ("Welcome");
			GameObject introBlackboard = GameObject.Find ("Intro Blackboard");
			ResizePackCompleteIntroBoards (introBlackboard.transform, introBlackboard.GetComponent<SpriteRenderer> ().sprite);
			languageWelcome.GetComponent<RectTransform> ().sizeDelta = new Vector2 (languageWelcome.GetComponent<RectTransform> ().rect.width * introBlackboard.transform.localScale.x, languageWelcome.GetComponent<RectTransform> ().rect.height);
			introCafeTitle.GetComponent<RectTransform> ().sizeDelta = new Vector2 (introCafeTitle.GetComponent<RectTransform> ().rect.width * introBlackboard.transform.localScale.x, introCafeTitle.GetComponent<RectTransform> ().rect.height);
			introBoard.GetComponent<RectTransform> ().sizeDelta = new Vector2 (introBoard.GetComponent<RectTransform> ().rect.width * introBlackboard.transform.localScale.x, introBoard.GetComponent<RectTransform> ().rect.height);

			packIntro.transform.DOMove (packFromToBottom, packTransitionTime).SetDelay (packMiscDelay).From ().SetEase (Ease.OutBack);
			packIntro.GetComponentInChildren<UnityEngine.UI.Button>().onClick.AddListener(() => {
				packIntro.transform.DOMove (packFromToBottom, packTransitionTime).SetEase (Ease.InQuad).OnComplete(() => {
					((Main)Main.instance).PlaySoundEffect (GameObject.Find ("PackIntro Canvas").GetComponent<AudioSource> ().clip);
					Destroy (packIntro);
					FadeInNewLevel ();
					float toGameTransitionTime = 0.25f;
					float toGameTransitionDelay = 0.65f;
					Vector3 blackboardFrom = new Vector3 (0f, _blackBoardY, 0f);
					_blackboard.transform.DOMove(blackboardFrom, toGameTransitionTime).SetDelay(toGameTransitionDelay).SetEase (Ease.OutBack);
				});
			});
			if (((Main)Main.instance).soundEffectsOn) {
				packIntro.GetComponent<AudioSource> ().Play ();
			}
		}

		/// <summary>
		/// Rebuilds from currentPack and currentLevel, so both must already name the new level; the
		/// boxes then fade in from transparent.
		/// </summary>
		public void FadeInNewLevel () {
			SetupLevel (LevelSelect.instance.currentPack, currentLevel);
			StartLevel (true, false);
		}

		/// <summary>
		/// Removes one level's entry and rewrites the whole serialized gameState to prefs.
		/// </summary>
		public void ClearSavedGame (int pack, int level) {
			string gameStateKey = "pack" + pack + "level" + level;
			CandyBase.DebugLog ("GAME STATE BEFORE: " + Main.MainInstance ().gameState.ToString ());
			Main.MainInstance ().gameState.Remove (gameStateKey);
			CandyBase.DebugLog ("GAME STATE AFTER: " + Main.MainInstance ().gameState.ToString ());
			CryptoPlayerPrefs.SetString ("gameState", Main.MainInstance ().gameState.ToString ());
			CryptoPlayerPrefs.Save ();
		}

		/// <summary>
		/// Writes the current level's entry and persists the whole gameState. The definition and
		/// levelStarted are written only when missing, so an existing "true" survives; solved
		/// words, hints, letters and keyword are rewritten every time.
		/// </summary>
		public void SaveGame () {
			string gameStateKey = "pack" + LevelSelect.instance.currentPack + "level" + currentLevel;
			if (Main.MainInstance ().gameState [gameStateKey] == null || Main.MainInstance ().gameState [gameStateKey] ["levelDefinition"] == null) {
				string levelDefinition = Main.MainInstance ().LevelDefinitionForLevelAndPack (currentLevel, LevelSelect.instance.currentPack);
				Main.MainInstance ().gameState [gameStateKey] ["levelDefinition"] = levelDefinition;
				Main.MainInstance ().gameState [gameStateKey] ["levelStarted"] = "false";
			}

			SimpleJSON_Candy.JSONArray solvedArray = new SimpleJSON_Candy.JSONArray ();
			foreach (string solved in _currentSolved) {
				solvedArray [solved] = solved;
			}
			Main.MainInstance ().gameState [gameStateKey] ["solved"] = solvedArray;

			SimpleJSON_Candy.JSONClass hintedDictionary = new SimpleJSON_Candy.JSONClass ();
			foreach (string hintedKey in _currentHints.Keys) {
				hintedDictionary [hintedKey] = _currentHints [hintedKey];
			}
			Main.MainInstance ().gameState [gameStateKey] ["hinted"] = hintedDictionary;

			SimpleJSON_Candy.JSONArray charsArray = new SimpleJSON_Candy.JSONArray ();
			foreach (string character in _currentChars) {
				charsArray [character] = character;
			}
			Main.MainInstance ().gameState [gameStateKey] ["chars"] = charsArray;

			Main.MainInstance ().gameState [gameStateKey] ["keyword"] = _currentKeyword;

			CandyBase.DebugLog ("GAME STATE: " + Main.MainInstance ().gameState.ToString ());
			CryptoPlayerPrefs.SetString ("gameState", Main.MainInstance ().gameState.ToString ());
			CryptoPlayerPrefs.Save ();
		}

		/// <summary>
		/// Starts a staggered hint reward; nothing happens for a count of zero or less.
		/// </summary>
		public void AnimatePlusOne (int count) {
			_hintsAnimating = count;
			_hintsAnimatedSoFar = 0;
			if (count > 0) {
				PlusOneAgain ();
			}
		}

		/// <summary>
		/// Adds one hint per call and re-schedules itself every 0.3 s until the reward is used up.
		/// A count of 3 adds hints at 0, 0.3 and 0.6 s with sounds 1, 2 and 3; the sound number
		/// stops rising at 7, and prefs are saved after the last one.
		/// </summary>
		public void PlusOneAgain () {
			Main.MainInstance ().hintCount++;
			_hintsAnimating--;
			GameObject plusOne = (GameObject)Instantiate (Resources.Load ("Prefabs/Plus One"));
			plusOne.transform.parent = _hintButton.transform;
			plusOne.transform.localScale = new Vector3 (30f, 30f, 1f);
			plusOne.transform.localPosition = new Vector3 (100f, 80f, 0f);

			_hintsAnimatedSoFar++;
			if (((Main)Main.instance).soundEffectsOn) {
				PlayAudioClip (Resources.Load <AudioClip> ("Sounds/a7_sndPlus" + (_hintsAnimatedSoFar > 7 ? 7 : _hintsAnimatedSoFar)));
			}
			if (_hintsAnimating > 0) {
				CandyBase.GameWait (0.3f, _hintButton, PlusOneAgain);
			} else {
				CryptoPlayerPrefs.Save ();
			}
		}

		/// <summary>
		/// Takes the queued reward and zeroes it before animating, so a second call cannot repeat
		/// it.
		/// </summary>
		public void PendingPlusOne () {
			int amountToAnimate = Main.MainInstance ().hintsRewardedNeededToBeDisplayed;
			Main.MainInstance ().hintsRewardedNeededToBeDisplayed = 0;
			if (amountToAnimate > 0) {
				AnimatePlusOne (amountToAnimate);
			}
		}

		/// <summary>
		/// Shifts the hand and bowl by the end offsets of their tweens and rebuilds the level. All
		/// answer boxes are made transparent instantly so HandleSlideInCompleted can fade them up.
		/// The back button's exit tween is restarted with a 0.2 s delay.
		/// </summary>
		public override void SlideIn (CandySlideDirection direction, bool isCover = false, float slideDuration = -1.0f, float delay = 0.0f) {
			DOTweenAnimation handEndAnim = null;
			foreach (DOTweenAnimation anim in _jpHand.GetComponents<DOTweenAnimation> ()) {
				if (anim.tween.id.Equals ("JP_IN")) {
					handEndAnim = anim;
					break;
				}
			}
			_jpHand.transform.localPosition = new Vector3 (_jpHand.transform.localPosition.x + handEndAnim.endValueV3.x, _jpHand.transform.localPosition.y + handEndAnim.endValueV3.y, _jpHand.transform.localPosition.z);

			DOTweenAnimation bowlEndAnim = null;
			foreach (DOTweenAnimation anim in _soupBowl.GetComponents<DOTweenAnimation> ()) {
				if (anim.tween.id.Equals ("Soup_OUT")) {
					bowlEndAnim = anim;
					break;
				}
			}
			_soupBowl.transform.localPosition = new Vector3 (_soupBowl.transform.localPosition.x + bowlEndAnim.endValueV3.x, _soupBowl.transform.localPosition.y + bowlEndAnim.endValueV3.y, _soupBowl.transform.localPosition.z);

			SetupLevel (LevelSelect.instance.currentPack, currentLevel);

			float fadeInDuration = 0.0f;
			foreach (string word in _currentAnswerBoxes.Keys) {
				foreach (AnswerBox ab in _currentAnswerBoxes[word]) {
					UnityEngine.UI.Text txt = ab.GetComponentInChildren<UnityEngine.UI.Text> ();
					txt.DOFade (0.0f, fadeInDuration);
					foreach (SpriteRenderer sr in ab.GetComponentsInChildren<SpriteRenderer> ()) {
						sr.DOFade (0.0f, fadeInDuration);
					}
				}
			}

			Tween backButtonOutAnim = null;
			foreach (DOTweenAnimation anim in GameObject.Find ("Back Button").GetComponents<DOTweenAnimation> ()) {
				if (anim.tween.id.Equals ("Back_OUT")) {
					backButtonOutAnim = anim.tween;
					break;
				}
			}
			backButtonOutAnim.SetDelay (0.2f).Restart ();

			base.SlideIn (direction, isCover, slideDuration, delay);
		}

		/// <summary>
		/// Input is blocked, then the level starts by fading the boxes up to opaque.
		/// </summary>
		public override void HandleSlideInCompleted () {
			base.HandleSlideInCompleted ();
			CandyBase.BlockInteraction ();
			StartLevel (true, true);
		}

		/// <summary>
		/// Blocks input and ends any drag in progress, so a partly spelled word is judged as the
		/// screen leaves. Button exit tweens run only while the stir button is found active. The
		/// slide always uses 0.5 s and a 0.2 s delay, whatever arguments are passed.
		/// </summary>
		public override void SlideOut(CandySlideDirection direction, bool isPrevious = false, float slideDuration = -1.0f, float delay = 0.0f) {
			CandyBase.BlockInteraction ();
			_wasTouched = false;
			ClearNoodleTouch();

			if (GameObject.Find ("Stir Button") != null) {
				Tween stirButtonOutAnim = null;
				foreach (DOTweenAnimation anim in GameObject.Find ("Stir Button").GetComponents<DOTweenAnimation> ()) {
					if (anim.tween.id.Equals ("Stir_OUT")) {
						stirButtonOutAnim = anim.tween;
						break;
					}
				}
				Tween hintButtonOutAnim = null;
				foreach (DOTweenAnimation anim in GameObject.Find ("Hint Button").GetComponents<DOTweenAnimation> ()) {
					if (anim.tween.id.Equals ("Hint_OUT")) {
						hintButtonOutAnim = anim.tween;
						break;
					}
				}
				Tween menuButtonOutAnim = null;
				foreach (DOTweenAnimation anim in GameObject.Find ("Menu Button").GetComponents<DOTweenAnimation> ()) {
					if (anim.tween.id.Equals ("Menu_OUT")) {
						menuButtonOutAnim = anim.tween;
						break;
					}
				}
				Tween storeButtonOutAnim = null;
				foreach (DOTweenAnimation anim in GameObject.Find ("Store Button").GetComponents<DOTweenAnimation> ()) {
					if (anim.tween.id.Equals ("Store_OUT")) {
						storeButtonOutAnim = anim.tween;
						break;
					}
				}
				stirButtonOutAnim.Restart ();
				hintButtonOutAnim.Restart ();
				menuButtonOutAnim.Restart ();
				storeButtonOutAnim.Restart ();
			}

			base.SlideOut (direction, isPrevious, 0.5f, 0.2f);
		}

		/// <summary>
		/// Ignored while interaction is blocked. After the final pack (currentPack past the total),
		/// the blackboard is put back from the saved y before sliding to the home screen.
		/// </summary>
		public void GoHome () {
			if (!CandyBase.IsInteractionBlocked ()) {
				if (LevelSelect.instance.currentPack > Main.MainInstance().TotalPacks()) {
					_blackboard.transform.localPosition = new Vector3 (0f, _blackBoardY / transform.localScale.y, 0f);
				}
				SlideOut (CandySlideDirection.Right);
				Home.instance.SlideIn (CandySlideDirection.Right, false);
			}
		}
	}
}
