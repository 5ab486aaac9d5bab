/*
 * Gives a bowling pin stronger gravity, decides whether it has been knocked down, and plays one
 * hit sound. Start records the resting pose, and CheckPinDown compares the current pose against
 * it. FixedUpdate adds extra downward acceleration on each physics step. Only the first collision
 * with the player or another pin plays a randomly chosen clip.
 */
using UnityEngine;

public class BowlingPinInfo : MonoBehaviour
{

    /// <summary>
    /// Set by CheckPinDown and never cleared here.
    /// </summary>
    public bool isDownPin;

    Vector3 initialdownPosition;
    Quaternion initialdownRotation;

    public bool isSoundAvailabe = true;

    /// <summary>
    /// Multiplied by gravityScale each physics step; with the default scale of 2 this is 19.6
    /// units/s² downward.
    /// </summary>
    float globalGravitiy = -9.8f;
    public float gravityScale = 2f;

    /// <summary>
    /// The pose is captured once at spawn, so CheckPinDown measures drift from where the pin first
    /// stood.
    /// </summary>
    void Start()
    {
        initialdownPosition = transform.position;
        initialdownRotation = Quaternion.Euler(new Vector3(transform.rotation.x, transform.rotation.y, transform.rotation.z));
    }

    private void FixedUpdate()
    {
       
        Vector3 gravity = globalGravitiy * gravityScale * Vector3.up;
        transform.GetComponent<Rigidbody>().AddForce(gravity, ForceMode.Acceleration);
    }

    /// <summary>
    /// Marks the pin down if it has moved more than 1 unit or turned more than 0.4 degrees from its
    /// recorded pose; either test alone is enough.
    /// </summary>
    public void CheckPinDown()
    {
        if (Vector3.Distance(initialdownPosition, transform.position) > 1.0f | Quaternion.Angle(initialdownRotation, Quaternion.Euler(new Vector3(transform.rotation.x, transform.rotation.y, transform.rotation.z))) > 0.4)
        {
            isDownPin = true;
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // The flag is cleared after the first qualifying hit, so each pin plays at most one sound.
        if (isSoundAvailabe)
        {
            if (collision.gameObject.CompareTag("Player"))
            {
                // Random.Range with ints excludes the upper bound, so the index runs from 0 to
                // Length-1.
                int nowhavePinSound = GSoundController.Instance.pinAndSphereSound.Length;
                StartCoroutine(GSoundController.Instance.AudioInstancePlay(GSoundController.Instance.pinAndSphereSound[Random.Range(0, nowhavePinSound)]));
                isSoundAvailabe = false;
            }
            if (collision.gameObject.CompareTag("Pin"))
            {

                int nowhavePinSound = GSoundController.Instance.pinAndPinSound.Length;
                StartCoroutine(GSoundController.Instance.AudioInstancePlay(GSoundController.Instance.pinAndPinSound[Random.Range(0, nowhavePinSound)]));

                isSoundAvailabe = false;
            }
        }
    }

}
