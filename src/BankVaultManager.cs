/*
 * Empty MonoBehaviour; adding it to an object adds no fields or behaviour.
 */
using UnityEngine;

public class BankVaultManager : MonoBehaviour
{

}
