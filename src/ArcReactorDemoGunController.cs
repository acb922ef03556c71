/*
 * Fires the selected launcher while the left mouse button is held, at most once every rechargeRate
 * seconds, and lets number keys 1–9 and 0 pick launcher slots 0–9. The cursor is locked and hidden
 * on every frame.
 */
using UnityEngine;

public class ArcReactorDemoGunController : MonoBehaviour {

	public ArcReactor_Launcher[] launchers;

	public int selectedLauncher;

	float recharge;
	

	public float rechargeRate = 1;



	// Update is called once per frame
	void Update () {
		
		// A key selects its slot only if the array reaches that index and the slot is non-null.
		// When several keys are held, the last one checked wins, so 0 overrides 1.
		if(Input.GetKey("1")){if(launchers.Length>0){if(launchers[0]!=null){selectedLauncher = 0;}}}
		if(Input.GetKey("2")){if(launchers.Length>1){if(launchers[1]!=null){selectedLauncher = 1;}}}
		if(Input.GetKey("3")){if(launchers.Length>2){if(launchers[2]!=null){selectedLauncher = 2;}}}
		if(Input.GetKey("4")){if(launchers.Length>3){if(launchers[3]!=null){selectedLauncher = 3;}}}
		if(Input.GetKey("5")){if(launchers.Length>4){if(launchers[4]!=null){selectedLauncher = 4;}}}
		if(Input.GetKey("6")){if(launchers.Length>5){if(launchers[5]!=null){selectedLauncher = 5;}}}
		if(Input.GetKey("7")){if(launchers.Length>6){if(launchers[6]!=null){selectedLauncher = 6;}}}
		if(Input.GetKey("8")){if(launchers.Length>7){if(launchers[7]!=null){selectedLauncher = 7;}}}
		if(Input.GetKey("9")){if(launchers.Length>8){if(launchers[8]!=null){selectedLauncher = 8;}}}
		if(Input.GetKey("0")){if(launchers.Length>9){if(launchers[9]!=null){selectedLauncher = 9;}}}

		recharge-=Time.deltaTime;
		recharge = Mathf.Clamp(recharge,0, 1000);

		Cursor.lockState = CursorLockMode.Locked;
		Cursor.visible = false;
		
		// The clamp stops recharge at exactly 0, which lets this equality test pass. With
		// rechargeRate 1, a held button fires once per second.
		if(Input.GetMouseButton(0)&&recharge==0){
			launchers[selectedLauncher].LaunchRay();
			recharge = rechargeRate;
		}
		
		
		
	}
}
