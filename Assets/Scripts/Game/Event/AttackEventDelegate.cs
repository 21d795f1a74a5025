/// <summary>
/// Receives an attack's outcome: a hit with its details, or a miss.
/// </summary>
public interface AttackEventDelegate
{
	void attackHitEnemy(AttackHitEnemyArg arg);
	void attackDidntHitEnemy();
}
