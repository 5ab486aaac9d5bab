/*
 * When the player enters this trigger, flags the camera controller's isGatter state as true.
 */
using UnityEngine;

public class OnTriggerGatter : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            GCameraController.Instance.isGatter = true;
        }
    }
}
