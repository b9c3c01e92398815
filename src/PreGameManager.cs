/*
 * Fills a pre-game character screen: when the object is enabled, Client writes the map name and
 * image, and public setters let other code write each character's stats, special ability and name
 * into the assigned text fields. On enable it also finds the CharacterPool entry whose skin
 * matches the local player's entity. It then sends a "Character_<index>" button click packet for
 * that entry. Awake publishes the instance through a static field, which is how other code reaches
 * those setters.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PreGameManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so with more than one instance the last one to wake is the one
        /// reachable here.
        /// </summary>
        public static PreGameManager Instance;

        [SerializeField] private CharacterPool characterPool;
        [SerializeField] private Image mapImage;
        [SerializeField] private TMP_Text mapName;


        /// <summary>
        /// Stat labels written by the setter methods below; each must be assigned before its setter
        /// runs, or setting its text throws a null reference error.
        /// </summary>
        [Space] public TMPro.TextMeshProUGUI CharacterName = null;
        public TMPro.TextMeshProUGUI characterHealthValue;
        public TMPro.TextMeshProUGUI characterDamageReductionValue;
        public TMPro.TextMeshProUGUI characterReloadSpeedMultipler;
        public TMPro.TextMeshProUGUI characterDamageMultiplerValue;
        public TMPro.TextMeshProUGUI characterMoveSpeedValue;
        [SerializeField] public TMPro.TextMeshProUGUI characterSpecialHeader = null;
        [SerializeField] public TMPro.TextMeshProUGUI characterSpecialStatDescription = null;
        
        private void Awake() 
        {
            Instance = this;
        }

        void OnEnable()
        {
            // This runs before the player checks, so the map display updates even when no player
            // or entity exists yet.
            Client.Instance.SetMapNameAndImage(mapName, mapImage);

            foreach (CharacterPool.CharacterData character in CharacterPool.listOfCharacter)
            {
                // Returning from inside the loop ends OnEnable entirely, so with no player or no
                // entity no packet is sent.
                if (!Player.Instance)
                {
                    return;
                }

                if (!Player.Instance.PlayerEntity)
                {
                    return;
                }

                // Only the first character whose skin matches is used; the return stops the search
                // there.
                if (character.skinName == Player.Instance.PlayerEntity.GetSkinID())
                {
                    // The character's root object name is the key into ServerToClientIndex, and
                    // the index found there goes into the packet name.
                    int charIndex = CharacterPool.ServerToClientIndex[character.root.name];
                    PacketManager.sendButtonClick("Character_" + charIndex);
                    return;
                }
            }
        }
        
        /// <summary>
        /// Shows the bare speed when scale is exactly 1; otherwise a small coloured percentage
        /// precedes it. Example: scale 1.15 and speed 6 give a green "+15%" followed by 6.
        /// </summary>
        public void SetMoveSpeedStat(float scale, float speed)
        {
            // Percent change from the neutral scale of 1, rounded to a whole number; 0.8 becomes
            // -20.
            int value = (int)Mathf.Round(100 * (scale - 1));
            // Zero counts as green: a scale such as 1.004 differs from 1, so it is not shown bare,
            // but it rounds to 0 and prints a green "0%".
            string colour = value < 0 ? "red" : "green";
            // The format +#;-#;0 gives positive values an explicit plus sign, keeps the minus on
            // negatives and writes zero as 0.
            characterMoveSpeedValue.text = scale == 1 ? $"{speed}" : $"<size={17}><color={colour}>{value:+#;-#;0}%</color></size> {speed}";                
        }

        /// <summary>
        /// Same layout as SetMoveSpeedStat, except the neutral text is "1x" and the multiplier
        /// follows the percentage, e.g. 0.9 gives a red "-10%" then "0.9x".
        /// </summary>
        public void SetDamageReductionStat(float scale)
        {
            int value = (int)Mathf.Round(100 * (scale - 1));
            string colour = value < 0 ? "red" : "green";
            characterDamageReductionValue.text = scale == 1 ? "1x" : $"<size={17}><color={colour}>{value:+#;-#;0}%</color></size> {scale}x";  
        }   

        public void SetMaxHealthStat(float maxHealth)
        {
            // Health is measured against a baseline of 1000: 1200 gives scale 1.2 and "+20%",
            // while exactly 1000 shows only the value.
            float scale = maxHealth / 1000;
            int value = (int)Mathf.Round(100 * (scale - 1));
            string colour = value < 0 ? "red" : "green";
            characterHealthValue.text = scale == 1 ? $"{maxHealth}" : $"<size={17}><color={colour}>{value:+#;-#;0}%</color></size> {maxHealth}";
        }               

        /// <summary>
        /// Reload and damage setters share the multiplier format above; only the target label
        /// differs.
        /// </summary>
        public void SetReloadSpeedStat(float scale)
        {
            int value = (int)Mathf.Round(100 * (scale - 1));
            string colour = value < 0 ? "red" : "green";
            characterReloadSpeedMultipler.text = scale == 1 ? "1x" : $"<size={17}><color={colour}>{value:+#;-#;0}%</color></size> {scale}x";
        }

        public void SetDamageStat(float scale)
        {
            int value = (int)Mathf.Round(100 * (scale - 1));
            string colour = value < 0 ? "red" : "green";
            characterDamageMultiplerValue.text = scale == 1 ? "1x" : $"<size={17}><color={colour}>{value:+#;-#;0}%</color></size> {scale}x";
        }

        /// <summary>
        /// Maps a skin identifier in the "Character_&lt;name&gt;" form to an ability header and a
        /// description; several skins share an ability name with different amounts.
        /// </summary>
        public void SetSpecialStat(string skin)
        {
            string specialHeader = "";
            string stat;

            switch (skin)
            {
                case "Character_Bonnie": 
                        specialHeader = "Nade Happy:";
                        stat = "Start game with a grenade";
                        break;

                case "Character_Flamma": 
                        specialHeader = "Locked 'n Loaded:";
                        stat = "Increase reserve ammo by 50.";
                        break;

                case "Character_Koraka": 
                        specialHeader = "Heavy Footed:"; 
                        stat = "Immune To Knockback.";
                        break;

                case "Character_Musashi": 
                        specialHeader = "Samurai's Way:"; 
                        stat = "Using a heal potion heals other players a portion.";
                        break;

                case "Character_Nakano": 
                        specialHeader = "Heal Aura:"; 
                        stat = "+20hp every 10 seconds.";
                        break;

                case "Character_ShiYang": 
                        specialHeader = "Full Metal Jacket:"; 
                        stat = "First shot on enemy deals double damage. (Max +100).";
                        break;

                case "Character_Jeanette": 
                        specialHeader = "Defenders Might:"; 
                        stat = "Potions heal extra 200HP.";
                        break;

                case "Character_Butch": 
                        specialHeader = "Criminal Justice:"; 
                        stat = "Each kill heals you for 10hp.";
                        break;

                case "Character_Knight": 
                        specialHeader = "Heavy Footed:"; 
                        stat = "Immune To Knockback.";
                        break;

                case "Character_Knight_Female": 
                        specialHeader = "Full Metal Jacket:"; 
                        stat = "First shot on enemy deals double damage. (Max +50).";
                        break;

                case "Character_Stud": 
                        specialHeader = "Nade Happy:"; 
                        stat = "Start game with 2 grenades.";
                        break;

                case "Character_Druid": 
                        specialHeader = "Heal Aura"; 
                        stat = "+10hp every 10 seconds.";
                        break;

                case "Character_Knight_King": 
                        specialHeader = "Locked 'n Loaded:"; 
                        stat = "Increase reserve ammo by 100.";
                        break;

                case "Character_Queen": 
                        specialHeader = "Revitalize:"; 
                        stat = "Using a heal potion heals other players a portion.";
                        break;

                // Any unlisted skin, a null string included, shows "None." under an empty header.
                default:
                        stat = "None.";
                        specialHeader = "";
                        break;
            }

            // Both labels are overwritten on every call, so the previous character's ability never
            // lingers.
            characterSpecialHeader.text = specialHeader;
            characterSpecialStatDescription.text = stat;
        }


        public void SetCharacterName(string characterName) 
        {
            CharacterName.SetText(characterName);
        }

    }
