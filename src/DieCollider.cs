/*
 * Builds a wide kill volume under a land piece and ends the run when the player falls into it. The
 * volume's depth comes from length, which GStageMaker sets right after instantiating the land.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DieCollider : MonoBehaviour
{
    public float length;

    /// <summary>
    /// Start runs after the spawning code has set length, so the box is 50 wide, 10 high and as
    /// deep as the land, centred 50 units below it.
    /// </summary>
    private void Start()
    {
        BoxCollider boxCollider = transform.GetComponent<BoxCollider>();
        boxCollider.size = new Vector3(50, 10, length);
        boxCollider.center = new Vector3(0, -50, 0);
    }

    private void OnTriggerEnter(Collider other)
    {
        
        // The isPlayerDead check makes only the first kill volume the player touches run the death
        // steps.
        if (other.CompareTag("Player") && GPlayerSpawner.Instance.isPlayerDead == false)
        {
            
            GCameraController.Instance.normalCamerafollow = false;
            GUiController.Instance.WhenPlayerDie();

            GPlayerSpawner.Instance.isPlayerDead = true;

            GDataBank.Instance.flyingScore = 0;
            GCameraController.Instance.downParticle.Stop();
        }
    }
}
