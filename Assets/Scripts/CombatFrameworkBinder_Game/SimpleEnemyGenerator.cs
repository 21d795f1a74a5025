/*
 * Drives enemy waves from a configured list of sets, each repeated repeatCount times with
 * enemyCount enemies per repetition, and rolls bonus enemies when a regular enemy dies. onInit
 * subscribes to the stage's dismissal event and pre-clones every enemy referenced by sets and
 * bonuses into per-prototype stacks. Spawning pops an instance and dismissal pushes the same
 * instance back. updateGenerateEnemy waits on two timers, one between repetitions and one between
 * single spawns, and moves to the next set once the current one is exhausted. reset loads
 * currentSet, so it has to run before updates.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Enemy generator that spawns enemy sets from a pool of cached enemies.
/// </summary>
public class SimpleEnemyGenerator : EnemyGenerator
{
    public class EnemySpawn
    {
        // Sit, stand, fly. This is the prefab path of the new enemy
        public PropertyComponentPointer pointer;

        // should be from 0 to 1.
        public float propability;
    }

    public class EnemySet
    {
        /// <summary>
        /// Repetitions of this set before moving on; compared with currentSetRepeatCount in
        /// updateGenerateEnemy and isFinished.
        /// </summary>
        public int repeatCount;

        /// <summary>
        /// Seconds to wait after a finished repetition; zero makes updateGenerateEnemy call itself
        /// at once to start the next one.
        /// </summary>
        public float repeatInterval;

        /// <summary>
        /// When true, generation is switched off after the last enemy of the last repetition, and
        /// the stage is told through onPauseAfterSet.
        /// </summary>
        public bool autoPauseAfterSet;

        /// <summary>
        /// Nonzero spawns one enemy per interval; zero spawns the whole repetition in one update,
        /// as far as free holes and spawns allow.
        /// </summary>
        public float spawnInterval;

        public int enemyCount;

        public List<EnemySpawn> spawns;

        public virtual List<EnemySpawn> getSpawns()
        {
            return spawns;
        }
    }

    public class BonusSet
    {
        /// <summary>
        /// Bonus sets are tried in order against running sums of this value, so when the sum is
        /// below 1 the remainder means no bonus.
        /// </summary>
        public float propability;

        public PropertyComponentPointer pointer;
    }

    public class SimpleEnemyGeneratorProperty 
    {
        public List<EnemySet> enemySets;

        public List<BonusSet> bonusSets;

        public virtual List<EnemySet> getEnemySets()
        {
            return enemySets;
        }
    }

    protected int currentSetIndex = 0;

    protected EnemySet currentSet;

    protected float nextSetRepeatTime;
    protected int currentSetRepeatCount = 0;

    protected float nextSpawnTime;
    protected int currentEnemyCount = 0;

    /// <summary>
    /// Advanced only when an auto-pause set pauses in didGenerateEnemy.
    /// </summary>
    protected int currentWaveIndex = 0;  // How many sets completed

    /// <summary>
    /// Upper limit, in seconds, on the remaining wait once the stage has no living enemies; see
    /// checkReduceInterval.
    /// </summary>
    public const float reducedSpawnTimeMax = 0.5f;

    // This is used for enemy pool
    // In this list, all enemy counts are the exact counts in a stage.
    protected List<Stack<Enemy>> enemyPool = new List<Stack<Enemy>>();
    /// <summary>
    /// Maps a prototype and every clone of it to the same enemyPool index. Dictionary.Add throws on
    /// a repeated key, and addEnemyToPool checks only the prototype before adding.
    /// </summary>
    protected Dictionary<Enemy, int> enemyKeyMap = new Dictionary<Enemy, int>();

    private SimpleEnemyGeneratorProperty property
    {
        get { return (SimpleEnemyGeneratorProperty)_property; }
    }

    public override Type getPropertyType()
    {
        return typeof(SimpleEnemyGeneratorProperty);
    }

    public override void onInit()
    {
        base.onInit();

        stage.didEnemyDismissed += didEnemyDismissed;

        prepareEnemyPool();
    }   

    public override void release()
    {
        base.release();
    }

    protected void setKeyToEnemy(int key, Enemy enemy)
    {
        enemyKeyMap.Add(enemy, key);
    }

    protected int keyOfEnemy(Enemy enemy)
    {
        // Throws KeyNotFoundException for an enemy that never went through addEnemyToPool.
        return enemyKeyMap[enemy];
    }

    /// <summary>
    /// A prototype referenced by several spawns or bonuses gets a single stack, because
    /// addEnemyToPool returns early for known keys.
    /// </summary>
    protected void prepareEnemyPool()
    {
        foreach (EnemySet enemySet in property.getEnemySets())
        {
            foreach(EnemySpawn spawn in enemySet.getSpawns())
            {
                Enemy enemy = (Enemy) getComponentBy(spawn.pointer);
                addEnemyToPool(enemy);
            }
        }

        foreach (BonusSet bonusSet in property.bonusSets) 
        {
            Enemy enemy = (Enemy) getComponentBy(bonusSet.pointer);
            addEnemyToPool(enemy);
        }
    }

    protected void addEnemyToPool(Enemy enemy)
    {
        if (enemyKeyMap.ContainsKey(enemy)) return;

        // The key equals the stack's position, since the stack is appended at the end of this
        // method.
        int key = enemyPool.Count;

        setKeyToEnemy(key, enemy);

        Stack<Enemy> enemyStack = new Stack<Enemy>();
        int cacheCount = ((Enemy.EnemyProperty)enemy.getProperty()).cacheCount;
        // A negative cacheCount means one clone per stage point; e.g. 9 points gives 9 cached
        // clones.
        if (cacheCount < 0) {
            cacheCount = stage.pointCount;
        }

        for (int i = 0; i < cacheCount; i++)
        {
            Enemy cloned = (Enemy)enemy.clone();
            
            enemyStack.Push(cloned);
            setKeyToEnemy(key, cloned);
        }

        enemyPool.Add(enemyStack);
    }

    protected Enemy getEnemyFromPool(Enemy enemy)
    {
        int key = keyOfEnemy(enemy);

        Stack<Enemy> stack = enemyPool[key];

        // Stack.Pop throws InvalidOperationException once every clone of this prototype is in use.
        return stack.Pop();
    }

    protected void returnEnemyToPool(Enemy enemy)
    {
        int key = keyOfEnemy(enemy);

        Stack<Enemy> stack = enemyPool[key];

        stack.Push(enemy);
    }

    public int getCurrentSetIndex()
    {
        return currentSetIndex;
    }

    public override void reset()
    {
        base.reset();

        nextSetRepeatTime = 0f;

        nextSpawnTime = 0f;

        currentSetIndex = 0;
        // Starts again from the first set; this indexing throws if no sets are configured.
        currentSet = property.getEnemySets()[currentSetIndex];
        currentSetRepeatCount = 0;

        currentEnemyCount = 0;

        currentWaveIndex = 0;
    }

    protected override void updateGenerateEnemy(float deltaTime)
    {
        // Still inside the pause between repetitions.
        if (nextSetRepeatTime > timePassed) {
            return;
        }

        if (nextSpawnTime > timePassed)
        {
            return;
        }

        // All repetitions of the current set are done, so the next set is loaded and its repeat
        // counter starts from zero.
        if (currentSetRepeatCount == currentSet.repeatCount)
        {
            currentSetRepeatCount = 0;
            currentSetIndex++;
            currentSet = property.getEnemySets()[currentSetIndex];
        }

        // The spawn timer is rearmed before the free-hole check, so an attempt skipped below still
        // waits a full interval.
        nextSpawnTime = timePassed + currentSet.spawnInterval;

        // We only generate a set when there is sufficient free holes, or currentSetRepeatCount will go wrong.
        List<Transform> freeHoles = stage.freeHoles;
        // A repetition starts only when enough holes are free for its whole count; e.g. enemyCount
        // 3 with 2 free holes waits. Spawns in the middle of a repetition are not held back by
        // this check.
        if (currentEnemyCount == 0 && freeHoles.Count < currentSet.enemyCount) {
            return;
        }

        while (currentEnemyCount != currentSet.enemyCount)
        {
            // A null result (no hole or no allowed hole) ends this tick's spawning and leaves the
            // counter where it is.
            Enemy enemy = generateAndShowAnEnemy();

            if (enemy == null) {
                break;
            }

            didGenerateEnemy(enemy);

            if (currentSet.spawnInterval != 0f)
            {
                // We only generate one enemy every interval.
                break;
            }
            // Generate at the same time, but only generate an enemy once there is free hole
            // Notice also the enemy might be killed as soon as it was generated
        }

        // The repetition is complete: its counter resets, the repeat count rises and the repeat
        // timer starts.
        if (currentEnemyCount == currentSet.enemyCount) {
            currentEnemyCount = 0;
            currentSetRepeatCount++;
            nextSetRepeatTime = timePassed + currentSet.repeatInterval;

            // With a zero repeat interval the next repetition begins in the same frame, unless the
            // generator has finished or didGenerateEnemy has just paused it.
            if (! isFinished() && currentSet.repeatInterval == 0 && isGenerating) {
                updateGenerateEnemy(0f);
            }
        }
    }

    protected Enemy generateAndShowAnEnemy()
    {
        Enemy enemy = generateAnEnemy();

        if (enemy == null) {
            return null;
        }

        enemy.showUp();

        // Only successful spawns count toward currentSet.enemyCount.
        currentEnemyCount++;

        return enemy;
    }

    protected virtual void didGenerateEnemy(Enemy enemy)
    {
        // Runs before updateGenerateEnemy increments the repeat count, hence repeatCount - 1. E.g.
        // repeatCount 2 and enemyCount 3 pause on the third enemy of the second repetition.
        if (currentSet.autoPauseAfterSet &&
            currentSetRepeatCount == currentSet.repeatCount - 1 &&
            currentEnemyCount == currentSet.enemyCount)
        {
            currentWaveIndex++;
            setIsGenerating(false);
            stage.onPauseAfterSet(this);
        }

    }

    protected virtual Enemy generateAnEnemy()
    {
        List<Transform> freeHoles = stage.freeHoles;

        List<EnemySpawn> spawns = currentSet.getSpawns();

        // This should never happen
        if (freeHoles.Count == 0)
        {
            return null;
        }

        EnemySpawn selectedSpawn = chooseEnemySpawn(spawns);

        int holeIndex = chooseHole(freeHoles);

        return generateEnemyToStage(selectedSpawn, holeIndex);
    }

    protected virtual EnemySpawn chooseEnemySpawn(List<EnemySpawn> spawns)
    {
        // Random.value lies in [0, 1], with both ends included.
        float probability = UnityEngine.Random.value;
        float totalRatio = 0;

        EnemySpawn chosenSpawn = null;
        foreach (EnemySpawn spawn in spawns)
        {
            // Cumulative pick. E.g. probabilities 0.3 and 0.5 with a roll of 0.6: 0.3 fails and
            // 0.8 passes, so the second spawn is chosen. Rolls above the total fall through to
            // spawns[0].
            if (totalRatio + spawn.propability >= probability)
            {
                chosenSpawn = spawn;
                break;
            }

            totalRatio += spawn.propability;
        }

        if (chosenSpawn == null) {
            chosenSpawn = spawns[0];
        }

        return chosenSpawn;
    }

    protected virtual int chooseHole(List<Transform> freeHoles)
    {
        int count = freeHoles.Count;
        int index = -1;
        do
        {
           // Random.value can be exactly 1, which gives index == count; the loop then draws again.
           index = (int)(UnityEngine.Random.value * count);
        } while (count > 0 && (index < 0 || index >= count));

        Transform point = freeHoles[index];

        // Converts the chosen free hole to its index in stage.points, which is what
        // enemyGeneratedAt takes.
        return stage.points.IndexOf(point);
    }

    protected virtual Enemy generateEnemyToStage(EnemySpawn selectedSpawn, int index)
    {
        // The pointer resolves to the prototype, which is used only as the pool key; the pooled
        // clone is what reaches the stage.
        Enemy enemy = getEnemyFromPool((Enemy)getComponentBy(selectedSpawn.pointer));
        stage.enemyGeneratedAt(index, enemy);

        return enemy;
    }

    protected virtual void didEnemyDismissed(int index, Enemy enemy)
    {
        // bonus check must always be before pool return, or enemy will be overrided.
        checkBonus(index, enemy);
        // Runs after checkBonus, which reads the enemy's state.
        returnEnemyToPool(enemy);

        // Shortens the remaining wait when this dismissal leaves the stage empty.
        checkReduceInterval();
    }

    protected void checkBonus(int index, Enemy enemy)
    {
        // Bonuses are rolled only while the stage is running, only for non-bonus enemies, only for
        // enemies that died rather than left, and never for enemies that win the game on death.
        if (stage.getIsFinished()) return;
        if (typeof(BonusEnemy).IsAssignableFrom(enemy.GetType())) return;
        if (! enemy.isGoingToDie()) return;
        
        // Available bonus, check
        if (typeof(StandardEnemy).IsAssignableFrom(enemy.GetType()) &&
            ((StandardEnemy)enemy).winGameUponDie)
        {
            return;
        }

        // E.g. bonus probabilities 0.1 and 0.2: a roll of 0.25 gives the second bonus and a roll
        // of 0.5 gives none.
        float probability = UnityEngine.Random.value;
        float ratioUntilNow = 0f;

        foreach(BonusSet bonusSet in property.bonusSets)
        {
            ratioUntilNow += bonusSet.propability;

            if (probability < ratioUntilNow)
            {
                Enemy generatedEnemy = getEnemyFromPool((Enemy)getComponentBy(bonusSet.pointer));

                // The bonus takes the same hole index as the enemy being dismissed.
                stage.enemyGeneratedAt(index, generatedEnemy);
                generatedEnemy.showUp();

                break;
            }
        }
    }

    protected void checkReduceInterval()
    {
        // With no living enemies, whichever timer is running is cut to at most
        // reducedSpawnTimeMax; e.g. 3 s left becomes 0.5 s, while 0.2 s stays 0.2 s.
        if (stage.aliveEnemyCount == 0)
        {
            // Elapse
            if (currentEnemyCount > 0) 
            {
                // In generation
                float timeToReduce = nextSpawnTime - timePassed;
                // A nonzero count means a repetition is under way, so the per-spawn timer is the
                // one shortened.
                timeToReduce = Mathf.Min(timeToReduce, reducedSpawnTimeMax);
                nextSpawnTime = timePassed + timeToReduce;
            }
            else
            {
                // repeat interval
                float timeToReduce = nextSetRepeatTime - timePassed;
                // Otherwise the generator is between repetitions, so the repeat timer is shortened
                // instead.
                timeToReduce = Mathf.Min(timeToReduce, reducedSpawnTimeMax);
                nextSetRepeatTime = timePassed + timeToReduce;
            }

        }
    }

    public override int getCurrentWaveIndex()
    {
        return currentWaveIndex;
    }

    public override bool isFinished()
    {
        // Finished once on the last set with all its repetitions done.
        return currentSetIndex == property.getEnemySets().Count - 1 &&
            currentSetRepeatCount == currentSet.repeatCount;
    }
}
