/*
 * When the player enters, stops the camera from following the player normally.
 */
using UnityEngine;

public class CameraStopZone : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            GCameraController.Instance.normalCamerafollow = false;
        }
    }
}
