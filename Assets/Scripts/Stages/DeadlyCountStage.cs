/*
 * Loses the stage when a new spawn brings the number of live enemies up to deadlyCount, which is 9
 * by default.
 */
using UnityEngine;


public class DeadlyCountStage : StandardStage
{
    public int deadlyCount = 9;

    public override void enemyGeneratedAt(int index, Enemy enemy)
    {
        base.enemyGeneratedAt(index, enemy);
        if (aliveEnemyCount >= deadlyCount)
        {
            onDeadlyCountMeet();
        }
    }

    public virtual void onDeadlyCountMeet()
    {
        gameOver();
    }
}
