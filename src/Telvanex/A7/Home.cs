/*
 * Runs the home screen. Start finds its labels and progress indicator by name, and each button
 * handler first plays the child audio source named after that button when sound effects are on.
 * Play slides home out and pack selection in, both to the left. Store opens the store popup, and
 * ShowInstructions slides instructions up over home. The SlideIn and SlideOut overrides hide or
 * show the shared back button and logo through tagged tweens before the base scene transition
 * runs.
 */
namespace Telvanex.A7
{
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;
    using ZKWCryptoPlayerPrefs;

    /**
     *  Per-scene script: <seealso cref="Telvanex.A7.Home"/>
     */
    public class Home : CandyScene
    {
        // Singleton
        public static Home instance;

        /// <summary>
        /// These fields are assigned by object name in Start, so anything set in the inspector is
        /// replaced when the scene starts.
        /// </summary>
        public Text sophisticationText;
        public Text positionText;
        public Text progressPercentText;
        public GameObject progressIndicator;
        public Text totalHintsText;

        // Use this for initialization
        void Start()
        {
            // Other screens reach this screen through the static field, which is set only once
            // Start has run.
            instance = this;

            // GameObject.Find returns only active objects, so each named object must exist and be
            // active when Start runs.
            sophisticationText = GameObject.Find("Home Sophistication Total").GetComponent<Text>();
            positionText = GameObject.Find("Home Position Text").GetComponent<Text>();
            progressPercentText = GameObject.Find("Home Progress Percentage").GetComponent<Text>();
            progressIndicator = GameObject.Find("Home Progress Indicator");
            totalHintsText = GameObject.Find("Home Hints Total").GetComponent<Text>();
        }

        // Update is called once per frame
        void Update()
        {
        }

        public void Play()
        {
            if (((Main)Main.instance).soundEffectsOn)
            {
                // Plays only the first child source whose object name matches. If none matches, no
                // sound plays, but the screen change still happens.
                AudioSource[] audios = this.GetComponentsInChildren<AudioSource>();
                foreach (AudioSource audio in audios)
                {
                    if (audio.name.Equals("Home Play Button"))
                    {
                        audio.Play();
                        break;
                    }
                }
            }

            // Passes true for isPrevious, and pack selection slides in from the same side so the
            // two screens move together.
            this.SlideOut(CandySlideDirection.Left, true);
            PackSelect.instance.SlideIn(CandySlideDirection.Left);
        }

        /// <summary>
        /// Uses the same sound lookup as Play, then opens the store popup without moving home.
        /// </summary>
        public void Store()
        {
            if (((Main)Main.instance).soundEffectsOn)
            {
                AudioSource[] audios = this.GetComponentsInChildren<AudioSource>();
                foreach (AudioSource audio in audios)
                {
                    if (audio.name.Equals("Home Store Button"))
                    {
                        audio.Play();
                        break;
                    }
                }
            }

            StorePanelPopup.instance.Show();
        }

        public void ShowInstructions()
        {
            CandyBase.LogFlurryEvent("Instructions - Launched");

            if (((Main)Main.instance).soundEffectsOn)
            {

                AudioSource[] audios = this.GetComponentsInChildren<AudioSource>();
                foreach (AudioSource audio in audios)
                {
                    if (audio.name.Equals("Home Instructions Button"))
                    {
                        audio.Play();
                        break;
                    }
                }
            }

            // Passes true for isCover and does not slide home out.
            Instructions.instance.SlideIn(CandySlideDirection.Up, true);

        }

        #region CandySceneOverride

        /// <summary>
        /// Hides the back button only if its Button is enabled, always hides the logo, and then
        /// hands off to the base transition.
        /// </summary>
        public override void SlideIn(CandySlideDirection direction, bool isCover = false, float slideDuration = -1.0f, float delay = 0.0f)
        {
            // Each tween is found by its id among the DOTweenAnimation components on the object,
            // and the loop stops at the first match.
            if (GameObject.Find("Back Button").GetComponent<Button>().enabled)
            {
                // Hide back button
                Tween backButtonTween = null;
                DOTweenAnimation[] backTweenAnimations = GameObject.Find("Back Button").GetComponents<DOTweenAnimation>();
                foreach (DOTweenAnimation backTweenAnimation in backTweenAnimations)
                {
                    if (backTweenAnimation.tween.id.Equals("Back_OUT"))
                    {
                        backButtonTween = backTweenAnimation.tween;
                        break;
                    }
                }
                backButtonTween.Restart();
            }

            // Hide Logo
            Tween logoTween = null;
            DOTweenAnimation[] logoTweenAnimations = GameObject.Find("Letter Soup Cafe Logo").GetComponents<DOTweenAnimation>();
            foreach (DOTweenAnimation logoTweenAnimation in logoTweenAnimations)
            {
                if (logoTweenAnimation.tween.id.Equals("Logo_OUT"))
                {
                    logoTween = logoTweenAnimation.tween;
                    break;
                }
            }
            logoTween.Restart();

            // When coming back from the game, any delay the caller gave is replaced with 0.2
            // seconds; from other scenes the delay passes through unchanged.
            if (CandyBase.instance.currentScene == Game.instance)
            {
                delay = 0.2f;
            }

            base.SlideIn(direction, isCover, slideDuration, delay);
        }

        /// <summary>
        /// Unlike SlideIn, this looks up the back button's show tween without checking whether the
        /// button is enabled.
        /// </summary>
        public override void SlideOut(CandySlideDirection direction, bool isPrevious = false, float slideDuration = -1.0f, float delay = 0.0f)
        {
            // Show back button
            Tween backButtonTween = null;
            DOTweenAnimation[] backTweenAnimations = GameObject.Find("Back Button").GetComponents<DOTweenAnimation>();
            foreach (DOTweenAnimation backTweenAnimation in backTweenAnimations)
            {
                if (backTweenAnimation.tween.id.Equals("Back_IN"))
                {
                    backButtonTween = backTweenAnimation.tween;
                    break;
                }
            }

            // Show Logo
            Tween logoTween = null;
            DOTweenAnimation[] logoTweenAnimations = GameObject.Find("Letter Soup Cafe Logo").GetComponents<DOTweenAnimation>();
            foreach (DOTweenAnimation logoTweenAnimation in logoTweenAnimations)
            {
                if (logoTweenAnimation.tween.id.Equals("Logo_IN"))
                {
                    logoTween = logoTweenAnimation.tween;
                    break;
                }
            }

            // SetDelay is applied before Restart, so the back button and logo reappear together
            // 0.25 seconds after the slide begins.
            backButtonTween.SetDelay(0.25f).Restart();
            logoTween.SetDelay(0.25f).Restart();

            base.SlideOut(direction, isPrevious, slideDuration, delay);
        }

        #endregion
    }
}
