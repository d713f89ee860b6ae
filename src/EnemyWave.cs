/*
 * Holds one wave's settings: how many enemies to spawn, their base speed and how many arrows each
 * enemy's pattern has.
 */
using UnityEngine;

public class EnemyWave
{
    private int enemyCount;
    public float enemySpeed;
    public int signCount;

    public EnemyWave(int enemy_count, float enemy_speed, int sign_count)
    {
        enemyCount = enemy_count;
        enemySpeed = enemy_speed;
        signCount = sign_count;
    }

    public int getEnemyCount()
    {
        // The int overload of Random.Range excludes its maximum, so this always adds 1: a wave
        // built with 3 spawns 4.
        return enemyCount + (Random.Range(1, 2));
    }

    public float getEnemySpeed()
    {
        return enemySpeed;
    }

    public int getSignCount()
    {
        return signCount;
    }

    public void setEnemyCount(int enemy_count)
    {
        enemyCount = enemy_count;
    }

    public void setEnemySpeed(int enemy_speed)
    {
        enemySpeed = enemy_speed;
    }

    public void setSignCount(int sign_count)
    {
        signCount = sign_count;
    }
}
