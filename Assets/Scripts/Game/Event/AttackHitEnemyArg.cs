/// <summary>
/// One hit: its sender, the enemy, the point hit, and net damage.
/// </summary>
public class AttackHitEnemyArg
{
	public object attackEventSender;
	public Enemy enemy;
	public EventPoint eventPoint;
	public float netDamage;
}
