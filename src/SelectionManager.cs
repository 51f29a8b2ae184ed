/*
 * Shows or hides a single selection-circle object and keeps unitSelected equal to its visibility;
 * the circle starts hidden, and DisplaySelectionCircle switches both together.
 */
using UnityEngine;

public class SelectionManager : MonoBehaviour
{
    public GameObject selectionCircle;
    public bool unitSelected = false;

    // Use this for initialization
    void Start()
    {
        selectionCircle.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void DisplaySelectionCircle(bool selected)
    {
        if (selected)
        {
            selectionCircle.SetActive(true);
            unitSelected = true;
        }
        else
        {
            selectionCircle.SetActive(false);
            unitSelected = false;
        }

    }
}
