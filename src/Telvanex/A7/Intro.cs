/*
 * Starts loading the main scene one frame into this scene. Start sets a flag, and the first Update
 * clears it and calls LoadGame, which turns on the busy indicator and begins an asynchronous load
 * at low background priority.
 */
namespace Telvanex.A7
{
    using ZKWCryptoPlayerPrefs;
    using UnityEngine.SceneManagement;
    using UnityEngine;

    /**
     *  Per-scene script: <seealso cref="Intro"/>
     */
    public class Intro : MonoBehaviour
    {
        #region Variables

        private bool _started;

        #endregion

        #region Lifecycle

        void Start()
        {
            this._started = true;
        }

        void Update()
        {
            if (this._started)
            {
                this._started = false;
                this.LoadGame();
            }
        }

        public void LoadGame()
        {
            // Begin busy indication
            GameObject.Find("Busy Indicator").SendMessage("turnOn");

            // Immediately load scene in the background
            Application.backgroundLoadingPriority = ThreadPriority.Low;
            SceneManager.LoadSceneAsync("Main");
        }

        #endregion
    }
}
