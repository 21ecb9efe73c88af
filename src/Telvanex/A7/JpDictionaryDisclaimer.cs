/*
 * Shows and hides the dictionary disclaimer popup, blurring the main camera and enabling the
 * overlay camera while it is open. Each Show restarts the entry tween and rewinds the text and
 * continue fade-ins to their start. It then stores the current UTC time as a string, increments a
 * display counter in encrypted prefs and logs an analytics event. Close reverses the camera and
 * active state.
 */
namespace Telvanex.A7
{
    using System.Collections.Generic;
    using DG.Tweening;
    using ZKWCryptoPlayerPrefs;
    using UnityEngine;
    using UnityEngine.UI;

    /**
     *  Per-scene script: <seealso cref="Telvanex.A7.JpDictionaryDisclaimer"/>
     *  
     *	A popup showing the dictionary disclaimer; it records when and how often it was shown.
     */
    public class JpDictionaryDisclaimer : CandyPopup
    {
        // Singleton
        public static JpDictionaryDisclaimer instance;

        // Use this for initialization
        void Start()
        {
            instance = this;
        }

        // Update is called once per frame
        void Update()
        {
        }

        #region CandyPopupInstance

        public override void Show()
        {
            base.Show();
            ((Main)Main.instance).mainCameraBlur.enabled = true;
            ((Main)Main.instance).overlayCamera.enabled = true;
            base.gameObject.SetActive(true);

            DOTween.Restart("DISCLAIMER_ENTRY");
            DOTween.Rewind("DISCLAIMER_TEXT_FADE_IN");
            DOTween.Rewind("DISCLAIMER_CONTINUE_FADE_IN");

            CryptoPlayerPrefs.SetString("dateOfLastDictionaryDisclaimer", System.DateTime.UtcNow.ToString());
            // The counter is saved straight away, so every Show is counted even if the app stops
            // before Close.
            CryptoPlayerPrefs.SetInt("dictionaryDisclaimerCount", CryptoPlayerPrefs.GetInt("dictionaryDisclaimerCount") + 1);
            CryptoPlayerPrefs.Save();

            CandyBase.LogFlurryEvent("JP - Dictionary Disclaimer");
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
