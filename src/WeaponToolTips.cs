/*
 * Shows a weapon tooltip beside the mouse after a hover. ButtonEntered picks the tooltip and
 * restarts the timer. Update turns the hover into a display after 0.5 seconds, then keeps the
 * tooltip at the cursor until the timer reaches 4. CloseAllToolTips hides every panel and clears
 * both flags, so no timer stage can carry on.
 */
using UnityEngine;

public class WeaponToolTips : MonoBehaviour {

    public GameObject singleShot;
    public GameObject semiAuto;
    public GameObject musketoon;
    public GameObject doulbeBarrel;
    public GameObject trueShot;
    public GameObject quickShot;

    private GameObject toolTip;

	Vector3 offset = new Vector3(15,-15,0);
    bool displayTooltip = false;
    bool toolTipHover = false;
    float timeSinceStart = 0;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (displayTooltip)
        {
            // Input.mousePosition is in screen pixels with y upward, so the (15, -15) offset
            // places the tooltip right of and below the cursor.
            toolTip.transform.position = Input.mousePosition + offset;
            toolTip.SetActive(true);
            timeSinceStart += Time.deltaTime;
            // The timer is not reset when the hover becomes a display, so the tooltip closes 4
            // seconds after entering, which is about 3.5 seconds of showing.
            if (timeSinceStart >= 4)
            {
                displayTooltip = false;
                toolTipHover = false;
                toolTip.SetActive(false);
            }
        }
        if (toolTipHover)
        {
            timeSinceStart += Time.deltaTime;
            if (timeSinceStart >= 0.5f)
            {
                displayTooltip = true;
                toolTipHover = false;
            }
        }
	}
    public void ButtonEntered(int index)
    {
        CloseAllToolTips();
        if (index == 1)
        {
            toolTip = singleShot;
        }
        else if (index == 2)
        {
            toolTip = semiAuto;
        }
        else if (index == 3)
        {
            toolTip = musketoon;
        }
        else if (index == 4)
        {
            toolTip = doulbeBarrel;
        }
        else if (index == 5)
        {
            toolTip = trueShot;
        }
        else if (index == 0)
        {
            toolTip = quickShot;
        }
        toolTipHover = true;
        timeSinceStart = 0;
    }

    public void CloseAllToolTips()
    {
        singleShot.SetActive(false);
        semiAuto.SetActive(false);
        musketoon.SetActive(false);
        doulbeBarrel.SetActive(false);
        trueShot.SetActive(false);
        quickShot.SetActive(false);
        toolTipHover = false;
        displayTooltip = false;
    }
}
