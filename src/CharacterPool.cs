/*
 * Holds static lookup tables for character names and indices, and builds the character-select list
 * in Awake. ServerToClientIndex turns a name into an integer index. ServerToClientNameMap turns
 * one character name into another. Awake fills listOfCharacter with 42 entries, skins 0 to 41, and
 * finds each entry's select-screen object by searching for "Character_{n}" under
 * "Character_Select_Contents". Other code reads listOfCharacter, which stays null until some
 * instance's Awake has run.
 */
using System.Collections.Generic;

using UnityEngine;

public class CharacterPool : MonoBehaviour
{
    /// <summary>
    /// Keys run from Character_0 to Character_40, 41 keys, with no entry for 41. The indexer throws
    /// KeyNotFoundException for a missing key. Both Character_20 and Character_38 map to 40, so an
    /// index cannot be turned back into a single name.
    /// </summary>
    public static Dictionary<string, int> ServerToClientIndex = new Dictionary<string, int>()
    {
        {"Character_0", 1},
        {"Character_1", 2},
        {"Character_2", 3},
        {"Character_3", 4},
        {"Character_4", 5},
        {"Character_5", 6},
        {"Character_6", 7},
        {"Character_7", 8},
        {"Character_8", 9},
        {"Character_9", 10},
        {"Character_10", 11},
        {"Character_11", 12},
        {"Character_12", 13},
        {"Character_13", 14},
        {"Character_14", 15},
        {"Character_15", 16},
        {"Character_16", 17},
        {"Character_17", 18},
        {"Character_18", 19},
        {"Character_19", 21},
        {"Character_20", 40},
        // Cooperative
        {"Character_21", 23},
        {"Character_22", 24},
        {"Character_23", 25},
        {"Character_24", 26},
        // EMERGENCY
        {"Character_25", 27},
        {"Character_26", 28},
        {"Character_27", 29},
        {"Character_28", 30},
        {"Character_29", 31},
        {"Character_30", 32},
        {"Character_31", 33},
        {"Character_32", 34},
        {"Character_33", 35},
        {"Character_34", 36},
        {"Character_35", 37},
        {"Character_36", 38},
        {"Character_37", 39},
        {"Character_38", 40},
        //Exclusive
        {"Character_39", 0},
        {"Character_40", 20}
    };
    /// <summary>
    /// Some values are also keys, for example Character_Angus gives Character_Ash and Character_Ash
    /// gives Character_PunkGuy. Applying the map a second time therefore changes the result, so
    /// each name should be mapped only once.
    /// </summary>
    public static Dictionary<string, string> ServerToClientNameMap = new Dictionary<string, string>()
    {
        {"Character_Angus", "Character_Ash"},
        {"Character_Bonnie", "Character_Angus"},
        {"Character_Butch", "Character_Bonnie"},
        {"Character_Chalk", "Character_Butch"},
        {"Character_CrazyHorse", "Character_Chalk"},
        {"Character_Doge", "Character_CrazyHorse"},
        {"Character_Dulla","Character_Doge"},
        {"Character_Flamma", "Character_Dulla"},
        {"Character_Jeanette","Character_Flamma"},
        {"Character_Koraka", "Character_Jeanette"},
        {"Character_LadyHao", "Character_Koraka"},
        {"Character_Lozen", "Character_LadyHao"},
        {"Character_Mochizuki", "Character_Lozen"},
        {"Character_Musashi", "Character_Mochizuki"},
        {"Character_Nakano", "Character_ToshiroMiyamoto"},
        {"Character_PinkPigTailGirl", "Character_Nakano"},
        {"Character_Ragnar", "Character_PinkPigTailGirl"},
        {"Character_ShiYang","Character_Ragnar"},
        {"Character_Tlahucole", "Character_ShiYang"},
        {"Character_YaaAntesawa", "Character_Tlahucole"},
        {"Character_Zap","Character_Thorn"},
        {"Character_Knight", "Character_YaaAntesawa"},
        {"Character_FemaleKnight", "Character_Zap"},
        {"Character_Stud","Character_Knight"},
        {"Character_Druid", "Character_Knight_Female"},
        {"Character_Knight_King", "Character_Stud"},
        {"Character_Queen", "Character_Druid"},
        {"Character_Biker", "Character_Knight_King"},
        {"Character_FireFighter", "Character_Queen"},
        {"Character_Gangster", "Character_Biker"},
        {"Character_Grandma", "Character_FireFighter"},
        {"Character_Grandpa", "Character_Gangster"},
        {"Character_HipsterGirl", "Character_Grandma"},
        {"Character_HipsterGuy", "Character_Grandpa"},
        {"Character_Jock", "Character_HipsterGirl"},
        {"Character_Paramedic", "Character_HipsterGuy"},
        {"Character_PunkGirl", "Character_Jock"},
        {"Character_PunkGuy", "Character_Paramedic"},
        {"Character_Roadworker", "Character_PunkGirl"},
        {"Character_Ash", "Character_PunkGuy"},
        //Exclusive
        {"Character_Thorn", "Character_Roadworker"}
    };

    [System.Serializable]
    internal struct CharacterData
    {
        /// <summary>
        /// An integer index despite the name, equal to the entry's position in the list and to the
        /// n of the "Character_{n}" object found for it.
        /// </summary>
        public int skinName;
        /// <summary>
        /// Display label for the select screen; entry 13 has an empty label.
        /// </summary>
        public string selectionSkinName;
        /// <summary>
        /// Select-screen object for this entry, or null when no child with the matching name
        /// exists.
        /// </summary>
        public GameObject root;
    }

    /// <summary>
    /// Static and replaced on every Awake, so the last CharacterPool to wake decides its contents.
    /// </summary>
    internal static List<CharacterData> listOfCharacter;

    /// <summary>
    /// Each GetSelectObjectByIndex call runs GameObject.Find and walks every descendant, so this
    /// does 42 full searches of the select contents.
    /// </summary>
    public void Awake()
    {
        List<CharacterData> characters = new List<CharacterData>();
        characters.Add(new CharacterData() { skinName = 0, selectionSkinName = "Angus Macaskill", root = GetSelectObjectByIndex(0) });
        characters.Add(new CharacterData() { skinName = 1, selectionSkinName = "Bonnie Oakland", root = GetSelectObjectByIndex(1) });
        characters.Add(new CharacterData() { skinName = 2, selectionSkinName = "Butch Cassidy", root = GetSelectObjectByIndex(2) });
        characters.Add(new CharacterData() { skinName = 3, selectionSkinName = "Chalk", root = GetSelectObjectByIndex(3) });
        characters.Add(new CharacterData() { skinName = 4, selectionSkinName = "Crazy Horse", root = GetSelectObjectByIndex(4) });
        characters.Add(new CharacterData() { skinName = 5, selectionSkinName = "Doge Fan", root = GetSelectObjectByIndex(5) });
        characters.Add(new CharacterData() { skinName = 6, selectionSkinName = "Dulla Bhatti", root = GetSelectObjectByIndex(6) });
        characters.Add(new CharacterData() { skinName = 7, selectionSkinName = "Flamma", root = GetSelectObjectByIndex(7) });
        characters.Add(new CharacterData() { skinName = 8, selectionSkinName = "Jeanette of Arc", root = GetSelectObjectByIndex(8) });
        characters.Add(new CharacterData() { skinName = 9, selectionSkinName = "Koraka", root = GetSelectObjectByIndex(9) });
        characters.Add(new CharacterData() { skinName = 10, selectionSkinName = "Lady Hao", root = GetSelectObjectByIndex(10) });
        characters.Add(new CharacterData() { skinName = 11, selectionSkinName = "Lozen", root = GetSelectObjectByIndex(11) });
        characters.Add(new CharacterData() { skinName = 12, selectionSkinName = "Mochizuki", root = GetSelectObjectByIndex(12) });
        characters.Add(new CharacterData() { skinName = 13, selectionSkinName = "", root = GetSelectObjectByIndex(13) });
        characters.Add(new CharacterData() { skinName = 14, selectionSkinName = "Taka Nakano", root = GetSelectObjectByIndex(14) });
        characters.Add(new CharacterData() { skinName = 15, selectionSkinName = "Pigtail Girl", root = GetSelectObjectByIndex(15) });
        characters.Add(new CharacterData() { skinName = 16, selectionSkinName = "Ragnar", root = GetSelectObjectByIndex(16) });
        characters.Add(new CharacterData() { skinName = 17, selectionSkinName = "Shi Yang", root = GetSelectObjectByIndex(17) });
        characters.Add(new CharacterData() { skinName = 18, selectionSkinName = "Tlahucole", root = GetSelectObjectByIndex(18) });
        characters.Add(new CharacterData() { skinName = 19, selectionSkinName = "Yaa Antesawa", root = GetSelectObjectByIndex(19) });
        characters.Add(new CharacterData() { skinName = 20, selectionSkinName = "Zap", root = GetSelectObjectByIndex(20) });

        characters.Add(new CharacterData() { skinName = 21, selectionSkinName = "Knight", root = GetSelectObjectByIndex(21) });
        characters.Add(new CharacterData() { skinName = 22, selectionSkinName = "Bruiser", root = GetSelectObjectByIndex(22) });
        characters.Add(new CharacterData() { skinName = 23, selectionSkinName = "Tactician", root = GetSelectObjectByIndex(23) });
        characters.Add(new CharacterData() { skinName = 24, selectionSkinName = "Druid", root = GetSelectObjectByIndex(24) });
        characters.Add(new CharacterData() { skinName = 25, selectionSkinName = "Knight King", root = GetSelectObjectByIndex(25) });
        characters.Add(new CharacterData() { skinName = 26, selectionSkinName = "Knight Queen", root = GetSelectObjectByIndex(26) });

        characters.Add(new CharacterData() { skinName = 27, selectionSkinName = "Biker", root = GetSelectObjectByIndex(27) });
        characters.Add(new CharacterData() { skinName = 28, selectionSkinName = "Fire Fighter", root = GetSelectObjectByIndex(28) });
        characters.Add(new CharacterData() { skinName = 29, selectionSkinName = "Gangster", root = GetSelectObjectByIndex(29) });
        characters.Add(new CharacterData() { skinName = 30, selectionSkinName = "Grandma", root = GetSelectObjectByIndex(30) });
        characters.Add(new CharacterData() { skinName = 31, selectionSkinName = "Grandpa", root = GetSelectObjectByIndex(31) });
        characters.Add(new CharacterData() { skinName = 32, selectionSkinName = "Hipster Girl", root = GetSelectObjectByIndex(32) });
        characters.Add(new CharacterData() { skinName = 33, selectionSkinName = "Hipster Guy", root = GetSelectObjectByIndex(33) });
        characters.Add(new CharacterData() { skinName = 34, selectionSkinName = "Jock", root = GetSelectObjectByIndex(34) });
        characters.Add(new CharacterData() { skinName = 35, selectionSkinName = "Paramedic", root = GetSelectObjectByIndex(35) });
        characters.Add(new CharacterData() { skinName = 36, selectionSkinName = "Punk Girl", root = GetSelectObjectByIndex(36) });
        characters.Add(new CharacterData() { skinName = 37, selectionSkinName = "Punk Guy", root = GetSelectObjectByIndex(37) });
        characters.Add(new CharacterData() { skinName = 38, selectionSkinName = "Engineer", root = GetSelectObjectByIndex(38) });

        characters.Add(new CharacterData() { skinName = 39, selectionSkinName = "Ash", root = GetSelectObjectByIndex(39) });
        characters.Add(new CharacterData() { skinName = 40, selectionSkinName = "Thorn", root = GetSelectObjectByIndex(40) });
        // Entry 41 has no key in ServerToClientIndex, which stops at Character_40.
        characters.Add(new CharacterData() { skinName = 41, selectionSkinName = "Rakshaz", root = GetSelectObjectByIndex(41) });
        listOfCharacter = characters;
    }

    /// <summary>
    /// Returns the first descendant, inactive ones included, whose name exactly equals
    /// "Character_{id}"; for example id 7 matches "Character_7" but not "Character_70".
    /// </summary>
    private static GameObject GetSelectObjectByIndex(int id)
    {
        string name = string.Format("Character_{0}", id);
        // GameObject.Find returns only active objects, so the container must be active; if it is
        // not found, the call on its result throws NullReferenceException.
        foreach (Transform t in GameObject.Find("Character_Select_Contents").GetComponentsInChildren<Transform>(true))
            if (t.name == name)
                return t.gameObject;
        return null;
    }
}
