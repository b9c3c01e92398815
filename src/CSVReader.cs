using UnityEngine;

public class CSVReader : MonoBehaviour
{
    //CSV File we extract the data from, linked in inspector
    [SerializeField]
    TextAsset countryCodesTextAsset;

    //Creates an instance of the country codes list class, which contains the array of country codes
    public CountryCodesList SW_CountryCodes = new CountryCodesList();

    [System.NonSerialized]
    public int size;

    void Awake() {
        ReadCSV();
    }

    // Method for parsing the CSV file data to the CountryCodes structure
    void ReadCSV() {
        // Commas and newlines both split, so every row must have exactly two fields; a CRLF file
        // leaves '\r' on each code.
        string[] csvData = countryCodesTextAsset.text.Split(new string[] { ",", "\n" }, System.StringSplitOptions.None);

        // The first two fields are the header row: 10 fields give 4 entries.
        int tableSize = csvData.Length / 2 - 1;
        size = tableSize;

        SW_CountryCodes.CountryCodes = new CountryCode[tableSize];

        for(int i = 0; i < tableSize; i++) {
            SW_CountryCodes.CountryCodes[i] = new CountryCode();
            // The offset of 2 skips the header's two fields.
            SW_CountryCodes.CountryCodes[i].Name = csvData[2 * (i + 1)];
            SW_CountryCodes.CountryCodes[i].Code = csvData[2 * (i + 1) + 1];
        }
    }

    //Struct class for the country codes
    [System.Serializable]
    public class CountryCode
    {
        public string Name;
        public string Code;
    }

    //Class that holds the list of countries and codes
    public class CountryCodesList
    {
        public CountryCode[] CountryCodes;
    }
}
