/// <summary>
/// Gives its shape and hears the start, each point hit and the stop of a check.
/// </summary>
public interface EventPointTriggerrer
{
	HitTestObject3D getHTO();
	void onTriggerCheckStart();
	void onTriggerCheckStop();
	void didTriggerPoint(EventPoint eventPoint);
}
