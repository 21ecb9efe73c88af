using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Telvanex.A7
{
    /// <summary>
    /// Scene that lists the levels of one pack. SetupLevelCells builds a fixed pool of cells once,
    /// the currentPack setter lays out and shows as many as the pack needs, and UpdateLevelCells
    /// enables them by saved progress and scrolls to one of them.
    /// </summary>
    public class LevelSelect : CandyScene
    {
        /// <summary>
        /// Assigned in Start, so it holds whichever LevelSelect started last.
        /// </summary>
        public static LevelSelect instance;
        /// <summary>
        /// Visible height of the scroll area, used by UpdateLevelCells to keep the chosen cell
        /// centred without scrolling past either end.
        /// </summary>
        public float scrollViewHeight;

        /// <summary>
        /// -1 means no pack has been set yet. The first assignment only loads the background and
        /// skips the cell layout.
        /// </summary>
        private int _currentPack = -1;
        private GameObject _scrollContent;
        private int _levelCount;
        private List<GameObject> _levelCells;
        /// <summary>
        /// Set from the prefab's rect height in SetupLevelCells and reused for the scroll math in
        /// UpdateLevelCells.
        /// </summary>
        private float _cellHeight;

        public int currentPack
        {
            get { return _currentPack; }
            set
            {
                if (_currentPack != value)
                {
                    // Saved only when the pack actually changes.
                    CryptoPlayerPrefs.SetInt("lastPack", value);

                    // "currentPack" is a high-water mark that only moves forward, capped at
                    // TotalPacks + 1. With 10 packs and a stored 3, setting 5 stores 5, while
                    // setting 2 leaves 3.
                    if (CryptoPlayerPrefs.GetInt("currentPack") < value && value <= Main.MainInstance().TotalPacks() + 1)
                        CryptoPlayerPrefs.SetInt("currentPack", value);
                }
                // A pack past the last one resets the resume point to pack 1, level 1 and returns
                // before the Save and the layout below.
                if (value > Main.MainInstance().TotalPacks())
                {
                    _currentPack = value;
                    CryptoPlayerPrefs.SetInt("lastPack", 1);
                    CryptoPlayerPrefs.SetInt("lastLevel", 1);
                    return;
                }

                CryptoPlayerPrefs.Save();
                if (_currentPack != -1)
                {
                    // The background reloads only on a real pack change, not when the same pack is
                    // assigned again.
                    if (_currentPack != value)
                        Main.MainInstance().LoadPackgroundForPack(value);

                    _levelCount = Main.MainInstance().TotalLevelsForPack(value);
                    // Layout needs the pool from SetupLevelCells. Before that, only the level
                    // count and pack number are stored.
                    if (_levelCells != null && _levelCells.Count > 0)
                    {
                        _currentPack = value;
                        float topPosition = 0;
                        var cellHeight = _levelCells[0].GetComponent<RectTransform>().rect.height;
                        (_scrollContent.transform as RectTransform).sizeDelta = new Vector2(0, cellHeight * _levelCount);
                        // Indexes the pool directly, so a pack's level count must not exceed the
                        // pool size built in SetupLevelCells.
                        for (var i = 0; i < _levelCount; i++)
                        {
                            _levelCells[i].SetActive(true);
                            var levelCellScript = _levelCells[i].GetComponent<LevelCell>();
                            levelCellScript.levelValue = i + 1;

                            var levelCellRect = _levelCells[i].GetComponent<RectTransform> ();
                            // Cell i is centred at -(i + 0.5) × height below the top. With a
                            // height of 100, cell 0 sits at -50 and cell 2 at -250.
                            var yPos = topPosition - cellHeight * (i + 0.5f);
                            levelCellRect.localPosition = new Vector3 (levelCellRect.localPosition.x, yPos, levelCellRect.localPosition.z);

                            foreach (Transform child in _levelCells[i].transform)
                            {
                                if (child.name.Equals("Level Horizontal Divider"))
                                {
                                    // The divider shows under every cell except the last one in
                                    // the pack.
                                    child.gameObject.SetActive(i < _levelCount - 1);
                                }
                            }
                        }
                        // Pooled cells beyond this pack's level count stay hidden.
                        for (var i = _levelCount; i < _levelCells.Count; i++)
                        {
                            _levelCells[i].SetActive(false);
                        }
                    }
                }
                else
                {
                    Main.MainInstance().LoadPackgroundForPack(value, false);
                }

                _currentPack = value;
            }
        }

        void Start()
        {
            instance = this;

            _scrollContent = GameObject.Find ("Level Scroll Content");
            _levelCells = new List<GameObject>();
        }

        void Update()
        {

        }

        public void SetupLevelCells()
        {
            // Destroy takes effect at the end of the frame, but the list is cleared at once, so
            // only the new cells are tracked.
            foreach (Transform child in _scrollContent .transform)
            {
                Destroy(child.gameObject);
            }
            _levelCells.Clear();

            float topPosition = 0;
            // Fixed pool of 65 cells. The currentPack setter reuses this pool and never creates
            // more.
            for (int i = 0; i < 65; i++)
            {
                var levelCell = Instantiate(Resources.Load("Prefabs/Level Cell")) as GameObject;
                levelCell.transform.SetParent(_scrollContent.transform);
                // Stretches the cell horizontally. The flag child below gets the inverse scale, so
                // a factor of 1.25 gives it 0.8 and keeps its shape.
                levelCell.transform.localScale = new Vector3 (Main.MainInstance().packCellScaleXFactor, 1, 1);

                var transformRectLevel = levelCell.GetComponent <RectTransform> ();
                _cellHeight = transformRectLevel.rect.height;
                var yPos = topPosition - transformRectLevel.rect.height * (i + .5f);

                transformRectLevel.localPosition = new Vector3 (transformRectLevel.localPosition.x, yPos, transformRectLevel.localPosition.z);

                // The lambda reads levelValue at click time, so the numbers reassigned in the
                // currentPack setter take effect.
                levelCell.GetComponent<Button>().onClick.AddListener(()
                    => LevelClicked(levelCell.GetComponent<LevelCell>().levelValue));

                foreach (Transform child in levelCell.transform)
                {
                    if (child.name.Equals("Level Horizontal Divider"))
                    {
                        // Divider sprites cycle through five entries from PackSelect.
                        child.gameObject.GetComponent<Image>().sprite = PackSelect.instance.horizontalDividers[i%5];
                    }
                    else if (child.name.Equals("Level Icon Flag"))
                    {
                        child.localScale = new Vector3(1/Main.MainInstance().packCellScaleXFactor, 1, 1);
                    }
                }

                _levelCells.Add(levelCell);
            }
        }

        public void UpdateLevelCells()
        {
            var centeredCellIndex = 0;
            var totalLevels = Main.MainInstance().TotalLevelsForPack(_currentPack);
            float contentOffset = 0;
            // In the pack in progress, only levels 1 to currentLevel are enabled and the view
            // centres on currentLevel. Earlier packs enable everything and centre on the last
            // level. Later packs disable everything and centre on level 1.
            if (_currentPack == CryptoPlayerPrefs.GetInt("currentPack"))
            {
                var currentLevel = CryptoPlayerPrefs.GetInt("currentLevel");
                for (int i = 0; i < _levelCount; i++)
                {
                    _levelCells[i].GetComponent<LevelCell>().enabled = i < currentLevel;
                }
                centeredCellIndex = currentLevel;
            }
            else if (_currentPack < CryptoPlayerPrefs.GetInt("currentPack"))
            {
                for (int i = 0; i < _levelCount; i++)
                {
                    _levelCells[i].GetComponent<LevelCell>().enabled = true;
                }
                centeredCellIndex = totalLevels;
            }
            else
            {
                for (int i = 0; i < _levelCount; i++)
                {
                    _levelCells[i].GetComponent<LevelCell>().enabled = false;
                }
                centeredCellIndex = 1;
            }

            // Clamps the scroll to the content. With a height of 100, a view of 600 and 20 levels,
            // index 2 gives an offset of 200 and newY 0, which is the top. Index 10 gives 300 and
            // newY 700. Index 19 gives 600 - 100 = 500 and newY 1400, which is the bottom.
            if (_cellHeight * centeredCellIndex < scrollViewHeight / 2f)
            {
                contentOffset = _cellHeight * centeredCellIndex;
            }
            else if ((totalLevels - centeredCellIndex) * _cellHeight < scrollViewHeight / 2f)
            {
                contentOffset = scrollViewHeight - (totalLevels - centeredCellIndex) * _cellHeight;
            }
            else
            {
                contentOffset = scrollViewHeight / 2f;
            }

            var newY = _cellHeight * centeredCellIndex - contentOffset;
            (_scrollContent.transform as RectTransform).localPosition = new Vector3(0, newY, 0);
        }

        public void LevelClicked(int level)
        {
            if (CandyBase.IsInteractionBlocked()) return;
            CandyBase.DebugLog("Level Clicked! :" + level);

            // Same unlock rule that UpdateLevelCells uses for enabling cells, so locked cells do
            // nothing.
            var enabled = _currentPack < CryptoPlayerPrefs.GetInt("currentPack") ||
                (_currentPack == CryptoPlayerPrefs.GetInt("currentPack")
                 && level <= CryptoPlayerPrefs.GetInt("currentLevel"));

            if (enabled)
            {
                CandyBase.BlockInteraction();
                if (((Main) CandyBase.instance).soundEffectsOn)
                {
                    // Levels are 1-based and the cell list is 0-based.
                    _levelCells[level - 1].GetComponent<AudioSource>().Play();
                }

                SlideOut(CandySlideDirection.Left, true);

                // The level is set before Game slides in, so Game sees the chosen level.
                Game.instance.currentLevel = level;
                Game.instance.SlideIn(CandySlideDirection.Left);
            }
        }

        public void ScrollToTop()
        {
            var scrollView = this.gameObject.GetComponentInChildren<ScrollRect>();
            var scrollContent = _scrollContent.transform as RectTransform;
            scrollView.StopMovement();

            // The upward velocity is derived from the current offset and the deceleration rate. At
            // y = 1400 with a rate of 0.135, it is -1400 × 2 × 1.135 = -3178.
            var offset = -scrollContent.localPosition.y * 2 * (1f + scrollView.decelerationRate);
            scrollContent.localPosition = new Vector3(scrollContent.localPosition.x, scrollContent.localPosition.y - 1, scrollContent.localPosition.z);
            scrollView.velocity = new Vector2(0, offset);

        }

        public override void SlideIn(CandySlideDirection direction, bool isCover = false, float slideDuration = -1f, float delay = 0f)
        {
            // Cells are enabled and scrolled before the slide starts, so the scene arrives already
            // positioned.
            UpdateLevelCells();

            // When returning from Game, the slide is delayed by 0.2 and the back button's
            // "Back_IN" tween replays after 0.75. This needs a "Back Button" object carrying a
            // tween with that id.
            if (CandyBase.instance.currentScene == Game.instance)
            {
                delay = 0.2f;
                DG.Tweening.Tween backButtonTween = null;
                var backButton = GameObject.Find("Back Button");
                foreach (var tween in backButton.GetComponents<DG.Tweening.DOTweenAnimation>())
                {
                    if (tween.tween.id.Equals("Back_IN"))
                    {
                        backButtonTween = tween.tween;
                        break;
                    }
                }
                backButtonTween.SetDelay(0.75f).Restart(true);
            }
            
            base.SlideIn(direction, isCover, slideDuration, delay);
        }
    }
}
