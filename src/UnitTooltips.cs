/*
 * Shows a unit tooltip beside the mouse once the pointer has rested on a button for half a second,
 * then hides it again. ButtonEntered picks the tooltip and starts the hover stage. Update moves
 * from hover to display and later ends the display. CloseAllToolTips hides every tooltip and
 * cancels both stages.
 */
using UnityEngine;

public class UnitTooltips : MonoBehaviour {

    public GameObject riflemanTooltip;
    public GameObject cannonTooltip;
    public GameObject sniperTooltip;
    public GameObject musketoonTooltip;
    public GameObject medicTooltip;
    public GameObject offenseTooltip;

    private GameObject toolTip;
    /// <summary>
    /// Screen-pixel offset that places the tooltip 15 pixels right of and 15 pixels below the
    /// cursor.
    /// </summary>
    private Vector3 offset = new Vector3(15, -15, 0);

    private bool displayTooltip;
    private bool toolTipHover;
    /// <summary>
    /// Shared by both stages and never reset between them. Hover ends at 0.5 seconds, and display
    /// ends when the same total reaches 4, so the tooltip stays visible for about 3.5 seconds.
    /// </summary>
    private float timeSinceStart;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

        if(displayTooltip)
        {
            toolTip.transform.position = Input.mousePosition + offset;
            toolTip.SetActive(true);
            timeSinceStart += Time.deltaTime;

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

    /// <summary>
    /// Index 0 is the offense tooltip and 1 to 5 select the unit tooltips. Any other index keeps
    /// whichever tooltip was set last.
    /// </summary>
    public void ButtonEntered(int index)
    {
        CloseAllToolTips();

        if(index == 1)
        {
            toolTip = riflemanTooltip;
        }
        else if (index == 2)
        {
            toolTip = cannonTooltip;
        }
        else if (index == 3)
        {
            toolTip = sniperTooltip;
        }
        else if (index == 4)
        {
            toolTip = musketoonTooltip;
        }
        else if (index == 5)
        {
            toolTip = medicTooltip;
        }
        else if (index == 0)
        {
            toolTip = offenseTooltip;
        }
         

        toolTipHover = true;
        timeSinceStart = 0;
    }

    public void CloseAllToolTips()
    {
        riflemanTooltip.SetActive(false);
        cannonTooltip.SetActive(false);
        sniperTooltip.SetActive(false);
        musketoonTooltip.SetActive(false);
        medicTooltip.SetActive(false);
        offenseTooltip.SetActive(false);

        toolTipHover = false;
        displayTooltip = false;
    }
}
