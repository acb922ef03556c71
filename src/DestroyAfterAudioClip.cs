/*
 * Destroys its object once the length of the attached AudioSource's clip has passed in scaled
 * time, or on the first frame after Start if there is no source or no clip.
 */
using UnityEngine;

public class DestroyAfterAudioClip : MonoBehaviour {

    float timePassed;
    float timeToDestroy;


    void Start()
    {
        if (GetComponent<AudioSource>() != null && GetComponent<AudioSource>().clip != null) {
            timeToDestroy = GetComponent<AudioSource>().clip.length;
        } else {
            timeToDestroy = 0;
        }
    }
	
	// Update is called once per frame
	void Update () {
        timePassed += Time.deltaTime;

        if (timePassed > timeToDestroy) {
            Destroy(gameObject);
        }
	}
}
