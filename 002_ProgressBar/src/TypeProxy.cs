/*
 * Forwards StartMessage to the Typewriter on the referenced object.
 */
using UnityEngine;
using TypeWriter;

public class TypeProxy : MonoBehaviour
{
    public GameObject typeWriter;

    public void StartMessage()
    {
        typeWriter.GetComponent<Typewriter>().StartMesage();
    }
}
