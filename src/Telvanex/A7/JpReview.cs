/*
 * Runs an in-app review prompt with five star buttons, which Start finds by name. A tap fixes the
 * rating, shows it on the stars and opens a native Android dialog chosen by the rating. A rating
 * of 4 or more offers the store rating page, and lower ratings offer a feedback email. The dialog
 * callbacks log the choice and update the reviewRope keys in encrypted prefs. Show makes the stars
 * tappable again and replays the popup tweens.
 */
namespace Telvanex.A7
{
    using System;
    using System.Collections.Generic;
    using ZKWCryptoPlayerPrefs;
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;

    /**
     *  Per-scene script: <seealso cref="Telvanex.A7.JpReview"/>
     */
    public class JpReview : CandyPopup
    {
        // Singleton
        public static JpReview instance;

        // Use this for initialization
        void Start()
        {
            instance = this;

            // Order matters: index i holds star i + 1, and StarPressed and Show both depend on
            // that.
            this._starButtons = new List<Button>();
            this._starButtons.Add(GameObject.Find("Star 1").GetComponent<Button>());
            this._starButtons.Add(GameObject.Find("Star 2").GetComponent<Button>());
            this._starButtons.Add(GameObject.Find("Star 3").GetComponent<Button>());
            this._starButtons.Add(GameObject.Find("Star 4").GetComponent<Button>());
            this._starButtons.Add(GameObject.Find("Star 5").GetComponent<Button>());
        }

        // Update is called once per frame
        void Update()
        {
        }

        /// <summary>
        /// Treats rating as a star count. A rating of 0 leaves every star grey, and anything above
        /// 5 turns all five gold.
        /// </summary>
        public void StarPressed(int rating)
        {
            for (int i = 0; i <= 4; i++)
            {
                ColorBlock cb = this._starButtons[i].colors;
                // Stars show their disabled colour because every star is made non-interactable
                // below. With rating 3, stars 1 to 3 turn gold and stars 4 and 5 grey.
                if (i < rating)
                {
                    cb.disabledColor = new Color32(223, 200, 85, 255);
                }
                else
                {
                    cb.disabledColor = new Color32(100, 100, 100, 255);
                }
                this._starButtons[i].colors = cb;
                this._starButtons[i].interactable = false;
            }

            // Wait for animation to play out
            CandyBase.GameWait(0.5f, this.gameObject, () => { this.Close(); });

            // Close is passed as a callback to run after half a second, so the dialog below is
            // created straight away. The dialog's result comes back later through ActionComplete.
            if (rating >= 4)
            {
                AndroidDialog dialog = AndroidDialog.Create("Thank you", "Thanks! We think you're awesome too! Would you mind taking a moment to leave your rating on the Play Store?", "Sure!", "I don't like " + CandyBase.instance.productName);
                dialog.ActionComplete += OnDialogClosePositive;
            }
            else
            {
                AndroidDialog dialog = AndroidDialog.Create("Thank you", "Thanks for your feedback. Would you mind telling us what we can do to improve the app for you?", "Send Email", "Not now");
                dialog.ActionComplete += OnDialogCloseNegative;
            }
        }

        /// <summary>
        /// YES stores 0 under reviewRopeShouldShow and opens the rating page at the marketplace
        /// URL. NO leaves that flag alone and stores UTC now plus 24 hours under
        /// reviewRopeTimeThreshold. Any other result saves nothing.
        /// </summary>
        private void OnDialogClosePositive(AndroidDialogResult result)
        {
            switch (result)
            {
                case AndroidDialogResult.YES:
                    CandyBase.LogFlurryEvent("Review Rope Positive - Rate now");
                    CryptoPlayerPrefs.SetInt("reviewRopeShouldShow", 0);
                    CryptoPlayerPrefs.Save();
                    AndroidNativeUtility.OpenAppRatingPage(CandyBase.instance.marketplaceUrl);
                    
                    break;
                case AndroidDialogResult.NO:
                    CandyBase.LogFlurryEvent("Review Rope Positive - No");
                    // DateTime.ToString uses the current culture's format, so code that reads this
                    // value back must parse it the same way.
                    DateTime threshold = DateTime.UtcNow.AddHours(24);
                    CryptoPlayerPrefs.SetString("reviewRopeTimeThreshold", threshold.ToString());
                    CryptoPlayerPrefs.Save();
                    break;
            }
        }

        /// <summary>
        /// Whatever the result, reviewRopeShouldShow is set to 0 at the end. Only YES builds a
        /// mailto link.
        /// </summary>
        private void OnDialogCloseNegative(AndroidDialogResult result)
        {
            switch (result)
            {
                case AndroidDialogResult.YES:
                    CandyBase.LogFlurryEvent("Review Rope Negative - Send Email");
                    string email = "support@studio.example";
                    // EscapeURL encodes spaces as '+', which would appear literally in a mailto
                    // subject, so each '+' is changed to %20. A '+' in the original text was
                    // already encoded as %2B and is left as it is.
                    string subject = WWW.EscapeURL("Feedback for " + CandyBase.instance.productName + " v" + CandyBase.instance.versionString + " (" + SystemInfo.deviceModel + ") (" + SystemInfo.operatingSystem + ")").Replace("+", "%20");
                    Application.OpenURL("mailto:" + email + "?subject=" + subject);
                    break;
                case AndroidDialogResult.NO:
                    CandyBase.LogFlurryEvent("Review Rope Negative - No");
                    break;
            }

            CryptoPlayerPrefs.SetInt("reviewRopeShouldShow", 0);
            CryptoPlayerPrefs.Save();
        }

        private List<Button> _starButtons;

        #region CandyPopupInstance

        /// <summary>
        /// Sets every star back to grey and tappable and rewinds each star's tween before
        /// activating the object, so a popup shown after an earlier rating starts fresh.
        /// </summary>
        public override void Show()
        {
            base.Show();

            // Stars are made tappable again; rewind animations first for logo pulsing
            for (int i = 0; i <= 4; i++)
            {
                ColorBlock cb = this._starButtons[i].colors;
                cb.disabledColor = new Color32(100, 100, 100, 255);
                this._starButtons[i].colors = cb;
                this._starButtons[i].interactable = true;
                this._starButtons[i].GetComponent<DOTweenAnimation>().tween.Rewind();
            }

            ((Main)Main.instance).mainCameraBlur.enabled = true;
            ((Main)Main.instance).overlayCamera.enabled = true;
            base.gameObject.SetActive(true);
            // The tap hint is rewound to its start rather than played. The overlay tween below is
            // restarted.
            GameObject.Find("Tap a Star").GetComponent<DOTweenAnimation>().tween.Rewind();
            // Restart animations
            GameObject.Find("JP Review Overlay").GetComponent<DOTweenAnimation>().tween.Restart();
        }

        /// <summary>
        /// Hides the object and turns off the blur and overlay cameras that Show turned on.
        /// </summary>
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
