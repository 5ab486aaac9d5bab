/*
 * When the player enters, adds 20 to its Z velocity and then a forward impulse of 40, which
 * changes velocity by 40 divided by the player's mass.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class Jump : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            other.GetComponent<Rigidbody>().velocity = new Vector3(other.GetComponent<Rigidbody>().velocity.x, other.GetComponent<Rigidbody>().velocity.y, other.GetComponent<Rigidbody>().velocity.z + 20);
            other.GetComponent<Rigidbody>().AddForce(Vector3.forward * 40f, ForceMode.Impulse);
        }
    }
}
