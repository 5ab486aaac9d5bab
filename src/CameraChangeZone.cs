/*
 * When the player enters, switches the camera angle and makes MainCameraFix ease back to the
 * centre line.
 */
using UnityEngine;

public class CameraChangeZone : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            GCameraController.Instance.CameraAngleChange();
            MainCameraFix.Instance.isCenter = true;

        }
    }
}
