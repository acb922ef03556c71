using UnityEngine;

public class ArcReactorDemoAutoShooter : MonoBehaviour {

	public ArcReactor_Launcher[] launchers;

	// Update is called once per frame
	void Update () {
		
			// Fires with probability deltaTime each frame, about one launch per second on average
			// at any frame rate.
			if(Random.value<Time.deltaTime){
				launchers[Random.Range(0, launchers.Length)].LaunchRay();
			}
	
	}
}
