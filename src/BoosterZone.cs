/*
 * When the player enters this trigger, plays the boost sound and hides the nearest SpriteRenderer
 * on this object or a parent.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class BoosterZone : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            GSoundController.Instance.boostingSound.Play();
            gameObject.transform.GetComponentInParent<SpriteRenderer>().enabled = false;
        }
    }
}
