/// <summary>
/// A player status advanced by elapsed time and ended by stop.
/// </summary>
public interface PlayerStatus
{
	void onUpdate(float deltaTime);
	void stop();
}
