/*
 * On enable, detaches the object from its parent; each late frame it copies the target's position,
 * and it destroys itself once the target is gone.
 */
using UnityEngine;

public class HardFollowScript : MonoBehaviour
{
    [SerializeField]
    private Transform targetTransform;

    private void LateUpdate()
    {
        if(!targetTransform || !transform)
        {
            Destroy(gameObject);
            return;
        }

        transform.position = targetTransform.position;
    }

    void OnEnable()
    {
        transform.SetParent(null);
    }
}
