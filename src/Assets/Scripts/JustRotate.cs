/*
 * Spins its object about its local forward axis by speed degrees per second, frame-rate
 * independent, while canRotate is true.
 */
using UnityEngine;

public class JustRotate : MonoBehaviour
{
    public bool canRotate = true;
    public float speed = 10f;

    void Update()
    {
        if (canRotate)
        {
            transform.Rotate(speed * Vector3.forward * Time.deltaTime);
        }
    }
}
