/*
 * Spawns hidden entities in timed rounds from child Spawner components and retires each one after
 * a random delay and a lifetime. Update runs Check every frame and, while activated, ticks the
 * round counter and calls Spawn each time it expires. Spawn takes a spawner out of
 * activatePossibles and records its entity in four lists (spawned, unactivatePossibles,
 * spawnedLife, spanwedDelay) that share one index, and Eliminate removes that index from all four
 * and returns the spawner. When sharedHitPoint is positive, the spawned enemies share one hit
 * point pool that Hurt drains, and once the pool is empty the group stops spawning and updating.
 */
using UnityEngine;
using System.Collections.Generic;

public class HideGroup : MonoBehaviour {

    
    public int minAppearEntityInRound = 1;
    public int maxAppearEntityInRound = 1;
    public float roundCircleTime = 10;
    public float roundDistorteTime = 1;
    public float randomOnAppear = 1;
    public float randomOnExist = 1;
    public float spawnedEntityExistTime = 5;
    /// <summary>
    /// Caps the total spawned over the group's whole life; spawnedCount is never decremented, so
    /// Eliminate frees no room under this cap.
    /// </summary>
    public int maxSpawnedEntity = 9999;
    /// <summary>
    /// Zero or below turns the shared pool off; a positive value is written onto each spawned
    /// EnemyEntity along with the current remaining pool.
    /// </summary>
    public int sharedHitPoint = -1;
    [HideInInspector]
    public int realSharedHitPoint;

    public bool activated = true;

    private List<Spawner> possibles = new List<Spawner>();
    private List<Spawner> activatePossibles;
    private Counter roundDuration;
    private List<HideEntity> spawned = new List<HideEntity>();
    private List<int> unactivatePossibles = new List<int>();
    private List<float> spawnedLife = new List<float>();
    private List<float> spanwedDelay = new List<float>();
    private int spawnedCount;

    void Start () {
        roundDuration = new Counter(roundCircleTime);
        roundDuration.Clamp();
        roundDuration.duration = roundDuration.length;
        Spawner[] _spawners = GetComponentsInChildren<Spawner>();
        if(_spawners != null)
        {
            for(int i = 0; i < _spawners.Length; i++)
            {
                possibles.Add(_spawners[i]);
            }
        }
        realSharedHitPoint = sharedHitPoint;
        // Spawners free for the next Spawn; a spawner leaves this list while its entity is alive
        // and comes back through Eliminate.
        activatePossibles = new List<Spawner>(possibles.ToArray());

    }
    public void Activate()
    {
        activated = true;
    }
    public void UnActivate()
    {
        activated = false;
    }
    /// <summary>
    /// Returns true only when the pool is enabled and drained, e.g. sharedHitPoint 3: Hurt(2)
    /// leaves 1 and returns false, and a second Hurt(2) leaves -1 and returns true.
    /// </summary>
    public bool Hurt(int damage)
    {
        realSharedHitPoint -= damage;
        if (realSharedHitPoint <= 0)
        {
            Singleton<AchievementManager>.GetInstance().TriggerEvent(AchievementEvent.KillMole, gameObject);
            Singleton<AchievementManager>.GetInstance().TriggerEvent(AchievementEvent.KillEnemy, gameObject);
        }
        return sharedHitPoint > 0 && realSharedHitPoint <= 0;
    }
    public void Eliminate(HideEntity entity)
    {
        int _index = spawned.IndexOf(entity);
        if(_index >= 0)
        {
            // unactivatePossibles stores the entity's spawner as an index into possibles, which is
            // how the spawner goes back into the pick list.
            activatePossibles.Add(possibles[unactivatePossibles[_index]]);
            unactivatePossibles.RemoveAt(_index);
            spawnedLife.RemoveAt(_index);
            spanwedDelay.RemoveAt(_index);
            spawned.RemoveAt(_index);
        }
    }
    public void Spawn()
    {
        if (spawnedCount >= maxSpawnedEntity)
        {
            return;
        }
        if(sharedHitPoint > 0 && realSharedHitPoint <= 0)
        {
            return;
        }
        // Example: min 1 and max 3 give a float in [1, 3], which rounds to 1, 2 or 3 spawns this
        // round.
        float _amount = Random.Range((float)minAppearEntityInRound, (float)maxAppearEntityInRound);
        int _spawnAmount = Mathf.RoundToInt(_amount);
        while(_spawnAmount > 0)
        {
            _spawnAmount--;
            // With an empty pick list Random.Range returns 0, the guard below skips the attempt,
            // and the loop still counts it down.
            int _spawnerIndex = Random.Range(0, activatePossibles.Count);
            if(_spawnerIndex < activatePossibles.Count)
            {
                activatePossibles[_spawnerIndex].Check();
                GameObject _spawnedObject = activatePossibles[_spawnerIndex].ExcuteImmediately();
                if(_spawnedObject && _spawnedObject.GetComponent<HideEntity>())
                {
                    spawnedCount++;
                    spawned.Add(_spawnedObject.GetComponent<HideEntity>());
                    if(sharedHitPoint > 0)
                    {
                        _spawnedObject.GetComponentInChildren<EnemyEntity>().hitPoint = sharedHitPoint;
                        _spawnedObject.GetComponentInChildren<EnemyEntity>().realHitPoint = realSharedHitPoint;
                    }
                    // Float overload, so with exist time 5 and randomOnExist 1 the visible life
                    // falls between 5 and 6 seconds.
                    spawnedLife.Add(spawnedEntityExistTime + Random.Range(0, randomOnExist));
                    spanwedDelay.Add(Random.Range(0, randomOnAppear));
                    // Kept inactive until its delay in spanwedDelay runs out in Check.
                    _spawnedObject.gameObject.SetActive(false);
                    unactivatePossibles.Add(possibles.IndexOf(activatePossibles[_spawnerIndex]));
                    activatePossibles.RemoveAt(_spawnerIndex);
                }
            }
            
        }
    }

    void Check()
    {
        if(sharedHitPoint > 0 && realSharedHitPoint <= 0)
        {
            return;
        }
        int _lastSpawned = spanwedDelay.Count;
        for(int i = 0; i < _lastSpawned; i++)
        {
            spanwedDelay[i] -= Time.deltaTime;
            // The activeInHierarchy test makes Show run only once, on the frame the delay first
            // runs out.
            if(spanwedDelay[i] <= 0 && spawned[i].gameObject.activeInHierarchy == false)
            {
                spawned[i].gameObject.SetActive(true);
                spawned[i].Show();
            }
            if(spanwedDelay[i] <= 0)
            {
                if (!spawned[i].IsDisable())
                {
                    // Life drains only while the entity is not disabled.
                    spawnedLife[i] -= Time.deltaTime;
                }
                if (spawnedLife[i] <= 0)
                {
                    spawned[i].Hide();
                    Eliminate(spawned[i]);
                    // Eliminate shifted the later entries down one place, so the loop revisits
                    // index i and shrinks its bound.
                    i--;
                    _lastSpawned--;
                }
            }
        }
    }
    void Update()
    {
        if (sharedHitPoint > 0 && realSharedHitPoint <= 0)
        {
            return;
        }
        // Check runs before the activated test, so entities already out keep appearing and
        // expiring while no new rounds start.
        Check();
        if(!activated)
        {
            return;
        }
        roundDuration.Tick(Time.deltaTime);
        if(roundDuration.IsExpired())
        {
            Spawn();
            roundDuration.Reset();
        }
    }
}
