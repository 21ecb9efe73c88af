/*
 * Runs a three-step onboarding popup whose progress is kept in encrypted prefs under onBoardStep.
 * ContinuePressed moves step 1 to 2 and 2 to 3, restarting the matching fade-out tweens. From any
 * other step it marks onboarding finished with −1 and closes. Each press is saved. While on step
 * 3, the first new touch is passed on to the game scene.
 */
namespace Telvanex.A7
{
    using System.Collections.Generic;
    using DG.Tweening;
    using ZKWCryptoPlayerPrefs;
    using UnityEngine;
    using UnityEngine.UI;

    /**
     *  Per-scene script: <seealso cref="Telvanex.A7.JpOnboard"/>
     */
    public class JpOnboard : CandyPopup
    {
        // Singleton
        public static JpOnboard instance;

        private Button _continueButton;

        private bool _wasTouched;

        /// <summary>
        /// −2 means the stored step has not been read yet. −1 means onboarding is finished. 1 to 3
        /// are live steps.
        /// </summary>
        private int _onBoardStep = -2;
        /**
         *  <summary>The current step of the onboard experience for a the current onboard session.</summary>
         */
        public int onBoardStep
        {
            get
            {
                return this._onBoardStep;
            }
        }

        // Use this for initialization
        void Start()
        {
            instance = this;
            this._continueButton = base.GetComponent<Button>();
        }

        // Update is called once per frame
        void Update()
        {
            if (this._onBoardStep == -2)
            {
                // Read on the first Update rather than in Start, so it happens on the first frame
                // this object runs while active.
                this._onBoardStep = CryptoPlayerPrefs.GetInt("onBoardStep");

                // Normalize the value: any unfinished onboarding restarts at the first step
                if (this._onBoardStep > -1)
                {
                    // For example, a stored 3 from a session that was cut short becomes 1. A
                    // stored −1 stays finished.
                    this._onBoardStep = 1;
                }
            }
            else if (this._onBoardStep == 3 && !this._wasTouched)
            {
                // On step 3, each touch that begins this frame marks both this popup and the game
                // as touched and is passed to CheckNoodleTouch. Once _wasTouched is set, scanning
                // stops until Show resets it.
                Vector3 touchVector = Vector3.zero;
                foreach (Touch touch in Input.touches)
                {
                    if (touch.phase == TouchPhase.Began)
                    {
                        _wasTouched = true;
                        touchVector = touch.position;
                        Game.instance.wasTouched = true;
                        Game.instance.CheckNoodleTouch(touchVector);
                    }
                }
            }
        }

        public void ContinuePressed()
        {
            // Presses are ignored while the Button on this object is not interactable.
            if (this._continueButton.IsInteractable())
            {
                CandyBase.DebugLog("ON BOARD: " + this._onBoardStep);

                switch (this._onBoardStep)
                {
                    case 1:
                        this._onBoardStep = 2;

                        List<Tween> fadeOut1Tweens = DOTween.TweensById("ONBOARD_1_FADE_OUT");
                        foreach (Tween tween in fadeOut1Tweens)
                        {
                            tween.Restart();
                        }

                        break;
                    case 2:
                        this._onBoardStep = 3;

                        List<Tween> fadeOut2Tweens = DOTween.TweensById("ONBOARD_2_FADE_OUT");
                        foreach (Tween tween in fadeOut2Tweens)
                        {
                            tween.Restart();
                        }

                        break;
                    // Reached from step 3 and from any unexpected value. All of these end
                    // onboarding.
                    default:
                        this._onBoardStep = -1;

                        // Wrap up the process.
                        this.Close();
                        break;
                }

                // Saved after every press, so once onboarding ends the stored value is −1.
                // Unfinished values are brought back to 1 on the next load.
                CryptoPlayerPrefs.SetInt("onBoardStep", this._onBoardStep);
                CryptoPlayerPrefs.Save();
            }
        }

        #region CandyPopupInstance

        public override void Show()
        {
            base.Show();
            // Reset on each Show so a new session can again pass one touch through at step 3.
            this._wasTouched = false;
            ((Main)Main.instance).mainCameraBlur.enabled = true;
            ((Main)Main.instance).overlayCamera.enabled = true;
            base.gameObject.SetActive(true);
        }

        public override void Close()
        {
            base.Close();
            base.gameObject.SetActive(false);
            ((Main)Main.instance).mainCameraBlur.enabled = false;
            ((Main)Main.instance).overlayCamera.enabled = false;
        }

        #endregion
    }
}
