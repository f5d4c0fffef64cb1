/*
 * Moves its object each frame to where the mouse ray hits layers in layerMask, flattened to height
 * 0, carrying along any preview copies parented to it.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingPreview : MonoBehaviour 
{
    public List<GameObject> previewObjects;
    public LayerMask layerMask;

    private Ray ray;
    private RaycastHit hitData;
    private Vector3 worldPosition;

    private void Update()
    {
        UpdatePosition();
    }

    private void UpdatePosition()
    {
        ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray, out hitData, 1000f, layerMask))
        {
            // On a miss the last hit point is kept, so the object stays where it was.
            worldPosition = hitData.point;
        }

        transform.position = new Vector3(worldPosition.x, 0f, worldPosition.z);
    }

}
