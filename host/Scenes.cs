// The two scenes, the prefabs and the sprite sheets, built in code as Unity would load them from the
// project: every object the scripts find by name, with the components they read and the scene's
// inspector values and persistent listeners. Sizes are the host's choice; the art is blank.
using System.Linq;
using DG.Tweening;
using Telvanex;
using Telvanex.A7;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.Build;

namespace Host {
	static class Scenes {
		public static readonly string[] levelTitles = { "American Café", "Italian Café", "Mexican Café" };

		public static void Register () {
			// Scene builders are registered by name and run later, when a scene of that name
			// loads. Art and prefabs are registered at once.
			Engine.RegisterScene ("Intro", BuildIntro);
			Engine.RegisterScene ("Main", BuildMain);
			RegisterArt ();
			RegisterPrefabs ();
			// Prices and SKUs are paired by index, so both arrays must keep the same length and
			// order. For example, IAP3 gets 5.99 shown as "$5.99".
			string[] prices = { "0.99", "2.99", "5.99", "7.99", "19.99" };
			string[] skus = { Main.IAP1, Main.IAP2, Main.IAP3, Main.IAP4, Main.IAP5 };
			for (int i = 0; i < skus.Length; i++) {
				// Parsing with the invariant culture reads "0.99" with a dot, whatever the
				// machine's decimal separator is.
				AndroidInAppPurchaseManager.SetStorePrice (skus [i], float.Parse (prices [i], System.Globalization.CultureInfo.InvariantCulture), "USD", "$" + prices [i]);
			}
		}

		static void Sheet (string path, params string[] names) {
			// Each name becomes a 128-by-128 blank sprite, and the whole array is registered under
			// the sheet's path.
			Resources.Register (path, names.Select (n => (Object)Art (n, 128f, 128f)).ToArray ());
		}

		static void RegisterArt () {
			// Builds pack-icon pairs for packs 1 to 3. For p = 2 the names are a7_icon_pack2 and
			// a7_icon_completion_pack2.
			Sheet ("Sprites/cafeIcons_1", Enumerable.Range (1, 3).SelectMany (p => new[] { "a7_icon_pack" + p, "a7_icon_completion_pack" + p }).ToArray ());
			Sheet ("Sprites/superlatives", Enumerable.Range (1, 5).Select (i => "a7_superlative" + i).Concat (new[] { "a7_superlative_promotion" }).ToArray ());
			Sheet ("Sprites/kSuperlatives", Enumerable.Range (1, 7).Select (i => "a7_kSuperlative" + i).ToArray ());
			// Three fixed UI sprites are followed by the dividers
			// a7_packLevelCellHorizontalDivider1 through 5.
			Sheet ("Sprites/UI_elements", new[] { "a7_icon_play", "a7_icon_lock", "a7_letterBoxFILLED_9cut" }.Concat (Enumerable.Range (1, 5).Select (i => "a7_packLevelCellHorizontalDivider" + i)).ToArray ());
			Sheet ("Sprites/panel", "a7_pageControl_activeDot", "a7_pageControl_inactiveDot");
			// One full-screen background of 640 by 1136 per pack, each registered under its own
			// path from a7_bg1 to a7_bg3.
			for (int pack = 1; pack <= 3; pack++) {
				Resources.Register ("Sprites/Packgrounds/a7_bg" + pack, Art ("a7_bg" + pack, 640f, 1136f));
			}
		}

		static GameObject Prefab (string name) {
			GameObject go = new GameObject (name);
			// Every prefab is registered under "Prefabs/" plus its name, so lookups must use the
			// exact string given here.
			Resources.Register ("Prefabs/" + name, go);
			return go;
		}

		static void RegisterPrefabs () {
			GameObject noodle = Prefab ("SoupNoodle");
			noodle.AddComponent<RectTransform> ().sizeDelta = new Vector2 (0.6f, 0.6f);
			noodle.AddComponent<Text> ();
			noodle.AddComponent<SoupNoodle> ();

			GameObject box = Prefab ("AnswerBox");
			box.AddComponent<AnswerBox> ();
			Renderer (Obj ("Letter Box", box), "a7_letterBox_9cut", 50f, 50f).transform.localScale = new Vector3 (0.5f, 0.5f, 1f);
			Renderer (Obj ("Keyword Star", box, 0.2f, 0.2f), "a7_keywordStar", 20f, 20f);
			Label ("Letter", box, 0f, 0f, string.Empty, 0.5f, 0.5f);

			GameObject plusOne = Prefab ("Plus One");
			plusOne.AddComponent<PlusOne> ();
			Label ("Plus One Text", plusOne, 0f, 0f, "+1", 0.02f, 0.02f);
			// The +1 label climbs 60 units relative to its start over 0.6 seconds. Because
			// autoPlay is on, it starts by itself, and its completion calls EndPlusOne.
			Tween (plusOne, "PlusOne", DOTweenAnimationType.LocalMove, 0.6f, new Vector3 (0f, 60f, 0f), true, 0f, true)
				.onComplete.AddPersistentListener (plusOne.GetComponent<PlusOne> (), "EndPlusOne");

			// Two summary variants share one builder. Only the points variant gets the experience,
			// title and announcement labels.
			SummaryPrefab ("SuperlativePoints", true);
			SummaryPrefab ("SuperlativeNoPoints", false);

			// Board returns the canvas rather than the board, so the texts and the Continue button
			// below are parented to the canvas.
			GameObject completeCanvas = Board ("PackComplete", "Complete", "Completed Canvas", "a7_sndPackComplete");
			Label ("Completed", completeCanvas, 0f, 3.5f, "Café Completed!");
			Label ("Completed Title", completeCanvas, 0f, 0.5f, string.Empty);
			Label ("Completed Bonus", completeCanvas, 0f, -0.5f, "Bonus Hints!");
			// The button is built with no target, so Build.Button adds no click listener; its
			// Continue label is a child of the button.
			Label ("Continue", Button ("Pack Complete Button", completeCanvas, 0f, -3f, null, null).gameObject, 0f, 0f, "Continue", 1f, 0.5f);

			GameObject introCanvas = Board ("PackIntro", "Intro", "PackIntro Canvas", "a7_sndPackIntro");
			Label ("Welcome", introCanvas, 0f, 3.5f, "Welcome to");
			Label ("Language Welcome", introCanvas, 0f, 1f, string.Empty);
			Label ("Intro Cafe Title", introCanvas, 0f, 0f, string.Empty);
			Label ("Let's Go", Button ("Pack Intro Button", introCanvas, 0f, -3f, null, null).gameObject, 0f, 0f, "Let's Go!", 1f, 0.5f);

			// Pack rows are 100 pixels tall; the same Cell builder makes both kinds of row, with
			// different label names.
			Cell ("Pack", "Max Letters", "Experience", 100f).AddComponent<PackCell> ();
			// Level rows are tall enough that pack 1's three levels overfill the list, so it scrolls.
			Cell ("Level", "Total Words", "Solved", 360f).AddComponent<LevelCell> ();

			GameObject marker = Prefab ("Card Marker");
			marker.AddComponent<RectTransform> ().sizeDelta = new Vector2 (20f, 20f);
			Picture (marker, "a7_pageControl_inactiveDot", 20f, 20f);
		}

		/// <summary>The pack-complete or pack-intro board: its blackboard, the café's icon and the canvas
		/// for its texts and button, which is returned.</summary>
		static GameObject Board (string name, string prefix, string canvasName, string sound) {
			GameObject board = Prefab (name);
			board.AddComponent<AudioSource> ();
			// Blackboard, icon and canvas names all derive from the prefix. "Complete" gives
			// "Complete Blackboard" and "Cafe Complete Icon".
			Renderer (Obj (prefix + " Blackboard", board), "a7_packBoard", 640f, 1136f);
			Renderer (Obj ("Cafe " + prefix + " Icon", board, 0f, 2f), "a7_icon_completion_pack", 128f, 128f);
			GameObject canvas = Ui (canvasName, board, 0f, 0f, 5f, 9f);
			// The board root holds an AudioSource with no clip, while the canvas's AudioSource
			// carries the board's sound.
			canvas.AddComponent<AudioSource> ().clip = Sound (sound);
			return canvas;
		}

		/// <summary>A row of the pack or level list, in pixels.</summary>
		static GameObject Cell (string prefix, string line2, string line3, float height) {
			GameObject cell = Prefab (prefix + " Cell");
			// Row sizes are in pixels, and the lists hold them in a 0.01-scaled board. Labels and
			// icons are placed in the same pixel units.
			cell.AddComponent<RectTransform> ().sizeDelta = new Vector2 (540f, height);
			cell.AddComponent<Button> ();
			cell.AddComponent<AudioSource> ();
			Picture (Ui (prefix + " Icon Flag", cell, -220f, 0f, 80f, 80f), "a7_icon_pack");
			Label (prefix + " Title", cell, -40f, 20f, string.Empty, 300f, 40f);
			Label (prefix + " " + line2, cell, -40f, -20f, string.Empty, 300f, 30f);
			Label (prefix + " " + line3, cell, 120f, -20f, string.Empty, 300f, 30f);
			Picture (Ui (prefix + " Action Icon", cell, 230f, 0f, 60f, 60f), "a7_icon_play");
			// The divider's y is half the row height below the centre, so it lies on the bottom
			// edge: −50 for a pack row and −180 for a level row.
			Picture (Ui (prefix + " Horizontal Divider", cell, 0f, -height / 2f, 540f, 4f), "a7_packLevelCellHorizontalDivider1");
			return cell;
		}

		/// <summary>The level summary; its tween plays by itself for about 2 s.</summary>
		static void SummaryPrefab (string name, bool points) {
			GameObject summary = Prefab (name);
			summary.AddComponent<RectTransform> ().sizeDelta = new Vector2 (5f, 3f);
			summary.AddComponent<AudioSource> ().clip = Sound ("a7_sndSuperlative");
			Superlative superlative = summary.AddComponent<Superlative> ();
			Picture (Ui ("Superlative", summary, 0f, 0.8f, 5f, 1f), "a7_superlative1");
			if (points) {
				Label ("Experience Points", summary, 0f, 0f, string.Empty);
				Label ("Title Label", summary, -1f, -0.6f, "Title:", 2f);
				Label ("Title Name", summary, 1f, -0.6f, string.Empty, 3f);
				Label ("Announcement Label", summary, 0f, -1.2f, string.Empty);
			}
			// The scale-to-zero tween waits 1.6 seconds and then runs for 0.4, ending at 2.0
			// seconds. PlayAudio is called when it starts playing.
			DOTweenAnimation fade = Tween (summary, "superlativeFade_OUT_NEXT", DOTweenAnimationType.Scale, 0.4f, Vector3.zero, false, 1.6f, true);
			fade.onPlay.AddPersistentListener (superlative, "PlayAudio");
		}

		static void BuildIntro () {
			// The Intro scene holds only these two objects.
			new GameObject ("Intro").AddComponent<Intro> ();
			new GameObject ("Busy Indicator").AddComponent<NR_Busy.BusyIndicator> ();
		}

		static void BuildMain () {
			GameObject mainCamera = Obj ("Main Camera", null, 0f, 0f);
			// The main camera sits at z −10, in front of the z = 0 plane where everything else is
			// placed.
			mainCamera.transform.localPosition = new Vector3 (0f, 0f, -10f);
			mainCamera.AddComponent<Camera> ();
			// Only the main camera carries the blur effect; the overlay camera has a plain Camera.
			mainCamera.AddComponent<UnityStandardAssets.ImageEffects.BlurOptimized> ();
			Obj ("Overlay Camera", null).AddComponent<Camera> ();
			Obj ("EventSystem", null).AddComponent<EventSystem> ();

			GameObject root = Obj ("Main", null);
			GameObject background = Obj ("Background", root);
			Renderer (background, "a7_bg1", 640f, 1136f);
			background.AddComponent<AudioSource> ();
			// The fade-out and fade-in share the object and differ by id: alpha 0 or 1 over 0.3
			// seconds.
			Fade (background, "BG_Fade_OUT", 0f, 0.3f);
			Fade (background, "BG_Fade_IN", 1f, 0.3f);

			// The back button starts at y 6.3. Back_IN moves it 2 down to 4.3, and Back_OUT moves
			// it 2 back up, since both are relative.
			GameObject back = Button ("Back Button", root, -2.2f, 6.3f, null, null).gameObject;
			((RectTransform)back.transform).pivot = new Vector2 (0f, 0.5f);
			back.AddComponent<AudioSource> ().clip = Sound ("a7_sndBack");
			// The back button keeps the x that Main.Resize gives it, so it moves by y alone; its Button is
			// enabled while it is on screen (Home.SlideIn reads that).
			Button backButton = back.GetComponent<Button> ();
			backButton.enabled = false;
			// The enabled setter is wired as a persistent listener, so starting Back_IN enables
			// the button and finishing Back_OUT disables it.
			Tween (back, "Back_IN", DOTweenAnimationType.LocalMove, 0.3f, new Vector3 (0f, -2f, 0f), true).onPlay.AddPersistentListener (backButton, "set_enabled", true);
			Tween (back, "Back_OUT", DOTweenAnimationType.LocalMove, 0.3f, new Vector3 (0f, 2f, 0f), true).onComplete.AddPersistentListener (backButton, "set_enabled", false);
			GameObject logo = Button ("Letter Soup Cafe Logo", root, 0f, 6.3f, null, null).gameObject;
			// The logo tweens are absolute, not relative: Logo_IN goes to y 4.3 and Logo_OUT back
			// to the starting 6.3.
			Tween (logo, "Logo_IN", DOTweenAnimationType.LocalMove, 0.3f, new Vector3 (0f, 4.3f, 0f));
			Tween (logo, "Logo_OUT", DOTweenAnimationType.LocalMove, 0.3f, new Vector3 (0f, 6.3f, 0f));

			// Build order matters. BuildMenu looks up the Game object and the Store Panel by name,
			// so BuildGame and BuildStore must run first, and BuildOnboard needs the Game built
			// here.
			Game game = BuildGame (root);
			Home home = BuildHome (root);
			PackSelect packSelect = BuildList (root, "Pack Select", "Pack").AddComponent<PackSelect> ();
			LevelSelect levelSelect = BuildList (root, "Level Select", "Level").AddComponent<LevelSelect> ();
			Instructions instructions = BuildInstructions (root);
			SettingsPanelPopup settings = BuildSettings (root);
			StorePanelPopup store = BuildStore (root);
			FreeHintsPanelPopup freeHints = BuildFreeHints (root);
			MenuPanelPopup menu = BuildMenu (root);
			JpReview review = BuildReview (root);
			JpOnboard onboard = BuildOnboard (root, game);
			GameObject disclaimer = Ui ("JP Dictionary Disclaimer", root, 0f, 0f, 5.6f, 10f);
			Picture (disclaimer, "a7_overlay");
			Button disclaimerButton = disclaimer.AddComponent<Button> ();
			JpDictionaryDisclaimer disclaimerPopup = disclaimer.AddComponent<JpDictionaryDisclaimer> ();
			// The board's entry is a scale tween to full size.
			Tween (Ui ("Disclaimer Board", disclaimer, 0f, 0f, 5f, 4f), "DISCLAIMER_ENTRY", DOTweenAnimationType.Scale, 0.3f, Vector3.one);
			Fade (Label ("Disclaimer Text", disclaimer, 0f, 0.5f, "Our dictionary may not know every word you know. Keep stirring the soup for the words it is looking for!").gameObject, "DISCLAIMER_TEXT_FADE_IN", 1f, 0.3f);
			// The continue prompt waits 0.3 seconds, the length of the text's fade, so it fades in
			// only after the text has.
			Fade (Label ("Disclaimer Continue", disclaimer, 0f, -1.5f, "Tap to continue").gameObject, "DISCLAIMER_CONTINUE_FADE_IN", 1f, 0.3f, 0.3f);
			GameObject warn = Ui ("Swipe Warn", root, 0f, 0f, 5.6f, 10f);
			Picture (warn, "a7_overlay");
			Button warnButton = warn.AddComponent<Button> ();
			SwipeWarn swipeWarn = warn.AddComponent<SwipeWarn> ();
			Renderer (Obj ("Swipe Warn Bowl", warn, 0f, -2.3f), "a7_soup_plate1", 400f, 400f);
			Ui ("Swipe Warn Noodle Canvas", warn, 0f, -2.3f, 3f, 3f);
			Label ("Swipe Warn Text", warn, 0f, 1.5f, "Swipe, don't tap! Slide one finger across the letters to spell a word.");

			// Main is added after every screen exists, and its inspector values are filled in
			// right after it is added.
			Main main = root.AddComponent<Main> ();
			root.AddComponent<AudioSource> ();
			main.startPack = 1;
			main.startLevel = 1;
			main.startHints = 5;
			main.hintsRewardedForPackCompletion = 3;
			main.hintsRewardedForKeyword = 1;
			main.hintsRewardedForDeepNotification = 3;
			main.maxTotalHintsFromDeepNotification = 9;
			main.kSuperlativesWordLengthMinimum = 4;
			main.kSuperlativesIncorrectGuessesMinimum = 3;
			main.kSuperlativesSecondsWithoutTouch = 30;
			// Main gets a copy, so changes to its array leave the static levelTitles as they are.
			main.levelTitles = (string[])levelTitles.Clone ();
			main.productName = "Letter Soup";
			main.versionString = "1.0";
			main.marketplaceUrl = "market://details?id=com.telvanex.apollo7";
			main.FYBER_ID = "stand-in";
			main.FYBER_TOKEN = "stand-in";
			main.popupOpenSound = Sound ("a7_sndPanelOpen");
			main.popupCloseSound = Sound ("a7_sndPanelCloseButton");

			// The scene's persistent listeners that call Main.
			Click (back.GetComponent<Button> (), main, "Back");
			Click (logo.GetComponent<Button> (), main, "LogoButton");
			// Each of the four game buttons, looked up among the Game's direct children, reports
			// pointer down and up to Main. First throws if a name is missing.
			foreach (string name in new[] { "Hint Button", "Stir Button", "Menu Button", "Store Button" }) {
				GameObject button = game.transform.Cast<Transform> ().First (t => t.name == name).gameObject;
				Trigger (button, EventTriggerType.PointerDown, main, "TouchDownOnGUI");
				Trigger (button, EventTriggerType.PointerUp, main, "TouchUpOnGUI");
			}
			GameObject bowl = game.transform.Cast<Transform> ().First (t => t.name == "Soup Bowl").gameObject;
			// The Soup_IN tween is found by its id among the bowl's tweens.
			DOTweenAnimation soupIn = bowl.GetComponents<DOTweenAnimation> ().First (a => a.id == "Soup_IN");
			// Persistent listeners run in the order added: PendingPlusOne runs before
			// ShowInterstitial when the soup finishes coming in.
			soupIn.onComplete.AddPersistentListener (game, "PendingPlusOne");
			soupIn.onComplete.AddPersistentListener (main, "ShowInterstitial");
			// The home settings button was built with no target. It can only be wired here, after
			// BuildSettings has created the popup.
			Click (home.transform.Cast<Transform> ().First (t => t.name == "Home Settings Button").GetComponent<Button> (), settings, "Show");
			Click (disclaimerButton, disclaimerPopup, "Close");
			Click (warnButton, swipeWarn, "Close");
		}

		static Game BuildGame (GameObject root) {
			GameObject screen = Obj ("Game", root);
			Game game = screen.AddComponent<Game> ();
			screen.AddComponent<AudioSource> ();
			game.answerBoxNormalColor = Color.white;
			game.answerBoxKeywordColor = Rgb (255, 214, 64);
			game.answerBoxHintColor = Rgb (120, 200, 255);
			game.answerBoxDuplicateColor = Rgb (255, 160, 60);
			game.answerBoxTextDuplicateColor = Rgb (60, 40, 20);
			game.bezierNormalColor = Rgb (255, 240, 200);
			game.bezierNeutralColor = Rgb (255, 160, 60);
			game.bezierIncorrectColor = Rgb (230, 60, 60);
			game.bezierSolutionColor = Rgb (90, 220, 90);
			game.bezierNormalWidth = 0.15f;
			game.bezierNeutralMinWidth = 0.05f;
			game.bezierIncorrectMaxWidth = 0.4f;
			game.bezierClearAnimationDuration = 0.5f;
			game.sinkLetterSounds = Enumerable.Range (1, 3).Select (i => Sound ("a7_sndSink" + i)).ToArray ();
			game.neutralSound = Sound ("a7_sndNeutral");
			game.incorrectSound = Sound ("a7_sndIncorrect");
			game.solutionSound = Sound ("a7_sndSolution");
			game.keywordSound = Sound ("a7_sndKeyword");
			game.hintSound = Sound ("a7_sndHint");
			game.stirSound = Sound ("a7_sndStir");

			Renderer (Obj ("Game Blackboard", screen, 0f, 3.1f), "a7_blackboard", 640f, 360f);
			Label ("Game Level Title", screen, 0f, 4.6f, string.Empty);
			Ui ("Answer Canvas", screen, 0f, 3.0f, 5f, 2.6f);
			GameObject inProgress = Ui ("InProgress", screen, 0f, 1.0f, 2f, 0.6f);
			Picture (inProgress, "a7_inProgress");
			Label ("InProgress Text", inProgress, 0f, 0f, string.Empty, 2f, 0.6f);
			// The praise graphic is active at load (Game finds it) but scaled to nothing until it pops in.
			Renderer (Obj ("kSuperlative", screen, 0f, 0.5f), "a7_kSuperlative1", 300f, 100f).transform.localScale = Vector3.zero;
			// Soup_IN moves the bowl to its resting y of −2.2. Soup_OUT is relative and drops it 6
			// further, to −8.2.
			GameObject bowl = Obj ("Soup Bowl", screen, 0f, -2.2f);
			Renderer (bowl, "a7_soup_plate1", 400f, 400f);
			Tween (bowl, "Soup_IN", DOTweenAnimationType.LocalMove, 0.5f, new Vector3 (0f, -2.2f, 0f));
			Tween (bowl, "Soup_OUT", DOTweenAnimationType.LocalMove, 0.5f, new Vector3 (0f, -6f, 0f), true);
			Ui ("Noodle Canvas", bowl, 0f, 0f, 3f, 3f);
			// The hand starts at y −8, and JP_IN lifts it 4 relative, to −4. Its completion calls
			// NextLevel, which is what starts a level.
			GameObject hand = Obj ("JP's Hand", screen, 1.5f, -8f);
			Renderer (hand, "a7_jpHand", 200f, 300f);
			Tween (hand, "JP_IN", DOTweenAnimationType.LocalMove, 0.6f, new Vector3 (0f, 4f, 0f), true)
				.onComplete.AddPersistentListener (game, "NextLevel");

			// Hint and Stir are wired to Game here. Menu and Store have no target, because their
			// popups don't exist yet; WireGamePopups wires them.
			Button hint = Button ("Hint Button", screen, -2.2f, -4.3f, game, "Hint");
			Label ("Current Hint Count", hint.gameObject, 0.3f, 0.3f, string.Empty, 0.6f, 0.4f);
			Button stir = Button ("Stir Button", screen, 2.2f, -4.3f, game, "Stir");
			Button menu = Button ("Menu Button", screen, -2.2f, 4.3f, null, null);
			Button store = Button ("Store Button", screen, 2.2f, 4.3f, null, null);
			foreach (Button button in new[] { hint, stir, menu, store }) {
				// The buttons are placed just past the board's edges; their rects reach back onto the screen.
				((RectTransform)button.transform).pivot = new Vector2 (button.transform.localPosition.x < 0f ? 0f : 1f, 0.5f);
				// This replaces the a7_button sprite that Build.Button gave the button.
				button.GetComponent<Image> ().sprite = Art ("a7_gameButton", 20f, 100f);
				// The out tween's id comes from the button name: "Hint Button" becomes "Hint_OUT".
				Still (button.gameObject, button.name.Replace (" Button", "_OUT"));
			}
			Button ("Dev Advance Button", screen, 0f, -4.7f, game, "DevAdvance");
			GameObject noodle = Obj ("Noodle", screen);
			// The noodle's LineRenderer starts disabled.
			noodle.AddComponent<LineRenderer> ().enabled = false;
			noodle.AddComponent<Noodle> ();
			return game;
		}

		/// <summary>Popups are wired once they exist: the game's Menu and Store buttons open them.</summary>
		static void WireGamePopups (GameObject root, MenuPanelPopup menu, StorePanelPopup store) {
			// Lookups are by exact name among direct children, so renaming the Game object or
			// these buttons breaks the wiring.
			Transform game = root.transform.Cast<Transform> ().First (t => t.name == "Game");
			Click (game.Cast<Transform> ().First (t => t.name == "Menu Button").GetComponent<Button> (), menu, "Show");
			Click (game.Cast<Transform> ().First (t => t.name == "Store Button").GetComponent<Button> (), store, "Show");
		}

		static Home BuildHome (GameObject root) {
			GameObject screen = Obj ("Home", root);
			Home home = screen.AddComponent<Home> ();
			// The blackboard is drawn at 540 by 900 pixels and scaled by 0.01 to 5.4 by 9 units.
			Picture (Ui ("Home Blackboard", screen, 0f, 0f, 540f, 900f, 0.01f), "a7_blackboard");
			Label ("Home Points Label", screen, 0f, 3.2f, "Experience");
			Label ("Home Sophistication Total", screen, 0f, 2.6f, string.Empty);
			Label ("Home Position Text", screen, 0f, 1.9f, string.Empty);
			Picture (Ui ("Home Progress Indicator", screen, 0f, 1.2f, 1f, 0.2f), "a7_progressNeedle");
			Label ("Home Progress Percentage", screen, 0f, 0.8f, string.Empty);
			Label ("Home Hints Label", screen, 0f, 0.2f, "Hints");
			Label ("Home Hints Total", screen, 0f, -0.3f, string.Empty);
			Label ("Home Version and Copyright", screen, 0f, -4.6f, string.Empty, 5f);
			foreach (string name in new[] { "Home Play Button", "Home Store Button", "Home Instructions Button" }) {
				// Position and method both derive from the name. "Home Instructions Button" strips
				// to "Instructions", which becomes ShowInstructions, and sits at (1.5, −3). The
				// play button sits at (0, −1.5).
				Button button = Button (name, screen, name == "Home Play Button" ? 0f : (name == "Home Store Button" ? -1.5f : 1.5f), name == "Home Play Button" ? -1.5f : -3f, home, name.Replace ("Home ", string.Empty).Replace (" Button", string.Empty).Replace ("Instructions", "ShowInstructions"));
				button.gameObject.AddComponent<AudioSource> ().clip = Sound ("a7_sndButton");
			}
			// The settings button gets its listener later in BuildMain, once the settings popup
			// exists.
			Button ("Home Settings Button", screen, 2f, 4.2f, null, null);
			return home;
		}

		/// <summary>The pack or level list: a board, a scroll view and its content, in pixels at 0.01.</summary>
		static GameObject BuildList (GameObject root, string name, string prefix) {
			GameObject screen = Obj (name, root);
			// Everything under the board is in pixels, because the board's 0.01 scale turns 540 by
			// 800 into 5.4 by 8 units.
			GameObject board = Ui (prefix + " Blackboard", screen, 0f, -0.5f, 540f, 800f, 0.01f);
			Picture (board, "a7_blackboard");
			// With a top pivot at y 370, the view spans 370 down to −330. That leaves 30 pixels of
			// the 400-pixel half-height above it.
			GameObject view = Ui (prefix + " Scroll View", board, 0f, 370f, 540f, 700f);
			((RectTransform)view.transform).pivot = new Vector2 (0.5f, 1f);
			ScrollRect scroll = view.AddComponent<ScrollRect> ();
			// Only vertical scrolling is allowed.
			scroll.horizontal = false;
			GameObject content = Ui (prefix + " Scroll Content", view, 0f, 0f, 540f, 300f);
			((RectTransform)content.transform).pivot = new Vector2 (0.5f, 1f);
			scroll.content = (RectTransform)content.transform;
			return screen;
		}

		static Instructions BuildInstructions (GameObject root) {
			GameObject screen = Obj ("Instructions", root);
			Instructions instructions = screen.AddComponent<Instructions> ();
			Picture (Ui ("Instructions BG Image", screen, 0f, 0f, 562.5f, 1000f, 0.01f), "a7_instructionsBG");
			Picture (Ui ("Instructions Frame", screen, 0f, 0f, 540f, 980f, 0.01f), "a7_instructionsFrame");
			Button ("Instructions Close Button", screen, 2.3f, 4.5f, instructions, "Close");
			GameObject view = Ui ("Instructions Scroll View", screen, -2.6f, 0f, 500f, 700f, 0.01f);
			((RectTransform)view.transform).pivot = new Vector2 (0f, 0.5f);
			// This scroll view moves horizontally only. Each change of its value calls
			// ContentScrolled.
			CandyScrollRect scroll = view.AddComponent<CandyScrollRect> ();
			scroll.vertical = false;
			scroll.onValueChanged.AddPersistentListener (instructions, "ContentScrolled");
			GameObject content = Ui ("Instructions Content", view, 0f, 0f, 2000f, 700f);
			((RectTransform)content.transform).pivot = new Vector2 (0f, 0.5f);
			scroll.content = (RectTransform)content.transform;
			string[][] cards = {
				new[] { "Welcome", "Welcome to the café! Every bowl of soup hides a list of words." },
				new[] { "Swipe", "Swipe one finger across the letters in the bowl to spell a word." },
				new[] { "Find", "Find every hidden word to finish the level. A starred word earns a free hint." },
				new[] { "Easy", "Stuck? Stir the soup to move the letters, or use a hint to reveal a letter." }
			};
			for (int i = 0; i < cards.Length; i++) {
				// Cards are 500 pixels wide, centred at (i + 0.5) × 500: 250, 750, 1250 and 1750.
				// This fills the 2000-pixel content from its left-pivoted edge.
				GameObject card = Ui ("Instructions " + cards [i] [0] + " Card", content, (i + 0.5f) * 500f, 0f, 500f, 700f);
				Label ("Instructions " + cards [i] [0] + " Text", card, 0f, -100f, cards [i] [1], 460f, 200f);
				// Pictures are numbered from 1, so the first card uses a7_instructions1.
				Picture (Ui ("Instructions " + cards [i] [0] + " Picture", card, 0f, 150f, 300f, 300f), "a7_instructions" + (i + 1));
			}
			// The marker strip is left empty here.
			Ui ("Instructions Card Markers", screen, 0f, -4.2f, 200f, 20f, 0.01f);
			return instructions;
		}

		static SettingsPanelPopup BuildSettings (GameObject root) {
			SettingsPanelPopup popup = Panel<SettingsPanelPopup> (root, "Settings", 6f, "SETTINGS_OVERLAY");
			GameObject panel = popup.gameObject;
			Label ("Settings Title", panel, 0f, 2.5f, "Settings");
			string[] switches = { "Sound Effects", "Music", "Voice" };
			for (int i = 0; i < switches.Length; i++) {
				// Rows step down one unit each: 1.2, 0.2 and −0.8.
				Label (switches [i] + " Label", panel, -1f, 1.2f - i, switches [i], 2.5f);
				GameObject toggle = Button (switches [i] + " Switch", panel, 1.5f, 1.2f - i, null, null).gameObject;
				// Each switch starts in the on colour, with its knob on the on side at x 0.25.
				toggle.GetComponent<Image> ().color = switchOn;
				SwitchButton switchButton = toggle.AddComponent<SwitchButton> ();
				Click (toggle.GetComponent<Button> (), switchButton, "ToggleSwitch");
				// The switch's colour and knob tweens are picked by id. The colour goes to on or
				// off, and the knob slides to x 0.25 or −0.25, over 0.2 seconds.
				Tint (toggle, "SWITCH_TO_ON_COLOR", switchOn, 0.2f);
				Tint (toggle, "SWITCH_TO_OFF_COLOR", switchOff, 0.2f);
				Picture (Ui ("InnerBG", toggle, 0f, 0f, 0.8f, 0.4f), "a7_switchInner");
				GameObject knob = Ui ("Knob", toggle, 0.25f, 0f, 0.4f, 0.4f);
				Picture (knob, "a7_switchKnob");
				Tween (knob, "SWITCH_BUTTON_TO_ON", DOTweenAnimationType.LocalMove, 0.2f, new Vector3 (0.25f, 0f, 0f));
				Tween (knob, "SWITCH_BUTTON_TO_OFF", DOTweenAnimationType.LocalMove, 0.2f, new Vector3 (-0.25f, 0f, 0f));
			}
			Label ("Feedback Label", Button ("Feedback Button", panel, 0f, -1.6f, popup, "SendFeedback").gameObject, 0f, 0f, "Send Feedback", 2f);
			Button ("Settings Close Button", panel, 2f, 2.5f, popup, "Close");
			return popup;
		}

		/// <summary>
		/// These are declared after BuildSettings, but as static fields they are set before any of
		/// the class's methods use them.
		/// </summary>
		public static readonly Color switchOn = new Color (0.3f, 0.85f, 0.4f), switchOff = new Color (0.55f, 0.55f, 0.55f);

		/// <summary>A popup panel with its script and the overlay its Show fades in.</summary>
		static T Panel<T> (GameObject root, string name, float height, string overlayId) where T : Component {
			GameObject panel = Ui (name + " Panel", root, 0f, 0f, 5f, height);
			T popup = panel.AddComponent<T> ();
			// Each popup's overlay fades to alpha 0.7 over 0.2 seconds under the given id.
			Fade (Overlay (name + " Overlay", panel), overlayId, 0.7f, 0.2f);
			return popup;
		}

		static GameObject Overlay (string name, GameObject parent) {
			GameObject overlay = Ui (name, parent, 0f, 0f, 5.6f, 10f);
			// The overlay starts fully transparent, so it shows only once its fade plays.
			Picture (overlay, "a7_overlay").color = new Color (0f, 0f, 0f, 0f);
			return overlay;
		}

		static StorePanelPopup BuildStore (GameObject root) {
			StorePanelPopup popup = Panel<StorePanelPopup> (root, "Store", 8f, "STORE_OVERLAY");
			GameObject panel = popup.gameObject;
			Label ("Store Title", panel, 0f, 3.4f, "Get More Hints");
			string[] packs = { "10", "45", "125", "200", "550" };
			string[] skus = { Main.IAP1, Main.IAP2, Main.IAP3, Main.IAP4, Main.IAP5 };
			for (int i = 0; i < packs.Length; i++) {
				// Pack rows step down 1.1 units, from 2.2 to −2.2. Each click passes its SKU to
				// PurchaseHints, so the pack and SKU arrays must stay aligned.
				GameObject pack = Button (packs [i] + " Hints", panel, 0f, 2.2f - i * 1.1f, popup, "PurchaseHints", skus [i]).gameObject;
				Label ("Hints Label", pack, -1.2f, 0f, packs [i] + " Hints", 1.5f);
				Label ("Price Text", pack, 1.3f, 0f, string.Empty, 1f);
				// Only the first, smallest pack carries a subtext; the others get an empty one.
				Label ("Subtext", pack, 0f, -0.35f, i == 0 ? "Removes ads!" : string.Empty, 3f);
				// Only the 200-hint pack gets the banner.
				if (packs [i] == "200") {
					Picture (Ui ("Banner", pack, 1.8f, 0.4f, 0.8f, 0.3f), "a7_bestValue");
				}
			}
			Button ("Store Close Button", panel, 2f, 3.4f, popup, "Close");
			return popup;
		}

		static FreeHintsPanelPopup BuildFreeHints (GameObject root) {
			FreeHintsPanelPopup popup = Panel<FreeHintsPanelPopup> (root, "Free Hints", 4f, "FREE_HINTS_OVERLAY");
			GameObject panel = popup.gameObject;
			Label ("Free Hints Text", panel, 0f, 1f, "Watch a short video for a free hint!");
			Label ("Free Hint Label", Button ("Free Hint Button", panel, 0f, -0.5f, popup, "FreeHint").gameObject, 0f, 0f, "Watch Video", 2f);
			Button ("Free Hints Close Button", panel, 2f, 1.6f, popup, "Close");
			return popup;
		}

		static MenuPanelPopup BuildMenu (GameObject root) {
			MenuPanelPopup popup = Panel<MenuPanelPopup> (root, "Menu", 6f, "MENU_OVERLAY");
			GameObject panel = popup.gameObject;
			string[][] items = { new[] { "Home", "GoHome" }, new[] { "Settings", "ShowSettings" }, new[] { "Instructions", "ShowInstructions" }, new[] { "Store", "ShowStore" } };
			for (int i = 0; i < items.Length; i++) {
				// Each menu button calls the popup method paired with its label, such as Home
				// calling GoHome.
				Label ("Menu " + items [i] [0] + " Label", Button ("Menu " + items [i] [0] + " Button", panel, 0f, 1.5f - i, popup, items [i] [1]).gameObject, 0f, 0f, items [i] [0], 2f);
			}
			Button ("Menu Close Button", panel, 2f, 2.5f, popup, "Close");
			// The Store Panel is found among the root's children by name, which depends on
			// BuildStore having run before BuildMenu.
			WireGamePopups (root, popup, root.transform.Cast<Transform> ().First (t => t.name == "Store Panel").GetComponent<StorePanelPopup> ());
			return popup;
		}

		static JpReview BuildReview (GameObject root) {
			GameObject panel = Ui ("JP Review", root, 0f, 0f, 5.6f, 10f);
			JpReview popup = panel.AddComponent<JpReview> ();
			Fade (Overlay ("JP Review Overlay", panel), "JP_REVIEW_OVERLAY", 0.7f, 0.2f);
			Picture (Ui ("JP Review Board", panel, 0f, 0f, 540f, 400f, 0.01f), "a7_blackboard");
			Label ("JP Review Title", panel, 0f, 1.2f, "Enjoying the soup? Rate the café!");
			Tween (Label ("Tap a Star", panel, 0f, -1.2f, "Tap a star").gameObject, "TAP_A_STAR", DOTweenAnimationType.Scale, 0.5f, new Vector3 (1.1f, 1.1f, 1f));
			for (int star = 1; star <= 5; star++) {
				// Stars are spaced 0.9 apart around the centre, from −1.8 for star 1 to 1.8 for
				// star 5. Each passes its number to StarPressed.
				Button button = Button ("Star " + star, panel, (star - 3) * 0.9f, 0f, popup, "StarPressed", star);
				Tween (button.gameObject, "STAR_" + star, DOTweenAnimationType.Scale, 0.3f, new Vector3 (1.2f, 1.2f, 1f));
			}
			return popup;
		}

		static JpOnboard BuildOnboard (GameObject root, Game game) {
			GameObject panel = Ui ("JP Onboard", root, 0f, 0f, 5.6f, 10f);
			Picture (panel, "a7_overlay");
			// The whole full-screen overlay is the button, so a tap anywhere calls
			// ContinuePressed.
			Button button = panel.AddComponent<Button> ();
			JpOnboard popup = panel.AddComponent<JpOnboard> ();
			Click (button, popup, "ContinuePressed");
			Ui ("JP Onboard Noodle Canvas", panel, 0f, -2.2f, 3f, 3f);
			// A step's fade-out and the next step's fade-in share an id. The fade-in waits 0.3
			// seconds, the fade-out's length, so it starts as the fade-out ends.
			Fade (Label ("Onboard Step 1", panel, 0f, 1f, "Welcome to the café! I'm the chef. Tap to continue.").gameObject, "ONBOARD_1_FADE_OUT", 0f, 0.3f);
			GameObject step2 = Label ("Onboard Step 2", panel, 0f, 1f, "Every bowl of soup hides words. Find them all to finish the level.").gameObject;
			// Steps 2 and 3 start fully transparent, so only step 1 shows until the fades run.
			step2.GetComponent<Text> ().color = Color.clear;
			Fade (step2, "ONBOARD_1_FADE_OUT", 1f, 0.3f, 0.3f);
			// When step 2 has faded out, StartOnBoardLevel is called on the Game.
			Fade (step2, "ONBOARD_2_FADE_OUT", 0f, 0.3f).onComplete.AddPersistentListener (game, "StartOnBoardLevel");
			GameObject step3 = Label ("Onboard Step 3", panel, 0f, 1f, "Swipe across the letters in the bowl to spell a word. Tap when you are ready.").gameObject;
			step3.GetComponent<Text> ().color = Color.clear;
			Fade (step3, "ONBOARD_2_FADE_OUT", 1f, 0.3f, 0.3f);
			return popup;
		}
	}
}
