/*
 * Hidden on Awake; display shows the panel and listens for taps. Tapping the OK button calls
 * onFinish and then destroys the panel, whose OnDestroy removes the tap handler.
 */
using UnityEngine;

public class EnemyInfoPanel : MonoBehaviour {

    public HTOButton okBtn;

    public delegate void OnFinish();
    public OnFinish onFinish;

    void Awake() 
    {
        gameObject.SetActiveRecursively(false);

    }

    public void display()
    {
        gameObject.SetActiveRecursively(true);
        DefaultUIGestureRecognizer.sharedInstance.onHTOTapped += onHTOTapped;
    }

    public void OnDestory() {
        DefaultUIGestureRecognizer.sharedInstance.onHTOTapped -= onHTOTapped;
    }

    void OnDestroy() {
        OnDestory();
    }

    void onHTOTapped(HitTestObject tarHTO)
    {
        if (tarHTO == okBtn.hto)
        {
            onFinish();
            Destroy(gameObject);
        }
    }
}
