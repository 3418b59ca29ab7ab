using UnityEngine;

// The mask: a trigger that hands itself to the player who touches it.
public class Debuff : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        PlayerController player = other.GetComponent<PlayerController>();
        if (player != null)
        {
            player.SetDebuff(this);
        }
    }
}
