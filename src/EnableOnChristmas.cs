/*
 * Leaves its GameObject active only on 25 December by local date, checked once in Awake.
 */
using System;
using UnityEngine;

public class EnableOnChristmas : MonoBehaviour
{
    void Awake()
    {
        DateTime now = DateTime.Now;
        if (now.Month == 12 && now.Day == 25)
            this.gameObject.SetActive(true);
        else
            this.gameObject.SetActive(false);
    }
}
