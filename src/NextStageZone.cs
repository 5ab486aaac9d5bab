/*
 * When the player enters, stops it dead and starts the UI's delayed game reset with an argument of
 * 3.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class NextStageZone : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            other.GetComponent<Rigidbody>().velocity = Vector3.zero;
            StartCoroutine(GUiController.Instance.ResetGameWithDelay(3));
        }
    }
}
