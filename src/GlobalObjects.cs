/*
 * Static slots shared between scripts; GameController fills the arrow-row prefab that each shaman
 * reads.
 */
using UnityEngine;

public class GlobalObjects
{
    public static Canvas mainCanvas;
    public static DirectionContainerScript directionContainerPrefab; 

}
