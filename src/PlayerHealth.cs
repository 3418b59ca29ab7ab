/*
 * Each frame, reports a death to the PlayerController on the same object whenever it is farther
 * than maxDistance from the world origin.
 */
using UnityEngine;

public class PlayerHealth : MonoBehaviour
{
    public float maxDistance;

    private PlayerController playerController;

    private void Awake()
    {
        playerController = GetComponent<PlayerController>();
    }

    private void Update()
    {
        if (Vector3.Distance(transform.position, Vector3.zero) > maxDistance)
        {
            playerController.OnPlayerDeath();
        }
    }
}
