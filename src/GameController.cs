/*
 * Runs a match. StartGame spawns one or three shamans with their key sets, then waves of demons
 * come in order from enemyWaveList, each demon with a random arrow pattern. When a DemonScript
 * reports a death the live count drops, and at zero the next wave spawns; once the list runs out,
 * the editor is paused. A game-end event shows the game-over panel, and Restart reloads the scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class GameController : MonoBehaviour
{
    [SerializeField]
    public GameObject enemyTarget;
    public List<EnemyWave> enemyWaveList;
    private List<DemonScript> demonList;
    public GameObject demonPrefab;
    public ShamanScript shamanPrefab;
    public DirectionContainerScript directionContainerPrefab;
    public Sprite[] demons;
    public GameObject startPanel, gameOverPanel;
    private int wavenumber, enemycount;

    void Awake()
    {
        // This must run before any shaman is instantiated, since ShamanScript.Awake builds its
        // arrow row from this shared prefab.
        GlobalObjects.directionContainerPrefab = directionContainerPrefab;
        demonList = new List<DemonScript>();
        // Each entry is (enemy count, base speed, arrows per pattern); the spawned count is one
        // higher, see getEnemyCount.
        enemyWaveList = new List<EnemyWave>()
        {
            new EnemyWave(3, 0.5f, 3),
            new EnemyWave(3, 0.5f, 4),
            new EnemyWave(4, 0.7f, 3),
            new EnemyWave(4, 1f, 4),
            new EnemyWave(5, 1.5f, 4),
            new EnemyWave(4, 1.5f, 5),
        };
    }

    void OnEnable()
    {
        // The events are static, so the handlers are removed in OnDisable so that a disabled
        // controller stops receiving them.
        DemonScript.EnemyDied += DemonScript_EnemyDied;
        DemonScript.OnGameEnd += DemonScript_OnGameEnd;
    }

    void OnDisable()
    {
        DemonScript.EnemyDied -= DemonScript_EnemyDied;
        DemonScript.OnGameEnd -= DemonScript_OnGameEnd;
    }

    private void DemonScript_OnGameEnd()
    {
        gameOverPanel.SetActive(true);
    }

    public void StartGame(int index)
    {
        // Only index 1 gives a single player; any other index spawns three shamans with ids 0, 1
        // and 2, each with its own Up, Right, Down, Left keys.
        if (index == (int)GameType.single)
        {
            ShamanScript shaman = Instantiate(shamanPrefab, new Vector3(0f, -3.5f, 0f), Quaternion.identity);
            Debug.Log(shaman);
            shaman.SetData(new KeyCode[] {KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.LeftArrow}, 0);
        }

        else
        {
            ShamanScript shaman1 = Instantiate(shamanPrefab, new Vector3(-6f, -3.5f, 0f), Quaternion.identity);
            shaman1.SetData(new KeyCode[] {KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.LeftArrow}, 0);
            
            ShamanScript shaman2 = Instantiate(shamanPrefab, new Vector3(6f, -3.5f, 0f), Quaternion.identity);
            shaman2.SetData(new KeyCode[] {KeyCode.W, KeyCode.D, KeyCode.S, KeyCode.A}, 1);

            ShamanScript shaman3 = Instantiate(shamanPrefab, new Vector3(0f, -3.5f, 0f), Quaternion.identity);
            Debug.Log(shaman3);
            shaman3.SetData(new KeyCode[] {KeyCode.U, KeyCode.K, KeyCode.J, KeyCode.H}, 2);
        }

        spawnWave();
        startPanel.SetActive(false);
    }

    public void Restart()
    {
        SceneManager.LoadScene("Game");
    }

    private void spawnWave()
    {
        if(wavenumber < enemyWaveList.Count && enemyWaveList[wavenumber] != null)
        {
            if(enemyWaveList[wavenumber].getEnemyCount() != 0) 
            {
                // getEnemyCount returns the same value on every call, so this count equals the
                // number of demons CreateWave spawns.
                enemycount = enemyWaveList[wavenumber].getEnemyCount();
                CreateWave(enemyWaveList[wavenumber]);
            }
        }
        else
        {
            Debug.Log("enemylist bitti");
            Debug.Break();
        }
    }

    private void DemonScript_EnemyDied(int enemyId)
    {
        enemycount--;
        // After the last wave, wavenumber reaches the list size and spawnWave takes its else
        // branch.
        if(enemycount == 0) {
            wavenumber++;
            spawnWave();
        }
    }

    void CreateWave(EnemyWave wave) 
    {
        List<List<Direction>> patterns = new List<List<Direction>>();
        int enemyCount = wave.getEnemyCount();
        for (int i = 0; i < enemyCount; i++)
        {
            patterns.Add(new List<Direction>());
            for (int size = 0; size < wave.getSignCount(); size++) 
            {
                // The int range 0 to 3 covers the four Direction values.
                Direction dir = (Direction) UnityEngine.Random.Range(0, 4);
                patterns[i].Add(dir);
            }
            GameObject enemy = Instantiate(demonPrefab, new Vector3(UnityEngine.Random.Range(-9.3f,9.3f), UnityEngine.Random.Range(6.5f,9f), 0), Quaternion.identity);
            enemy.GetComponent<SpriteRenderer>().sprite = demons[UnityEngine.Random.Range(0,2)];
            // The id is the index within this wave, so ids restart at 0 each wave; speed is the
            // wave's base plus 0.1 to 0.5.
            enemy.AddComponent<DemonScript>().setData(i, enemyTarget, patterns[i], wave.enemySpeed + UnityEngine.Random.Range(0.1f,0.5f));
            demonList.Add(enemy.GetComponent<DemonScript>());        
        }
    }
}
