/*
 * Displays one letter cell of an answer, with colours taken from Game.instance for normal,
 * keyword, hint and duplicate states. Init must run before the other methods, because it caches
 * the child renderers, the text, the starting scale and the filled sprite. AnimateAnswer either
 * shrinks the cell to zero and then has ShowAnswer grow it back to the cached scale, or, for a
 * non-hint keyword, fades the star upward while the letter fades in. ShowAlreadyFound briefly
 * shows the filled duplicate look, then reverts through ShowAnswer.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using DG.Tweening;

namespace Telvanex.A7 {
	public class AnswerBox : MonoBehaviour {

		private bool _isKeyword = false;
		public bool isKeyword {
			get { return _isKeyword; }
			// Colours are applied only once Game.instance and the renderers exist; before Init
			// only the flag is stored, and Init reapplies it.
			set {
				if (Game.instance != null && _letterBox != null) {
					if (value == true) {
						_letterText.color = Game.instance.answerBoxKeywordColor;
						_keywordStar.color = Game.instance.answerBoxKeywordColor;
						_letterBox.color = Game.instance.answerBoxKeywordColor;
						_keywordStar.gameObject.SetActive(true);
					} else {
						_letterText.color = Game.instance.answerBoxNormalColor;
						_keywordStar.color = Game.instance.answerBoxNormalColor;
						_letterBox.color = Game.instance.answerBoxNormalColor;
						_keywordStar.gameObject.SetActive(false);
					}
				}
				_isKeyword = value;
			}
		}

		private bool _isHint = false;
		public bool isHint {
			get { return _isHint; }
			set {
				if (value) {
					// Hint letters keep the hint colour but at 0.3 alpha, so the letter shows
					// faintly.
					_letterText.color = new Color(Game.instance.answerBoxHintColor.r, Game.instance.answerBoxHintColor.g, Game.instance.answerBoxHintColor.b, 0.3f);
					_letterBox.color = Game.instance.answerBoxHintColor;
				} else if (isKeyword) {
					// Trigger isKeyword again just to refresh things
					isKeyword = isKeyword;
				} else if (Game.instance != null && _letterBox != null) {
					// Otherwise, it's a regular letter box
					_letterText.color = Game.instance.answerBoxNormalColor;
					_letterBox.color = Game.instance.answerBoxNormalColor;
				}
				_isHint = value;
			}
		}
		public int order = 0;
				
		private float _perOrderDelay = 0.05f;
		private float _revealDuration = 0.3f;

		private Text _letterText;
		private SpriteRenderer _letterBox;
		private SpriteRenderer _keywordStar;

		private Vector3 _growScale;

		private Sprite _emptyBoxSprite;
		private Sprite _filledBoxSprite;

		// Use this for initialization
		void Start () {
		}

		public void Init() {

			// Renderers are found by child object name, so renaming "Letter Box" or "Keyword Star"
			// leaves these fields unset.
			SpriteRenderer[] allRenderers = GetComponentsInChildren<SpriteRenderer>();
			foreach(SpriteRenderer rend in allRenderers) {
				if (rend.gameObject.name.Equals("Letter Box")) {
					_letterBox = rend;
				} else if (rend.gameObject.name.Equals("Keyword Star")) {
					_keywordStar = rend;
				}
			}

			_letterText = GetComponentInChildren<Text>();
			_letterText.enabled = false;
			// Assigning the flags to themselves runs their setters now that the renderers are
			// cached.
			isKeyword = _isKeyword;
			isHint = _isHint;

			// The scale at Init time is the target for the grow tween in ShowAnswer.
			_growScale = new Vector3(transform.localScale.x, transform.localScale.y, transform.localScale.z);
			_emptyBoxSprite = _letterBox.sprite;
			Sprite[] sprites = Resources.LoadAll<Sprite>("Sprites/UI_elements");
			for (int i = 0; i < sprites.Length; i++) {
				// If no sprite has this name, the field stays null.
				if (sprites[i].name.Equals("a7_letterBoxFILLED_9cut")) {
					_filledBoxSprite = sprites[i];
				}
			}

		}
		
		// Update is called once per frame
		void Update () {
		
		}

		public void ShowAnswer(bool willBeHint, bool animated) {
			_letterText.enabled = true;
			_letterBox.sprite = _emptyBoxSprite;
			isHint = willBeHint;
			_keywordStar.gameObject.SetActive(false);

			if (animated) {
				transform.DOScale(_growScale, _revealDuration).SetEase(Ease.OutBack);
			}
		}

		public void AnimateAnswer(bool willBeHint) {
			

			// A keyword that is not a hint skips the shrink and grow.
			if (_isKeyword && !willBeHint) {
				AnimateKeyword();
			} else {
				float myDelay = 0;
				// Staggers the reveal by position, so order 4 waits 4 × 0.05 = 0.2 s. Hints get no
				// delay.
				if (!willBeHint) myDelay = order * _perOrderDelay;

				transform.DOScale(0, _revealDuration).SetDelay(myDelay).OnComplete(()=>{

					// Reveal the letter
					ShowAnswer(willBeHint, true);

				});
			}
		}	

		private void AnimateKeyword() {
					
			// For a hint keyword, this branch only applies the keyword colours.
			if (isHint) {
				// Keywords don't show hint graphics
				_letterText.color = Game.instance.answerBoxKeywordColor;
				_letterBox.color = Game.instance.answerBoxKeywordColor;
				
			} else if (_letterText.enabled == false) {

				float myDelay = order * _perOrderDelay;
				// 3 × 0.3 gives 0.9 s.
				float animTime = _revealDuration*3;

				// Fade Star
				_keywordStar.DOFade(0, animTime).SetDelay(myDelay).OnComplete(()=>{
					_keywordStar.gameObject.SetActive(false);
				});

				// Rise Star
				_keywordStar.transform.DOLocalMoveY(64,animTime).SetRelative().SetDelay(myDelay);
						
				// Fade Letter In
				_letterText.enabled = true;
				// From() tweens from alpha 0 to the current alpha, so the letter fades in.
				_letterText.DOFade(0, animTime).SetDelay(myDelay).From();
			}
		}
		
		public void ShowAlreadyFound() {
			_letterBox.sprite = _filledBoxSprite;

				_letterBox.color = Game.instance.answerBoxDuplicateColor;
				_letterText.color = Game.instance.answerBoxTextDuplicateColor;
			// After 0.5 s, ShowAnswer(false, false) restores the empty sprite and normal or
			// keyword colours without rescaling.
			CandyBase.GameWait(0.5f, gameObject, RevertFromAlreadyFound);
		}
		
		public void RevertFromAlreadyFound() {
			ShowAnswer(false, false);
		}
	}
}
