/*
 * Spins the object about its Z axis at a speed picked once in Awake between minSpeed and maxSpeed,
 * with an equal chance of either direction.
 */
using UnityEngine;

public class RotateContinious : MonoBehaviour {

    public float minSpeed;

    public float maxSpeed;

    float speed;

    Transform _transform;

    void Awake()
    {
        speed = Random.Range(minSpeed, maxSpeed) * (Random.value < 0.5f ? 1 : -1);
        _transform = transform;
    }

    void Update()
    {
        _transform.Rotate(new Vector3(0, 0, speed * Time.deltaTime));
    }
}
