/*
 * Runs the instructions panel: a row of horizontally scrolled cards with dot markers that show
 * which card is in view. Setting totalCards rebuilds the markers from a prefab, centred in their
 * group. Start caches the scroll view, its content and the two dot sprites. Each time the panel
 * starts sliding in, the content goes back to the first card and the dots are redrawn.
 * ContentScrolled maps the scroll position to a card, updates the dots and, once the user has
 * moved far enough or the scroll has slowed, stops the scroll and snaps the content with GotoCard.
 */
namespace Telvanex.A7
{
    using System.Collections.Generic;
    using Telvanex.A7;
    using UnityEngine;
    using UnityEngine.UI;

    /**
     *  Per-scene script: <seealso cref="Telvanex.A7.Instructions"/>
     */
    public class Instructions : CandyScene
    {
        // Singleton
        public static Instructions instance;

        /// <summary>
        /// Holds the value behind totalCards. It is also the divisor that turns scroll positions
        /// into cards.
        /// </summary>
        private int _totalCards;
        /**
         *  <remarks>Convenience getter that adds the position markers to the scene on the fly.</remarks>
         */
        public int totalCards
        {
            get
            {
                return this._totalCards;
            }
            // Every set destroys all existing markers and creates the given number of new ones, so
            // setting the same count again still rebuilds them. Destroy takes effect at the end of
            // the frame, so old and new markers exist together briefly.
            set
            {
                this._totalCards = value;

                // Instantiate total from Resources folder
                GameObject cardMarkersGroup = GameObject.Find("Instructions Card Markers");
                foreach (Transform child in cardMarkersGroup.transform)
                {
                    GameObject.Destroy(child.gameObject);
                }

                // The gap between markers, as a fraction of one marker's width.
                float percentageMargin = 0.4f;

                // A fresh list replaces the old one, so dot updates only ever touch markers from
                // the latest rebuild.
                this._markers = new List<GameObject>();
                for (int i = 0; i < this._totalCards; i++)
                {
                    GameObject card = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Card Marker"));
                    card.transform.SetParent(cardMarkersGroup.transform, false);
                    card.transform.localScale = new Vector3(1, 1, 1);

                    // Calculate initial position which should center the entire row of things
                    float initialPosX = card.GetComponent<RectTransform>().sizeDelta.x / 2.0f - (((this._totalCards) * (1.0f + percentageMargin)) - percentageMargin) * card.GetComponent<RectTransform>().sizeDelta.x / 2.0f;
                    // Marker centres are spaced 1.4 widths apart so the row is centred on zero.
                    // With width 20 and 3 markers, the first centre is 10 − 3.8·20/2 = −28, which
                    // gives −28, 0 and 28.
                    float relativePosX = initialPosX + i * (1.0f + percentageMargin) * card.GetComponent<RectTransform>().sizeDelta.x;
                    card.transform.localPosition = new Vector3(relativePosX, 0.0f, 0.0f);

                    this._markers.Add(card);
                }
            }
        }

        // Use this for initialization
        void Start()
        {
            instance = this;

            // The CandyScrollRect's drag state, snap flag and pre-drag position are read in
            // ContentScrolled.
            this._scrollViewScrollRect = GameObject.Find("Instructions Scroll View").GetComponent<CandyScrollRect>();
            this._scrollContent = GameObject.Find("Instructions Content");

            this.currentCard = 0;

            // Load all sprites in and then assign them to their appropriate object
            Sprite[] sprites = Resources.LoadAll<Sprite>("Sprites/panel");
            // Picks the two dot sprites out of the panel sheet by name. If either is missing, its
            // field stays null.
            for (int i = 0; i < sprites.Length; i++)
            {
                if (sprites[i].name.Equals("a7_pageControl_activeDot"))
                {
                    this._activeDotSprite = sprites[i];
                }
                else if (sprites[i].name.Equals("a7_pageControl_inactiveDot"))
                {
                    this._inactiveDotSprite = sprites[i];
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
        }

        /// <summary>
        /// Slides down, the opposite of the upward slide used to open the panel.
        /// </summary>
        public void Close()
        {
            ((Main)CandyBase.instance).PlaySoundEffect(Resources.Load<AudioClip>("Sounds/a7_sndPanelCloseButton"));
            this.SlideOut(CandySlideDirection.Down);
        }

        public override void HandleSlideInStarted()
        {
            // Moves the content back to the left edge so the panel always reopens on the first
            // card.
            this._scrollContent.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

            // Start over at the first card
            this.currentCard = 1;

            // Update all the card marks
            for (int i = 0; i < this._markers.Count; i++)
            {
                GameObject marker = this._markers[i];
                // Only the marker at index currentCard − 1 gets the active dot.
                if (this.currentCard == i + 1)
                {
                    marker.GetComponent<Image>().sprite = this._activeDotSprite;
                }
                else
                {
                    marker.GetComponent<Image>().sprite = this._inactiveDotSprite;
                }
            }


            base.HandleSlideInStarted();
        }

        private List<GameObject> _markers;

        public int currentCard;

        /// <summary>
        /// Treats contentPosition.x as a normalised position, 0 at the first card and 1 at the
        /// last. Overscroll past either end is clamped.
        /// </summary>
        public void ContentScrolled(Vector2 contentPosition)
        {
            // figure out which card we're on now
            float vClamped = contentPosition.x < 0.0f ? 0.0f : contentPosition.x > 1.0f ? 1.0f : contentPosition.x;

            // Rounds to the nearest card, counting from 1. With 5 cards, x = 0.6 gives 2.4, which
            // rounds to 2, so card 3. x = 0.65 gives 2.6, so card 4.
            this.currentCard = Mathf.RoundToInt(vClamped * (this.totalCards - 1)) + 1;

            CandyBase.DebugLog("POSITION IS: " + vClamped + " CALCULATED CARD (-1) IS: " + vClamped * (this.totalCards - 1) + " AND CARD IS: " + this.currentCard);

            // update markers to reflect which card we're on
            for (int i = 0; i < this._markers.Count; i++)
            {
                GameObject marker = this._markers[i];
                if (this.currentCard == i + 1)
                {
                    marker.GetComponent<Image>().sprite = this._activeDotSprite;
                }
                else
                {
                    marker.GetComponent<Image>().sprite = this._inactiveDotSprite;
                }
            }

            // say the user is now done and shall snap back
            bool isSlightlyBeyond = (this._scrollViewScrollRect.positionBeforeDragging.x - contentPosition.x) > 1.0f / this.totalCards || -(this._scrollViewScrollRect.positionBeforeDragging.x - contentPosition.x) > 1.0f / this.totalCards;

            // calculate velocity percentile
            float velocityThreshold = 0.25f;
            // Takes horizontal speed relative to content width, made positive. With content 2000
            // wide, a speed of 400 gives 0.2, which is below the 0.25 threshold.
            float velocityRatio = this._scrollViewScrollRect.velocity.x / this._scrollContent.GetComponent<RectTransform>().sizeDelta.x;
            velocityRatio = velocityRatio < 0.0f ? -velocityRatio : velocityRatio;
            CandyBase.DebugLog("VELOCITY RATIO IS: " + velocityRatio);

            // Snaps when the content has moved more than 1/totalCards from where the drag began,
            // in either direction. It also snaps when no snap is running, no drag is in progress
            // and the speed ratio is below 0.25. Setting isSnapping keeps the second condition
            // false while it stays set.
            if (isSlightlyBeyond || (!this._scrollViewScrollRect.isSnapping && !this._scrollViewScrollRect.isDragging && velocityRatio < velocityThreshold))
            {
                // Clears scroll velocity so inertia does not carry the content away from the
                // snapped position.
                this._scrollViewScrollRect.StopMovement();
                this._scrollViewScrollRect.isSnapping = true;
                this.GotoCard(currentCard);
            }
        }

        private CandyScrollRect _scrollViewScrollRect;

        private GameObject _scrollContent;

        /// <summary>
        /// Puts the current card at the left edge, with each card taking width / totalCards. With
        /// content 2000 wide and 4 cards, currentCard 3 gives x = −1000.
        /// </summary>
        public void GotoCard(int card)
        {
            CandyBase.DebugLog("MOVING CARD!! TO: " + card);
            float cardPosition = 0.0f - (this.currentCard - 1) * (this._scrollContent.GetComponent<RectTransform>().sizeDelta.x / this.totalCards);
            this._scrollContent.transform.localPosition = new Vector3(cardPosition, 0.0f, 0.0f);
        }

        /// <summary>
        /// Assigned in Start and swapped onto marker images to mark the visible card.
        /// </summary>
        private Sprite _activeDotSprite;
        private Sprite _inactiveDotSprite;
    }
}
