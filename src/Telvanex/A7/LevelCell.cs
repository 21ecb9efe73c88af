/*
 * Drives one cell in the level list by finding its children by object name. Setting levelValue
 * fills in the pack icon, the title, the word count from Main for this pack and level, and a
 * solved label based on the stored progress. Setting enabled recolours the children and swaps the
 * action icon between the play and lock sprites. A child whose name matches none of the cases is
 * treated as an Image by the enabled setter and skipped by the levelValue setter. Both setters
 * read the pack and level selection screens through their static instances.
 */
namespace Telvanex.A7
{
    using ZKWCryptoPlayerPrefs;
    using UnityEngine;
    using UnityEngine.UI;

    /**
     *  Per-scene script: <seealso cref="Telvanex.A7.LevelCell"/>
     */
    public class LevelCell : MonoBehaviour
    {
        /// <summary>
        /// Holds the value behind levelValue. The setter combines it with the pack being browsed to
        /// fill in the title, the word count and the solved state.
        /// </summary>
        private int _levelValue;
        /**
         *  <summary>Convenience method that instantly updates all properties correctly.</summary>
         */
        public int levelValue
        {
            get
            {
                return this._levelValue;
            }
            set
            {
                this._levelValue = value;

                // Quickly loop through children and update exact properties
                foreach (Transform child in transform)
                {
                    if (child.gameObject.name.Equals("Level Icon Flag"))
                    {
                        // The sprite key is a fixed prefix plus the pack number, so every pack
                        // needs a matching entry in packIconSprites.
                        child.GetComponent<Image>().sprite = PackSelect.instance.packIconSprites[ "a7_icon_pack" + LevelSelect.instance.currentPack];
                    }
                    else if (child.gameObject.name.Equals("Level Title"))
                    {
                        child.GetComponent<Text>().text = "Level " + this._levelValue;
                    }
                    else if (child.gameObject.name.Equals("Level Total Words"))
                    {
                        // The word count is the length of the solution array Main returns for this
                        // pack and level.
                        child.GetComponent<Text>().text = ((Main)Main.instance).GetSolutionsForPackAndLevel(LevelSelect.instance.currentPack, this._levelValue).Length + " Words";
                    }
                    else if (child.gameObject.name.Equals("Level Solved"))
                    {
                        // The saved pack and level the player has reached, read again each time so
                        // the label follows the latest save.
                        int currentPack = CryptoPlayerPrefs.GetInt("currentPack");
                        int currentLevel = CryptoPlayerPrefs.GetInt("currentLevel");

                        // A level counts as solved if it is in an earlier pack than the saved one,
                        // or in the same pack with a lower number. For example, with pack 2 and
                        // level 5 saved, levels 1 to 4 of pack 2 show Solved, level 5 shows Not
                        // Solved, and every level of pack 1 shows Solved.
                        bool isSolved = LevelSelect.instance.currentPack < currentPack || (LevelSelect.instance.currentPack == currentPack && this.levelValue < currentLevel);

                        child.GetComponent<Text>().text = isSolved ? "Solved" : "Not Solved";
                    }
                }
            }
        }

        private bool _enabled;
        public bool enabled
        {
            get
            {
                return this._enabled;
            }
            // Enabled children go fully opaque, with a yellow title. Disabled ones fade to 20%
            // alpha, or 15% for the icon flag and the action icon.
            set
            {
                this._enabled = value;

                // Quickly loop through children and update colors quick
                Color onColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                // Opaque yellow, with red and green at 1 and blue at 0, used only for the enabled
                // title.
                Color fontOnColor = new Color(1.0f, 1.0f, 0.0f, 1.0f);
                Color offColor = new Color(1.0f, 1.0f, 1.0f, 0.2f);
                // 15% alpha, which fades the icon flag and action icon a little further than the
                // text.
                Color thumbnailOffColor = new Color(1.0f, 1.0f, 1.0f, 0.15f);

                foreach (Transform child in transform)
                {
                    if (child.gameObject.name.Equals("Level Icon Flag"))
                    {
                        if (this._enabled)
                        {
                            child.GetComponent<Image>().color = onColor;
                        }
                        else
                        {
                            child.GetComponent<Image>().color = thumbnailOffColor;
                        }
                    }
                    else if (child.gameObject.name.Equals("Level Title"))
                    {
                        if (this._enabled)
                        {
                            child.GetComponent<Text>().color = fontOnColor;
                        }
                        else
                        {
                            child.GetComponent<Text>().color = offColor;
                        }
                    }
                    else if (child.gameObject.name.Equals("Level Total Words"))
                    {
                        if (this._enabled)
                        {
                            child.GetComponent<Text>().color = onColor;
                        }
                        else
                        {
                            child.GetComponent<Text>().color = offColor;
                        }
                    }
                    else if (child.gameObject.name.Equals("Level Solved"))
                    {
                        if (this._enabled)
                        {
                            child.GetComponent<Text>().color = onColor;
                        }
                        else
                        {
                            child.GetComponent<Text>().color = offColor;
                        }
                    }
                    else if (child.gameObject.name.Equals("Level Action Icon"))
                    {
                        // The action icon changes sprite as well as colour: play when enabled,
                        // lock when disabled.
                        if (this._enabled)
                        {
                            child.GetComponent<Image>().sprite = PackSelect.instance.playSprite;
                            child.GetComponent<Image>().color = onColor;
                        }
                        else
                        {
                            child.GetComponent<Image>().sprite = PackSelect.instance.lockSprite;
                            child.GetComponent<Image>().color = thumbnailOffColor;
                        }
                    }
                    else
                    {
                        // Any other child is assumed to carry an Image component, which fades to
                        // 20% alpha when disabled.
                        if (this._enabled)
                        {
                            child.GetComponent<Image>().color = onColor;
                        }
                        else
                        {
                            child.GetComponent<Image>().color = offColor;
                        }
                    }
                }
            }
        }

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
