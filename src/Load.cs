/*
 * Adds the scene named SiegeWorldsMap alongside open scenes on wake.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Load : MonoBehaviour
{

    public void Awake()
    {
        SceneManager.LoadScene("SiegeWorldsMap", LoadSceneMode.Additive);
    }
}
