/*
 * Draws a centred horizontal row of arrow sprites that matches one shaman's entered directions.
 * AddDirection appends a rotated copy of the arrow prefab, and RemoveDirection deletes a run of
 * arrows and respaces the rest. Child i of directions sits at x = i*0.5, in the same order as the
 * shaman's list, and each change re-centres the row.
 */
using UnityEngine;

public class DirectionContainerScript : MonoBehaviour
{
    [SerializeField]
    public Transform upArrow, directions;

    public void AddDirection(Direction dir)  
    { 
        Transform newDirection;

        // The prefab points up; Z rotations of 270, 180 and 90 turn it right, down and left.
        switch (dir) 
        {
            case Direction.Up:
                newDirection = Instantiate(upArrow, Vector3.zero, Quaternion.Euler(0,0,0));
                break;
            case Direction.Right:  
                newDirection = Instantiate(upArrow, Vector3.zero, Quaternion.Euler(0,0,270));
                break;
            case Direction.Down:  
                newDirection = Instantiate(upArrow, Vector3.zero, Quaternion.Euler(0,0,180));
                break;
            case Direction.Left:  
                newDirection = Instantiate(upArrow, Vector3.zero, Quaternion.Euler(0,0,90));
                break;
            default:
                newDirection = Instantiate(upArrow, Vector3.zero, Quaternion.Euler(0,0,0));
                break;
        }

        newDirection.SetParent(this.directions);
        // With three arrows, dirMove is (1,0,0): the arrows sit at 0, 0.5 and 1, directions moves
        // +0.5 and the container moves -1, so they land at -0.5, 0 and 0.5.
        Vector3 dirMove = new Vector3((directions.childCount-1)*0.5f, 0, 0);
        this.transform.localPosition = -dirMove + Vector3.back + Vector3.up;
        newDirection.localPosition = dirMove;
        this.directions.localPosition = dirMove * 0.5f;   
    }

    public void RemoveDirection(int firstMatch, int enemyPatternSize){
        for (int i = 0; i < enemyPatternSize; i++)
        {
            // DestroyImmediate removes the child at once, so on each pass the next arrow has
            // shifted down into index firstMatch.
            DestroyImmediate(directions.GetChild(firstMatch).gameObject);            
        }

        Vector3 dirMove = new Vector3((directions.childCount-1)*0.5f, 0, 0);
        this.transform.localPosition = -dirMove + Vector3.back + Vector3.up;
        this.directions.localPosition = dirMove * 0.5f; 

        for (int i = 0; i < directions.childCount; i++)
        {
            centerDirections(i);
        }      
    }

    public void centerDirections(int childIndex){
        directions.GetChild(childIndex).localPosition = new Vector3(childIndex*0.5f,0,0);
    }
}
