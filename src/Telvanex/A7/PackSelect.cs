/*
 * Pack selection scene that lists one PackCell per entry in Main.levelTitles inside a scroll view.
 * Start only records the instance and sets a flag; the first Update then runs StartAfterStart,
 * which finds the scroll content and loads the sprites, so SetupPackCells must not run before that
 * frame. SlideIn calls UpdatePackCells, which unlocks rows up to the saved current pack and
 * scrolls it into view. Clicking an unlocked row passes the pack to LevelSelect and slides both
 * scenes left.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZKWCryptoPlayerPrefs;

#pragma warning disable 0618

namespace Telvanex.A7
{
	public class PackSelect : CandyScene
	{
		public static PackSelect instance;
		private GameObject _scrollContent;
		private List<GameObject> _packCells;
		public Sprite playSprite;
		public Sprite lockSprite;
		public List<Sprite> horizontalDividers;
		public Dictionary<string, Sprite> packIconSprites;
		public float scrollViewHeight;
		/// <summary>
		/// Holds the height of the last row built; it stays zero until SetupPackCells runs, and
		/// UpdatePackCells uses it for the scroll offset.
		/// </summary>
		private float _cellHeight;
		private bool _started;

		public PackSelect ()
		{
		}

		// Use this for initialization
		void Start ()
		{
			instance = this;
			_started = true;
		}

		private void StartAfterStart ()
		{
			_scrollContent = GameObject.Find ("Pack Scroll Content");

			_packCells = new List<GameObject> ();

			horizontalDividers = new List<Sprite> ();
			Sprite[] img_list = Resources.LoadAll<Sprite> ("Sprites/UI_elements");
			for (int i = 0; i < img_list.Length; i++) {
				string s = img_list [i].name;
				if (s.Equals ("a7_icon_play")) {
					playSprite = img_list [i];
				} else if (s.Equals ("a7_icon_lock")) {
					lockSprite = img_list [i];
				} else if (s.StartsWith ("a7_packLevelCellHorizontalDivider")) {
					horizontalDividers.Add (img_list [i]);
				}
			}

			Sprite[] packIcons = Resources.LoadAll<Sprite>("Sprites/cafeIcons_1");
			packIconSprites = new Dictionary<string, Sprite>();
			for(int i = 0; i < packIcons.Length; i++){
				string s = packIcons[i].name;
				if(s.StartsWith("a7_icon_pack")){
					packIconSprites.Add(s, packIcons[i]);
				}
			}
		}
	
		// Update is called once per frame
		void Update ()
		{
			if (_started) {
				_started = false;
				StartAfterStart ();
			}
		}

		public void SetupPackCells ()
		{
			foreach (Transform child in _scrollContent.transform) {
				GameObject.Destroy (child.gameObject);
			}
			_packCells.Clear ();

			int total_packs = Main.MainInstance ().TotalPacks ();
			int packNumber = 1;
			int currentPack = CryptoPlayerPrefs.GetInt ("currentPack");
			// A saved pack past the last one is clamped, so every pack unlocks and no more.
			if (currentPack > total_packs) {
				currentPack = total_packs;
			}

			float posY = 0;
				
			foreach (string title in Main.MainInstance().levelTitles) {
				GameObject packCell = (GameObject)GameObject.Instantiate (Resources.Load ("Prefabs/Pack Cell"));
				packCell.GetComponent<PackCell>().levelTitle = title;
				packCell.GetComponent<PackCell>().packValue = packNumber;
				packCell.GetComponent<PackCell>().enabled = (packNumber <= currentPack);
				packCell.transform.SetParent (_scrollContent.transform);
				packCell.transform.localScale = new Vector3 (Main.MainInstance().packCellScaleXFactor, Main.MainInstance().packCellScaleXFactor, 1f);
				RectTransform packCell_transform = packCell.GetComponent<RectTransform> ();
				// Rows stack downward from the content's top edge, centred at half-row offsets;
				// with 100-unit rows, pack 1 centres at -50 and pack 2 at -150.
				float posY2 = posY - packCell_transform.rect.height * (packNumber - 0.5f);
				packCell_transform.localPosition = new Vector3 (packCell_transform.localPosition.x, posY2, packCell_transform.localPosition.z);

				_cellHeight = packCell_transform.rect.height;

				packCell.GetComponent<Button>().onClick.AddListener (() => {PackClicked(packCell.GetComponent<PackCell>().packValue);});
				
				foreach (Transform childrenOfPack in packCell.transform) {
					if (childrenOfPack.name.Equals ("Pack Horizontal Divider")) {
						if (Main.MainInstance().levelTitles.Length == packNumber) {
							childrenOfPack.gameObject.SetActive (false);
						} else {
							// Dividers cycle every five packs, so pack 6 reuses the first sprite;
							// the last pack's divider is hidden.
							childrenOfPack.gameObject.GetComponent<Image> ().sprite = horizontalDividers [(packNumber - 1) % 5];
						}
					}
				}

				_packCells.Add (packCell);

				packNumber++;
			}
		}

		public void UpdatePackCells ()
		{
			int currentPack = CryptoPlayerPrefs.GetInt ("currentPack");
			int totalPacks = Main.MainInstance ().TotalPacks ();
			if (currentPack > totalPacks) {
				currentPack = totalPacks;
			}
			// This loop only unlocks. Rows past currentPack keep the state SetupPackCells gave
			// them, and _packCells must already hold at least currentPack rows.
			for (int j = 0; j < currentPack; j++) {
				_packCells [j].GetComponent<PackCell>().enabled = true;
			}

			float scrollToY = 0f;
			// Places the current pack's bottom edge in the view. Near the top it keeps its natural
			// offset, near the end the list is pinned to the bottom, and otherwise it is centred.
			// For example, with 100-unit rows, a 600-unit view, 10 packs and pack 5: 500 is not
			// below 300 and 500 is not below 300, so scrollToY is 300 and posY is 200.
			if (_cellHeight * currentPack < scrollViewHeight / 2f) {
				scrollToY = _cellHeight * currentPack;
			} else if ((totalPacks - currentPack) * _cellHeight < scrollViewHeight / 2f) {
				scrollToY = scrollViewHeight - (totalPacks - currentPack) * _cellHeight;
			} else {
				scrollToY = scrollViewHeight / 2f;
			}
			float posY = currentPack * _cellHeight - scrollToY;
			((RectTransform)_scrollContent.transform).localPosition = (new Vector3(0, posY, 0));
		}

		public void PackClicked (int pack)
		{
			if (CandyBase.IsInteractionBlocked ()) {
				return;
			}
			
			CandyBase.DebugLog ("Pack Clicked! :" + pack);
		
			bool unlocked = (pack <= CryptoPlayerPrefs.GetInt ("currentPack"));
		
			if (unlocked) {
				CandyBase.BlockInteraction ();

				if (Main.MainInstance ().soundEffectsOn) {
					_packCells [pack - 1].GetComponent<AudioSource>().Play ();
				}
			
				LevelSelect.instance.currentPack = pack;
			
				SlideOut (CandySlideDirection.Left, true);
				LevelSelect.instance.SlideIn (CandySlideDirection.Left, false);
			}
		}
		
		public void ScrollToTop()
		{
			ScrollRect scroller = this.gameObject.GetComponentInChildren<ScrollRect> ();

			RectTransform scroller_content = (RectTransform)_scrollContent.transform;
		
			scroller.StopMovement ();
			// The velocity points opposite to the content's offset and scales with the
			// deceleration rate. For example, at y 300 with rate 0.135, the speed is -300 × 2 ×
			// 1.135 = -681.
			float scroller_speed = -scroller_content.localPosition.y * 2f * (1f + scroller.decelerationRate);

			scroller_content.localPosition = new Vector3 (scroller_content.localPosition.x, scroller_content.localPosition.y-1f, scroller_content.localPosition.z);

			scroller.velocity = new Vector2 (0, scroller_speed);
		}

		override public void SlideIn (CandySlideDirection direction, bool isCover = false, float slideDuration = -1, float delay = 0)
		{
			// Refreshes before the base slide so the row states and scroll position are current
			// when the scene appears.
			UpdatePackCells ();
			base.SlideIn (direction, isCover, slideDuration, delay);
		}
	}
}
