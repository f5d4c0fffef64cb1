/*
 * Keeps the tile popup near the cursor, pulled toward the horizontal centre of the screen, or
 * docked at a fixed anchored position while placement mode is on.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildTilePopup : MonoBehaviour 
{
    public GameManager gm;
    public float offsetQuotient = 5f;
    public Vector3 dockedPosition;
    public RectTransform rectTransform;

    private void Update()
    {
        UpdatePopupPosition();     
    }

    private void UpdatePopupPosition()
    {
        if (gm.isInPlacementMode) { rectTransform.anchoredPosition = dockedPosition; }

        else
        {
            float newX = 0f;

            // Example: width 1000 and mouse x 200 give difference -300 and newX 260; mouse x 900
            // gives difference 400 and newX 820, each moved a fifth of the way in with the default
            // quotient.
            float difference = (Input.mousePosition.x - Screen.width / 2);
            if (difference < 0) { newX = Input.mousePosition.x + Mathf.Abs(difference) / offsetQuotient; }
            if (difference >= 0) { newX = Input.mousePosition.x - (difference / offsetQuotient); }
            transform.position = new Vector3(newX, Input.mousePosition.y, Input.mousePosition.z);

        }
    }

    public void Activate()
    {
        UpdatePopupPosition();
        gameObject.SetActive(true);
    }


}
