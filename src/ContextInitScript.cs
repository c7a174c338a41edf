/*
 * MonoBehaviour whose Start and Update are both empty.
 */
using UnityEngine.Advertisements.Android;
using UnityEngine;

public class ContextInitScript : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {

    }
}
