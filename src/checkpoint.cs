/*
 * An invisible trigger zone that, when an object tagged Player enters it, hands its own position
 * to that object's Player component as the respawn point.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    private void Start()
    {
        GetComponent<SpriteRenderer>().enabled = false; // Rend le checkpoint invisible
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            // Each entry overwrites the stored point, so the checkpoint touched most recently
            // becomes the respawn point, even an older one re-entered.
            other.GetComponent<Player>().UpdateCheckpoint(transform.position);
            Debug.Log("Checkpoint activé à : " + transform.position);
        }
    }
}
