/*
 * Handles one player: turns its four keys into a capped list of directions, mirrors that list as
 * arrows in its own DirectionContainerScript, and broadcasts the list with the shaman's id after
 * each press. When a DemonScript reports a match for this id, the matched run is cut from both the
 * list and the row at the same index, so the two stay aligned.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShamanScript : MonoBehaviour
{
    /// <summary>
    /// The most arrows that the list and the row hold; the oldest is dropped to make room.
    /// </summary>
    private const int MAXLISTCOUNT = 10;

    public delegate void ListEvent (List<Direction> directionList, int shamanId); 
    public static event ListEvent OnListUpdated;

    [SerializeField]
    List<Direction> directionList;
    private DirectionContainerScript container;
    private KeyCode[] keys;
    public Sprite[] shamanFrames;
    private int id;

    /// <summary>
    /// This must be called before the first Update, since CheckKeys indexes keys; keys[0] to
    /// keys[3] map to Up, Right, Down and Left.
    /// </summary>
    public void SetData(KeyCode[] keys, int id)
    {
        this.keys = keys;
        this.id = id;
    }

    void OnEnable() 
    {
        DemonScript.matches += DemonScript_matches;
    }

    void OnDisable()
    {
        DemonScript.matches -= DemonScript_matches;
    }

    void DemonScript_matches(int firstMatch, int enemyComboSize, int shamanId)
    {
        // Every shaman receives the static event, so the id check skips matches meant for another
        // player.
        if(id == shamanId) 
            {
            foreach (Direction dir in directionList)
            {
                Debug.Log(dir);
            }
            for (int i = 0; i < enemyComboSize; i++)
            {
                // Each removal shifts the later items down, so firstMatch is removed repeatedly.
                directionList.RemoveAt(firstMatch);
            }
            container.RemoveDirection(firstMatch, enemyComboSize);
        }
    }

    void Awake()
    {
        directionList = new List<Direction>();
        container = Instantiate(GlobalObjects.directionContainerPrefab, Vector3.zero, Quaternion.identity);
        container.transform.SetParent(this.transform);
        container.transform.localPosition = new Vector3(0, 1f, -1f);
    }

    void Update()
    {
        CheckKeys();
    }

    void CheckKeys()
    {
        // The else-if chain accepts at most one direction per frame.
        if(Input.GetKeyDown(keys[0])) 
        {
            AddKeyToList(Direction.Up);
        } 
        else if(Input.GetKeyDown(keys[1])) 
        {
            AddKeyToList(Direction.Right);
        } 
        else if(Input.GetKeyDown(keys[2])) 
        {
            AddKeyToList(Direction.Down);
        } 
        else if(Input.GetKeyDown(keys[3])) 
        {
            AddKeyToList(Direction.Left);
        }
    }

    void AddKeyToList(Direction dir)
    {
        // At the cap of 10, the oldest arrow is removed from both the list and the row before the
        // new one is added.
        if(directionList.Count >= MAXLISTCOUNT) 
        {
            Debug.Log("Siliniyor: " + directionList[0]);
            directionList.RemoveAt(0);
            container.RemoveDirection(0, 1);
        }
        directionList.Add(dir);
        Debug.Log("Ekleniyor: " + dir);
        CreateDirectionObjects(dir);
        this.gameObject.GetComponent<SpriteRenderer>().sprite = shamanFrames[UnityEngine.Random.Range(0,shamanFrames.Length)];

        if(OnListUpdated != null)
        {
            OnListUpdated(directionList, id);
            Debug.Log("OnListUpdated event fired!");
        }
    }

    void CreateDirectionObjects(Direction dir)
    { 
        container.AddDirection(dir);
    }
}
