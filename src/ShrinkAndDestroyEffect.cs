/*
 * Shrinks the object linearly from its scale at Init to zero over timeToLive seconds of scaled
 * time, then destroys it. For example, halfway through it is at half its base scale.
 */
using UnityEngine;

public class ShrinkAndDestroyEffect : MonoBehaviour {

    Vector3 baseSize;

    float timeToLive;

    float timePassed;

    public void Init(float timeToLive)
    {
        this.timeToLive = timeToLive;
        this.baseSize = transform.localScale;
    }

	// Update is called once per frame
	void Update () {
        timePassed += Time.deltaTime;

        if (timePassed > timeToLive) {
            Destroy(gameObject);
        } else {
            transform.localScale = Vector3.Lerp(baseSize, Vector3.zero, timePassed/timeToLive);
        }
	}
}
