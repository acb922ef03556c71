using UnityEngine;

public class ArcReactorDemoScene2Shooter : MonoBehaviour {

	public float timer;
	public ArcReactor_Arc aLetter;
	public ArcReactor_Launcher aLauncher;
	
	public float period = 1;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
		// Re-aims at arc end 0 on every frame.
		aLauncher.transform.LookAt(aLetter.GetArcEndPosition(0));
		timer-=Time.deltaTime;
		if(timer<=0){
			// Adding period instead of resetting keeps the average rate at one launch per period
			// even when a frame overshoots.
			timer+=period;
			aLauncher.LaunchRay();
		}
		
	
	}
}
