using UnityEngine;
using UnityEngine.UI;

public class MissionButtons : MonoBehaviour {

    public Button[] missionButton;

	// Start is called before the first frame update
	// First it checks how many missions have been
	// completed and enables the button leading to 
	// the next mission.
	void  Start (  ){
        // Checks how many missions have been completed
        int MissionCount = PlayerPrefs.GetInt("MissionComplete");

        // Training is always enabled
        missionButton[0].interactable = true;
        missionButton[0].image.raycastTarget = true;

        // Enables the next mission if a mission has been finished
        // Ignore the sniper training mission, it's enabled and
        // functional from the start so we don't need to set it
        // here.
        for (int i = 1; i <= MissionCount; i++)
        {
			// Index 9 is skipped because that mission is left as set in the scene.
			if (i != 9) {
				missionButton[i].interactable = true;
				missionButton[i].image.raycastTarget = true;
			}// End of if
        }
	}

	// Update is called once per frame
	void  Update (  ){
		
	}
}
