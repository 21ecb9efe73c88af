/*
 * Game-side logic for a partial Main class, covering several related jobs. It reads level data
 * from _packLevels, where each pack number and level number lead to a dictionary with "chars",
 * "theme" and "solutions". It converts between pack/level pairs and cumulative level counts, then
 * uses those counts for percent complete, job-title ranks and pip totals. It picks per-pack art,
 * music, soup colour and welcome text. It chains the Google Play billing callbacks: connect, then
 * load products, then consume purchases, and only then grant hints. It also gates interstitial
 * ads. Progress comes from the CryptoPlayerPrefs keys "currentPack" and "currentLevel", and prices
 * are shared through _productInfoDict.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System;
using System.Text;

namespace Telvanex.A7
{
    public partial class Main : CandyBase
    {

        // RESIZER
        private void InstructionsTextResizing(GameObject cardObject, Vector2 newCardSize)
        {
            // Both ratios compare the requested card size with the card's current sizeDelta, so
            // the current size must be non-zero on both axes. Example: a 200x300 card resized to
            // 100x150 gives horiz = 0.5 and vert = 0.5.
            float horiz = newCardSize.x / cardObject.GetComponent<RectTransform>().sizeDelta.x;                 // calculate a horizontal relationship
            float vert = newCardSize.y / cardObject.GetComponent<RectTransform>().sizeDelta.y;                  // calculate a vertical relationship

            // Unity's GetComponentsInChildren also returns components on cardObject itself, so a
            // Text or Image on the card root is scaled along with its children.
            foreach (Text instruction in cardObject.GetComponentsInChildren<Text>())                            // modify text elements in the target card
            {
                RectTransform rt = instruction.GetComponent<RectTransform>();
                rt.sizeDelta = new Vector2(rt.sizeDelta.x * horiz, rt.sizeDelta.y * vert);                      // resize first
                rt.localPosition = new Vector3(rt.localPosition.x * horiz, rt.localPosition.y * vert, rt.localPosition.z); // reposition second
                // Font size follows only the horizontal ratio and is rounded to a whole size. With
                // horiz = 0.5, a size 30 font becomes 15.
                instruction.fontSize = Mathf.RoundToInt(instruction.fontSize * horiz);                          // resize text font
            }

            // Images get the same size and position scaling as text but have no font. The ratios
            // were computed before either loop, so scaling one element does not change them.
            foreach (Image instruction in cardObject.GetComponentsInChildren<Image>())                          // modify image elements
            {
                RectTransform rt = instruction.GetComponent<RectTransform>();
                rt.sizeDelta = new Vector2(rt.sizeDelta.x * horiz, rt.sizeDelta.y * vert);                      // resize first
                rt.localPosition = new Vector3(rt.localPosition.x * horiz, rt.localPosition.y * vert, rt.localPosition.z); // reposition second
            }
        }
        
        /// <summary>
        /// The pack number becomes both the sprite name suffix and, after a cast to PACK_CAFES, the
        /// key for the music choice. So pack numbers must match the enum values. Example: pack 3
        /// loads "Sprites/Packgrounds/a7_bg3".
        /// </summary>
        public void LoadPackgroundForPack(int pack, bool fade = true)
        {
            DebugLog("CHANGING PACKGROUND TO: " + pack);

            if (fade)
            {
                // DOTween's OnComplete sets the single completion callback of the fade-out tween.
                // The swap of art and music therefore happens while the screen is faded out, and
                // the most recent request's pack is the one applied.
                _bgFadeOutTween.OnComplete(() =>
                {
                    _background.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprites/Packgrounds/a7_bg" + pack);  // change background art

                    AudioSource track = _background.GetComponent<AudioSource>();
                    // The track is stopped before the clip is replaced, so the old pack's music
                    // never overlaps the new one.
                    track.Stop();
                    track.loop = true;
                    // The music file number is the integer value of the PACK_MUSIC group, not the
                    // pack. Packs that share a group share one music file.
                    track.clip = Resources.Load<AudioClip>("Music/a7_msc" + (int)MusicForPack((PACK_CAFES)pack));  // change music
                    track.Play();
                    
                    // The fade-in only starts after the new art and music are in place, which
                    // completes the out-swap-in sequence.
                    _bgFadeInTween.Restart(true);
                });

                // The fade-out is restarted after its callback is attached, so the callback is in
                // place when the tween finishes.
                _bgFadeOutTween.Restart(true);
            } else
            {
                // Without a fade, the art and music swap at once, with the same loading steps as
                // in the fade callback.
                _background.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprites/Packgrounds/a7_bg" + pack);  // change background art

                AudioSource track = _background.GetComponent<AudioSource>();
                track.Stop();
                track.loop = true;
                track.clip = Resources.Load<AudioClip>("Music/a7_msc" + (int)MusicForPack((PACK_CAFES)pack));  // change music
                track.Play();
            }
            
        }

        // SOUND CONTROL
        public void ToggleMusic(bool state)
        {
            // Music is muted by volume rather than stopped, so the track keeps its place and
            // resumes audibly as soon as the volume returns to 0.75.
            AudioSource track = _background.GetComponent<AudioSource>();
            if (state)
            {
                track.volume = 0.75f;
            }
            else
            {
                track.volume = 0;
            }
        }
        public void PlaySoundEffect(AudioClip sound)
        {
            if (soundEffectsOn)
            {
                // Effects play through CandyBase's AudioSource with PlayOneShot, so overlapping
                // effects do not cut each other off or replace its clip.
                CandyBase.instance.GetComponent<AudioSource>().PlayOneShot(sound);
            }
        }

        public void PlayVoiceEffect(AudioClip voice)
        {
            if (voiceEffectsOn)
            {
            }
        }

        // THEMES, PACKS AND PROGRESSION OVERALL

        public string[] GetCharsForPackAndLevel(int pack, int level)
        {
            // The level entry stores values as object, so the cast needs "chars" to hold a string
            // array. Any other stored type throws InvalidCastException.
            return (string[])_packLevels[pack][level]["chars"];
        }

        public string GetKeywordForPackAndLevel(int pack, int level)
        {
            // A theme of "0" means the level has no keyword and is returned unchanged, with no
            // dice roll.
            var keyword = (string)_packLevels[pack][level]["theme"];
            if (keyword.Equals("0"))
            {
                return keyword;
            }

            // we want higher chances of keeping the keyword earlier in the game
            // and lower chances of keeping the keyword if the player is doing well
            var probability = 100; // 100% chance to keep
            // The chance of keeping the keyword depends only on hintCount. Below 10 it is 100,
            // from 10 to 19 it is 37, from 20 to 29 it is 20, and from 30 up it is 10.
            if (MainInstance().hintCount >= 10)
            {
                if (MainInstance().hintCount < 20)
                {
                    probability = 37; // 37% chance to keep
                }
                else if (MainInstance().hintCount < 30)
                {
                    probability = 20; // 20% chance to keep
                }
                else
                {
                    probability = 10; // 10% chance to keep
                }
            }

            // Random.Range with integer bounds excludes the upper bound, so the roll is 0 to 99
            // plus one, giving 1 to 100. With probability 100 no roll can exceed it, so the
            // keyword is always kept. With hintCount 25, rolls 21 to 100 drop it.
            var diceRoll = UnityEngine.Random.Range(0, 100) + 1; // 1-100
            if (diceRoll > probability)
            {
                // 100 - 37  = 63% chance of being bypassed
                // 100 - 20  = 80% chance of being bypassed
                // 100 - 10  = 90% chance of being bypassed
                keyword = "0";
                DebugLog("bypassing keyword! - diceRoll=" + diceRoll + " probability=" + probability);
                // A bypass is reported to analytics as well as the debug log, so the rate of
                // dropped keywords can be tracked.
                LogFlurryEvent("Progress - Keyword Bypassed");
            }
            else
            {
                DebugLog("keeping keyword! - diceRoll=" + diceRoll + " probability=" + probability);
            }
            

            return keyword;
        }

        public string[] GetSolutionsForPackAndLevel(int pack, int level)
        {
            // Solutions are read the same way as chars and must be stored as a string array under
            // "solutions".
            return (string[])_packLevels[pack][level]["solutions"];
        }

        public int TotalPacks()     // returns the total packs
        {
            // The pack count is the number of entries in _packLevels. The other methods treat
            // packs as numbered from 1 when they loop.
            return _packLevels.Count;
        }

        public int TotalLevelsForPack(int pack)     // returns the total levels for a given pack
        {
            // A pack number above the pack count returns 0 instead of indexing _packLevels.
            if (pack > TotalPacks())
            {
                return 0;
            } else
            {
                return _packLevels[pack].Count;
            }
        }

        public int TotalLevelsForGame() // returns the total levels for the game
        {
            return _totalGameLevels;
        }

        /// <summary>
        /// Pack and level are 1-based. The result is the number of levels finished before this one:
        /// every level of every earlier pack, plus level - 1. Example: if pack 1 has 10 levels and
        /// pack 2 has 12, pack 3 level 5 gives 22 + 4 = 26.
        /// </summary>
        public int LevelsCountAtPackAndLevel(int pack, int level)   // divides levels across packs - true count for game level progression
        {
            int levelsUntilCurrentPack = 0;
            for (int i = 1; i < pack; i++)
            {
                levelsUntilCurrentPack += TotalLevelsForPack(i);
            }

            return levelsUntilCurrentPack + (level - 1); // -1 because we want to return total completed and passed levels, not total levels and passed levels
        }

        public int percentComplete() // returns 0 through 100 depending of total and passed level progression
        {
            // Progress comes from the saved current pack and level, so the result counts levels
            // passed, not the level now being played.
            var currentLevelsPassed = LevelsCountAtPackAndLevel(CryptoPlayerPrefs.GetInt("currentPack"), CryptoPlayerPrefs.GetInt("currentLevel"));
            var gameTotal = TotalLevelsForGame();
            
            var percent = 0;

            if(gameTotal != 0) // avoid dividing by zero
            {
                // Multiplying by 100f first keeps the fraction before rounding. Example: 26 passed
                // out of 200 gives 2600 / 200 = 13.
                percent = Mathf.RoundToInt((100f * currentLevelsPassed) / gameTotal);
            }

            return percent;
        }

        public int DifficultyForPack(int pack) // levels of difficulty according to standard language learning difficulties in pip packs
        {
            var difficultyLevel = 0;
            // Pack numbers outside 1 to 30 match no case and keep difficulty 0.
            switch (pack)
            {
                case 1:
                    difficultyLevel = 1;
                    break;
                case 2:
                case 3:
                    difficultyLevel = 2;
                    break;
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                    difficultyLevel = 3;
                    break;
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                case 16:
                case 17:
                case 18:
                case 19:
                    difficultyLevel = 4;
                    break;
                case 20:
                case 21:
                case 22:
                case 23:
                case 24:
                case 25:
                case 26:
                case 27:
                case 28:
                case 29:
                case 30:
                    difficultyLevel = 5;
                    break;
            }

            return difficultyLevel;
        }

        public int TotalSophisticationAvailableForPack(int pack)    // returns the total sophistication pips users up to or in a pack can reach
        {
            // Pips available in a pack equal the per-level reward times the pack's level count.
            // Example: pack 3 with 12 levels gives 2 × 12 = 24.
            return SophisticationRewardedPerLevelInPack(pack) * TotalLevelsForPack(pack);
        }

        public int TotalSophisticationNeededForPack(int pack) // returns the total pips needed to unlock the entire next pack
        {
            int pipsNeeded = 0;
            // Only packs before the given one are summed. Pack 1 therefore needs 0 pips, and pack
            // 4 needs the totals of packs 1, 2 and 3.
            for (int i = 1; i < pack; i++)
            {
                pipsNeeded += TotalSophisticationAvailableForPack(i);
            }
            return pipsNeeded;
        }

        public int SophisticationRewardedPerLevelInPack(int pack)
        {
            var pipsRewarded = 1;
            // Packs 1 and 2, and any pack number of zero or below, reward 1 pip per level. Packs 3
            // to 13 reward 2, and packs above 13 reward 3.
            if(3 <= pack && pack <= 13)
            {
                pipsRewarded = 2;
            } else if (pack > 13)
            {
                pipsRewarded = 3;
            }

            return pipsRewarded;
        }

        public int MaxLettersForDifficulty(int difficulty)
        {
            var maxLetters = 0;
            // Difficulties 1 to 5 allow 3 to 7 letters. Any other difficulty, including the 0
            // returned for unknown packs, gives 0.
            switch (difficulty)
            {
                case 1:
                    maxLetters = 3;
                    break;
                case 2:
                    maxLetters = 4;
                    break;
                case 3:
                    maxLetters = 5;
                    break;
                case 4:
                    maxLetters = 6;
                    break;
                case 5:
                    maxLetters = 7;
                    break;
            }

            return maxLetters;
        }

        public int MaxLettersForPack(int pack)
        {
            // Chains the two lookups. Pack 5 has difficulty 3, which allows 5 letters.
            return MaxLettersForDifficulty(DifficultyForPack(pack));
        }

        public string NativeWelcomeForPack(PACK_CAFES pack)
        {
            // Cafés with no case, such as CAFE_AMERICAN, CAFE_BRITISH, CAFE_AUSTRALIAN and
            // CAFE_JAMAICAN, keep the English "Welcome".
            var nativeWelcome = "Welcome";
            switch(pack)
            {
                case PACK_CAFES.CAFE_ITALIAN:
                    nativeWelcome = "Benvenuto";
                    break;
                case PACK_CAFES.CAFE_MEXICAN:
                case PACK_CAFES.CAFE_CUBAN:
                case PACK_CAFES.CAFE_SPANISH:
                case PACK_CAFES.CAFE_ARGENTINE:
                case PACK_CAFES.CAFE_PERUVIAN:
                    nativeWelcome = "Bienvenido";
                    break;
                case PACK_CAFES.CAFE_CHINESE:
                    nativeWelcome = "Huanyíng";
                    break;
                case PACK_CAFES.CAFE_GREEK:
                    nativeWelcome = "Kalosórisma";
                    break;
                case PACK_CAFES.CAFE_JAPANESE:
                    nativeWelcome = "Yokoso";
                    break;
                case PACK_CAFES.CAFE_CANADIAN:
                case PACK_CAFES.CAFE_FRENCH:
                case PACK_CAFES.CAFE_MOROCCAN:
                    nativeWelcome = "Bienvenue";
                    break;
                case PACK_CAFES.CAFE_THAI:
                    nativeWelcome = "Yindi txnrạb";
                    break;
                case PACK_CAFES.CAFE_GERMAN:
                    nativeWelcome = "Willkommen";
                    break;
                case PACK_CAFES.CAFE_BRAZILIAN:
                    nativeWelcome = "Bem vinda";
                    break;
                case PACK_CAFES.CAFE_INDIAN:
                    nativeWelcome = "Svaagat he";
                    break;
                case PACK_CAFES.CAFE_LEBANESE:
                    nativeWelcome = "'Ahlaan bik";
                    break;
                case PACK_CAFES.CAFE_KOREAN:
                    nativeWelcome = "Hwan-yeong";
                    break;
                case PACK_CAFES.CAFE_VIETNAMESE:
                    nativeWelcome = "Chào mùng";
                    break;
                case PACK_CAFES.CAFE_TURKISH:
                    nativeWelcome = "Karşılama";
                    break;
                case PACK_CAFES.CAFE_MONGOLIAN:
                    nativeWelcome = "Tavtai morilno uu";
                    break;
                case PACK_CAFES.CAFE_PERSIAN:
                    nativeWelcome = "Khosh Amadid";
                    break;
                case PACK_CAFES.CAFE_INDONESIAN:
                    nativeWelcome = "Menyambut";
                    break;
                case PACK_CAFES.CAFE_FILIPINO:
                    nativeWelcome = "Maligayang pagdating";
                    break;
                case PACK_CAFES.CAFE_AFGHAN:
                    nativeWelcome = "Pakheyr";
                    break;
                case PACK_CAFES.CAFE_ETHIOPIAN:
                    nativeWelcome = "inikwani dehina met’ahi";
                    break;
            }
            return nativeWelcome;
        }
        public SOUP_COLORS SoupForPack(PACK_CAFES pack)
        {
            // Red is both the default and an explicit case, so any café without a case also gets
            // red soup.
            var soupForPack = SOUP_COLORS.SOUP_RED;
            switch (pack)
            {
                case PACK_CAFES.CAFE_AMERICAN:
                case PACK_CAFES.CAFE_ITALIAN:
                case PACK_CAFES.CAFE_BRITISH:
                case PACK_CAFES.CAFE_AUSTRALIAN:
                case PACK_CAFES.CAFE_CANADIAN:
                case PACK_CAFES.CAFE_FRENCH:
                case PACK_CAFES.CAFE_SPANISH:
                case PACK_CAFES.CAFE_ARGENTINE:
                case PACK_CAFES.CAFE_LEBANESE:
                case PACK_CAFES.CAFE_TURKISH:
                case PACK_CAFES.CAFE_INDONESIAN:
                case PACK_CAFES.CAFE_MOROCCAN:
                case PACK_CAFES.CAFE_ETHIOPIAN:
                    soupForPack = SOUP_COLORS.SOUP_RED;
                    break;
                case PACK_CAFES.CAFE_MEXICAN:
                case PACK_CAFES.CAFE_GREEK:
                case PACK_CAFES.CAFE_CUBAN:
                case PACK_CAFES.CAFE_GERMAN:
                case PACK_CAFES.CAFE_JAMAICAN:
                case PACK_CAFES.CAFE_INDIAN:
                case PACK_CAFES.CAFE_PERUVIAN:
                case PACK_CAFES.CAFE_VIETNAMESE:
                case PACK_CAFES.CAFE_MONGOLIAN:
                case PACK_CAFES.CAFE_AFGHAN:
                    soupForPack = SOUP_COLORS.SOUP_BROWN;
                    break;
                case PACK_CAFES.CAFE_CHINESE:
                case PACK_CAFES.CAFE_JAPANESE:
                case PACK_CAFES.CAFE_THAI:
                case PACK_CAFES.CAFE_BRAZILIAN:
                case PACK_CAFES.CAFE_KOREAN:
                case PACK_CAFES.CAFE_PERSIAN:
                case PACK_CAFES.CAFE_FILIPINO:
                    soupForPack = SOUP_COLORS.SOUP_YELLOW;
                    break;
            }
            
            return soupForPack;
        }

        public PACK_MUSIC MusicForPack(PACK_CAFES pack)
        {
            // Cafés with no case fall back to the general music group, the same group the listed
            // American, Canadian and French cafés use.
            var musicForPack = PACK_MUSIC.MUSIC_GENERAL;
            switch (pack)
            {
                case PACK_CAFES.CAFE_AMERICAN:
                case PACK_CAFES.CAFE_CANADIAN:
                case PACK_CAFES.CAFE_FRENCH:
                    musicForPack = PACK_MUSIC.MUSIC_GENERAL;
                    break;
                case PACK_CAFES.CAFE_ITALIAN:
                case PACK_CAFES.CAFE_GREEK:
                case PACK_CAFES.CAFE_ARGENTINE:
                    musicForPack = PACK_MUSIC.MUSIC_MEDITERRANEAN;
                    break;
                case PACK_CAFES.CAFE_MEXICAN:
                    musicForPack = PACK_MUSIC.MUSIC_MEXICAN;
                    break;
                case PACK_CAFES.CAFE_CHINESE:
                case PACK_CAFES.CAFE_JAPANESE:
                case PACK_CAFES.CAFE_THAI:
                case PACK_CAFES.CAFE_KOREAN:
                case PACK_CAFES.CAFE_VIETNAMESE:
                case PACK_CAFES.CAFE_MONGOLIAN:
                case PACK_CAFES.CAFE_INDONESIAN:
                    musicForPack = PACK_MUSIC.MUSIC_ASIAN;
                    break;
                case PACK_CAFES.CAFE_BRITISH:
                    musicForPack = PACK_MUSIC.MUSIC_BRITISH;
                    break;
                case PACK_CAFES.CAFE_AUSTRALIAN:
                    musicForPack = PACK_MUSIC.MUSIC_AUSTRALIAN;
                    break;
                case PACK_CAFES.CAFE_CUBAN:
                case PACK_CAFES.CAFE_PERUVIAN:
                case PACK_CAFES.CAFE_FILIPINO:
                    musicForPack = PACK_MUSIC.MUSIC_LATIN_1;
                    break;
                case PACK_CAFES.CAFE_GERMAN:
                    musicForPack = PACK_MUSIC.MUSIC_GERMAN;
                    break;
                case PACK_CAFES.CAFE_SPANISH:
                case PACK_CAFES.CAFE_BRAZILIAN:
                    musicForPack = PACK_MUSIC.MUSIC_LATIN_2;
                    break;
                case PACK_CAFES.CAFE_JAMAICAN:
                    musicForPack = PACK_MUSIC.MUSIC_JAMAICAN;
                    break;
                case PACK_CAFES.CAFE_INDIAN:
                    musicForPack = PACK_MUSIC.MUSIC_INDIAN;
                    break;
                case PACK_CAFES.CAFE_LEBANESE:
                case PACK_CAFES.CAFE_TURKISH:
                case PACK_CAFES.CAFE_PERSIAN:
                case PACK_CAFES.CAFE_MOROCCAN:
                case PACK_CAFES.CAFE_AFGHAN:
                    musicForPack = PACK_MUSIC.MUSIC_MIDDLE_EASTERN;
                    break;
                case PACK_CAFES.CAFE_ETHIOPIAN:
                    musicForPack = PACK_MUSIC.MUSIC_AFRICAN;
                    break;
            }

            return musicForPack;
        }

        // PROGRESSION
        private List<KeyValuePair<int, string>> PositionsForGameLevels()
        {
            // The thresholds must stay in ascending order. Both lookups below scan them front to
            // back and stop at the first threshold above the level count. Each key is the number
            // of completed levels needed for that title.
            List<KeyValuePair<int, string>> positions = new List<KeyValuePair<int, string>>();
            positions.Add(new KeyValuePair<int, string>(0, "Dishwasher"));
            positions.Add(new KeyValuePair<int, string>(15, "Busser"));
            positions.Add(new KeyValuePair<int, string>(28, "Valet"));
            positions.Add(new KeyValuePair<int, string>(48, "Cashier"));
            positions.Add(new KeyValuePair<int, string>(73, "Host"));
            positions.Add(new KeyValuePair<int, string>(98, "Food Runner"));
            positions.Add(new KeyValuePair<int, string>(123, "Server"));
            positions.Add(new KeyValuePair<int, string>(148, "Cocktail Server"));
            positions.Add(new KeyValuePair<int, string>(173, "Prep Cook"));
            positions.Add(new KeyValuePair<int, string>(198, "Line Cook"));
            positions.Add(new KeyValuePair<int, string>(223, "Short Order Cook"));
            positions.Add(new KeyValuePair<int, string>(248, "Apprentice Chef"));
            positions.Add(new KeyValuePair<int, string>(273, "Junior Chef"));
            positions.Add(new KeyValuePair<int, string>(298, "Chef Tournant"));
            positions.Add(new KeyValuePair<int, string>(323, "Chef Garde Manger"));
            positions.Add(new KeyValuePair<int, string>(348, "Bartender"));
            positions.Add(new KeyValuePair<int, string>(373, "Barista"));
            positions.Add(new KeyValuePair<int, string>(398, "Head Waiter"));
            positions.Add(new KeyValuePair<int, string>(423, "Expeditor"));
            positions.Add(new KeyValuePair<int, string>(460, "Assistant Manager"));
            positions.Add(new KeyValuePair<int, string>(510, "Junior Sous Chef"));
            positions.Add(new KeyValuePair<int, string>(560, "Saucier"));
            positions.Add(new KeyValuePair<int, string>(610, "Pastry Chef"));
            positions.Add(new KeyValuePair<int, string>(660, "Sommelier"));
            positions.Add(new KeyValuePair<int, string>(710, "Maître D'"));
            positions.Add(new KeyValuePair<int, string>(760, "Sous Chef"));
            positions.Add(new KeyValuePair<int, string>(810, "General Manager"));
            positions.Add(new KeyValuePair<int, string>(860, "Chef de Cuisine"));
            positions.Add(new KeyValuePair<int, string>(910, "Executive Chef"));
            positions.Add(new KeyValuePair<int, string>(968, "Restauranteur"));

            return positions;
        }

        public string PositionForGameLevelsCompleted(int level)
        {
            // Negative counts are clamped to 0. Because the first threshold is 0, the result is
            // never the empty string.
            if (level < 0)
            {
                level = 0;
            }

            var position = string.Empty;

            foreach (KeyValuePair<int, string> p in PositionsForGameLevels())
            {
                // The scan keeps the last title whose threshold is at or below the count. Example:
                // 50 completed levels passes 48, stops at 73 and returns "Cashier".
                if (level >= p.Key)
                {
                    position = p.Value;
                }
                else
                {
                    break;
                }
            }

            return position;
        }

        public int GameLevelsUntilNextPosition()
        {
            var levelsPassed = LevelsCountAtPackAndLevel(CryptoPlayerPrefs.GetInt("currentPack"), CryptoPlayerPrefs.GetInt("currentLevel"));

            var nextLevel = 0;
            foreach (KeyValuePair<int, string> p in PositionsForGameLevels())
            {
                nextLevel = p.Key;
                // The strict comparison means a count that sits exactly on a threshold looks ahead
                // to the next one. Example: 48 passed gives 73 - 48 = 25, and 50 passed gives 23.
                // At or past the last threshold the loop ends on 968, so the result is zero or
                // negative.
                if (levelsPassed < nextLevel)
                {
                    break;
                }
            }

            return nextLevel - levelsPassed;
        }

        public string LevelDefinitionForLevelAndPack(int level, int pack)
        {
            // The parameter order is level then pack, while the lookup indexes by pack first, as
            // the other accessors do.
            Dictionary<string, object> l = _packLevels[pack][level];

            var levelString = string.Empty;

            // Characters are joined with no separator, then the theme sits between commas, and
            // each solution is followed by a comma. Example: chars {"c","a","t"}, theme "0" and
            // solutions {"cat","act"} give "cat,0,cat,act,".
            foreach (string c in (string[])l["chars"])
            {
                levelString += c;
            }

            levelString += ("," + l["theme"] + ",");

            foreach (string s in (string[])l["solutions"])
            {
                levelString += (s + ",");
            }

            return levelString;
        }

#region inApp

    // Google Play Billing Event Callbacks
        private static void OnBillingConnected(BillingResult result)
        {
            // The handler unsubscribes itself first, so a later billing setup event does not run
            // the product request again.
            AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;
            if (result.IsSuccess)
            {
                // The product handler is subscribed before the request is made, so the result
                // cannot arrive with no listener attached.
                AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinished;
                AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
            }

            DebugLog("Connection Response: " + result.Response.ToString() + " " + result.Message);
        }

        private static void OnRetrieveProductsFinished(BillingResult result)
        {
            // Like the connection handler, this runs once per subscription.
            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinished;

            if (result.IsSuccess)
            {
                DebugLog("Success! Billing init complete inventory contains: " + AndroidInAppPurchaseManager.Client.Inventory.Purchases.Count + " products");

                // The price table is rebuilt on each successful load, keyed by SKU. Each entry
                // holds the price and currency code converted to strings, plus the localized
                // display price. Purchase analytics later reads this table.
                _productInfoDict = new Dictionary<string, Dictionary<string, string>>();

                foreach (GoogleProductTemplate p in AndroidInAppPurchaseManager.Client.Inventory.Products)
                {
                    DebugLog(p.Title);
                    DebugLog(p.OriginalJson);

                    _productInfoDict[p.SKU] = new Dictionary<string, string>();
                    _productInfoDict[p.SKU]["price"] = string.Empty + p.Price;
                    _productInfoDict[p.SKU]["currency"] = string.Empty + p.PriceCurrencyCode;
                    _productInfoDict[p.SKU]["localizedPrice"] = p.LocalizedPrice;

                }

                StorePanelPopup.instance.InitPrices(_productInfoDict);

                // Products still owned are consumed at startup. Their hints are then granted
                // through the consume path, the same as new purchases.
                if (AndroidInAppPurchaseManager.Client.Inventory.Purchases.Count > 0)
                {
                    foreach (GooglePurchaseTemplate purchase in AndroidInAppPurchaseManager.Client.Inventory.Purchases)
                    {
                        if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(purchase.SKU))
                        {
                            AndroidInAppPurchaseManager.Client.Consume(purchase.SKU);
                        }
                    }
                }

                // storeInited is set only on success. A failed load leaves it unchanged and only
                // logs the response.
                MainInstance().storeInited = true;
            }

            DebugLog("Connection Response: " + result.Response.ToString() + " " + result.Message);
        }

        private static void OnProductPurchased(BillingResult result)
        {
            // The store panel closes whether the purchase succeeded or not.
            StorePanelPopup.instance.Close();
            if (result.IsSuccess)
            {
                DebugLog("Product Purchased: " + result.Purchase.SKU + "\n Full Response: " + result.Purchase.OriginalJson);

                // A successful purchase grants nothing here. It only starts consumption, and hints
                // are added once the consume result reports success.
                OnProcessingPurchasedProduct(result.Purchase);

                // Attribution and revenue events need the price table. If products never loaded,
                // the purchase is still consumed but not reported.
                if (_productInfoDict != null)
                {
                    var additionalParametersObject = new Dictionary<string, string>();
                    additionalParametersObject.Add("af_content_type", "Hints");
                    additionalParametersObject.Add("af_content_id", result.Purchase.SKU);
                    additionalParametersObject.Add("af_quantity", "1");
                    AppsFlyer.validateReceipt(AndroidNativeSettings.Instance.base64EncodedPublicKey, result.Purchase.OriginalJson, result.Purchase.Signature, _productInfoDict[result.Purchase.SKU]["price"], _productInfoDict[result.Purchase.SKU]["currency"], additionalParametersObject);

                    // Revenue is sent in hundredths of the currency unit, rounded. A price string
                    // of "4.99" becomes 499.
                    int conversionValue = (int)Math.Round((float.Parse(_productInfoDict[result.Purchase.SKU]["price"])) * 100f);

                    GameAnalyticsSDK.GameAnalytics.NewBusinessEventGooglePlay(_productInfoDict[result.Purchase.SKU]["currency"], conversionValue, "Hints", result.Purchase.SKU, "Store", result.Purchase.OriginalJson, result.Purchase.Signature);

                    var payload = new Dictionary<string, object>();
                    payload.Add("content_type", "Hints");
                    payload.Add("content_id", result.Purchase.SKU);
                    payload.Add("quantity", "1");
                    Facebook.Unity.FB.LogPurchase(float.Parse(_productInfoDict[result.Purchase.SKU]["price"]) , _productInfoDict[result.Purchase.SKU]["currency"] , payload);
                }
            }
            else
            {
                DebugLog("Product Purchase Failed: " + result.Response.ToString() + " " + result.Message);
            }
        }

        private static void OnProductConsumed(BillingResult result)
        {
            // Hints are granted only on a successful consume result. A failed consume is just
            // logged.
            if (result.IsSuccess)
            {
                DebugLog("Product Consumed: " + result.Purchase.SKU + "\n Full Response: " + result.Purchase.OriginalJson);
                OnProcessingConsumedProduct(result.Purchase);
            }
            else
            {
                DebugLog("Product Consume Failed: " + result.Response.ToString() + " " + result.Message);
            }
        }

        private static void OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase)
        {
            AndroidInAppPurchaseManager.Client.Consume(purchase.SKU);
        }

        /// <summary>
        /// Each known SKU adds its hint pack, sets noAds and plays the hint sound. An unmatched SKU
        /// grants nothing but still reaches the first-purchase check and the save.
        /// </summary>
        private static void OnProcessingConsumedProduct(GooglePurchaseTemplate purchase)
        {
            switch (purchase.SKU)
            {
                case IAP1:
                    MainInstance().hintCount += 10;         // gives 10 letter hints
                    CandyBase.instance.noAds = true;
                    MainInstance().PlaySoundEffect(Game.instance.hintSound);
                    break;
                case IAP2:
                    MainInstance().hintCount += 45;         // gives 45 letter hints
                    CandyBase.instance.noAds = true;
                    MainInstance().PlaySoundEffect(Game.instance.hintSound);
                    break;
                case IAP3:
                    MainInstance().hintCount += 125;        // gives 125 letter hints
                    CandyBase.instance.noAds = true;
                    MainInstance().PlaySoundEffect(Game.instance.hintSound);
                    break;
                case IAP4:
                    MainInstance().hintCount += 200;        // gives 200 letter hints
                    CandyBase.instance.noAds = true;
                    MainInstance().PlaySoundEffect(Game.instance.hintSound);
                    break;
                case IAP5:
                    MainInstance().hintCount += 550;        // gives 550 letter hints
                    CandyBase.instance.noAds = true;
                    MainInstance().PlaySoundEffect(Game.instance.hintSound);
                    break;
            }

            // The flag is written once, so the first-purchase event is logged only for the first
            // processed purchase. The level is reported 1-based, as the completed count plus one.
            if (!CryptoPlayerPrefs.HasKey("userHasPurchasedBefore"))
            {
                CryptoPlayerPrefs.SetInt("userHasPurchasedBefore", 1);
                var currentLevel = MainInstance().LevelsCountAtPackAndLevel(CryptoPlayerPrefs.GetInt("currentPack"), CryptoPlayerPrefs.GetInt("currentLevel"));
                LogFlurryEventWithParameters("Progress - First Purchase",
                                new Dictionary<string, string>{
                                {"Level", "" + (currentLevel + 1)}
                                 });
            }

            CryptoPlayerPrefs.Save(); // make sure we respect user progress or die trying
        }

#endregion

#region navigation

        public void LogoButton()
        {
            // The logo button scrolls whichever of the two list scenes is showing back to the top,
            // and does nothing elsewhere.
            if (currentScene == PackSelect.instance)
            {
                PackSelect.instance.ScrollToTop();
            } else if(currentScene == LevelSelect.instance)
            {
                LevelSelect.instance.ScrollToTop();
            }
        }

#endregion

#region ads

        public void ShowInterstitial()
        {
            // An ad is considered only right after a level was incremented. The flag is cleared so
            // that the same increment cannot trigger a second ad.
            if (!Game.instance.levelIncremented)
            {
                UnblockInteraction();
                return;
            } else
            {
                Game.instance.levelIncremented = false;
            }

            var adDelay = 300;

            DateTime testTime;

            // A missing or unparsable timestamp is logged as a bug event, and no ad is shown.
            // Every path that shows no ad calls UnblockInteraction before it returns.
            if (CryptoPlayerPrefs.HasKey("lastInterstitialTimeStamp") && DateTime.TryParse(CryptoPlayerPrefs.GetString("lastInterstitialTimeStamp"), out testTime))
            {
                DebugLog("Time in SETTINGS: " + testTime);
                // The ad becomes eligible 300 seconds after the stored time. Example: a last ad at
                // 12:00:00 gives a test time of 12:05:00, so at 12:04 nothing is shown.
                testTime = testTime.AddSeconds(adDelay);
            }
            else
            {
                LogFlurryEventWithParameters("Bug - Out of Business",
                    new Dictionary<string, string>{
                            {"Type", "Interstitial"}
                            });
                UnblockInteraction();
                return;
            }

            // All three conditions must hold: the player is eligible for ads, the delay has
            // passed, and an interstitial is loaded.
            var shouldDisplay = eligibleForAds && DateTime.UtcNow > testTime && instance.IsInterstitialAdAvailable();

            DebugLog("SHOULD DISPLAY INTERSTITIAL: " + shouldDisplay);
            DebugLog("Time NOW: " + DateTime.UtcNow);
            DebugLog("Time for TEST: " + testTime);

            if (shouldDisplay) // display an ad only if the delay has passed and an ad is available
            {
                instance.videoAdNowShowing = PresentInterstitial();

                // The timestamp is updated and saved only when an ad actually started, so a failed
                // attempt does not reset the delay.
                if (instance.videoAdNowShowing)
                {
                    // update user-defined setting
                    CryptoPlayerPrefs.SetString("lastInterstitialTimeStamp", DateTime.UtcNow.ToString());
                    CryptoPlayerPrefs.Save();
                } else
                {
                    UnblockInteraction();
                }
            }
            else
            {
                UnblockInteraction();
            }
        }

        public override void RewardForVideoWatched()
        {
            // The base reward runs first. The analytics event and the +1 animation then follow.
            base.RewardForVideoWatched();
            
            DebugLog("FYBER CLOSE REWARDED");
            LogFlurryEvent("Hints Rewarded - Video Watched");
            Game.instance.AnimatePlusOne(1);
        }
#endregion

#region other

        public void FBSDKInited()
        {
            Facebook.Unity.FB.ActivateApp();
        }

        public int PackForCumulativeLevelCount(int cumulativeLevelCount)
        {
            // Pack sizes are subtracted from the count, starting with pack 1, until the remainder
            // is zero or below. Example: with packs of 10 and 12 levels, a count of 10 stays in
            // pack 1, and 11 moves to pack 2. A count of 0 or less returns pack 1.
            var returnedPack = 1;
            cumulativeLevelCount -= TotalLevelsForPack(returnedPack);

            while(cumulativeLevelCount > 0)
            {
                returnedPack++;
                cumulativeLevelCount -= TotalLevelsForPack(returnedPack);
            }

            return returnedPack;
        }

        public int LevelForCumulativeLevelCount(int cumulativeLevelCount)
        {
            // The count is treated as a 1-based cumulative level number. Levels before its pack
            // are subtracted from it, which inverts LevelsCountAtPackAndLevel plus one. Example:
            // with pack 1 holding 10 levels, a count of 11 gives pack 2 and level 11 - 10 = 1.
            return cumulativeLevelCount - LevelsCountAtPackAndLevel(PackForCumulativeLevelCount(cumulativeLevelCount), 1);
        }

#endregion
    }
}
