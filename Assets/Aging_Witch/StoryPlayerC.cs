/*
 * Plays story pages one after another, each lasting its animation clip's length. Each page's
 * sprites fade in over fadingDuration and fade out during its last fadingDuration. A separate
 * timer shows the captions in an instantiated StoryDialog. After the last page it calls onFinish
 * and disables itself.
 */
using UnityEngine;

public class StoryPlayer : MonoBehaviour {
	public delegate void OnFinish();
	
	public const float fadingDuration = 2f;

	public OnFinish onFinish;

	public string bgmName;
	public string sfxName;

	public float textDuration = 5f;
	public GameObject[] pages;
	public string[] texts;
	public float[] textTimes;
	
	protected int currentTextIndex;
	protected float timePassed;
	protected float duration;
	protected float textTimePassed;

	protected int currentIndex = -1;
	protected StoryDialog storyDialog;
	protected tk2dTextMesh tm;

	protected int displayingTextIndex = -1;
	protected bool isFadeOut;

	private void Start(){
		storyDialog = ((GameObject)Instantiate(LocalResources.sharedInstance.load("StoryDialog"))).GetComponent<StoryDialog>();
		tm = storyDialog.tm;
		storyDialog.transform.parent=transform;
		for (int i = 0; i<pages.Length; i++) {
			GameObject page = pages[i];
			page.SetActiveRecursively(false);
			// Each page is given its own z depth equal to its index.
			page.transform.position = Vector3.forward*i;
		}
		
		storyDialog.gameObject.SetActiveRecursively(false);
		
		if(bgmName != string.Empty){
			Utility.playMusic(bgmName, true);
		}
		if(sfxName != string.Empty){
			Utility.playOneShot(sfxName);
		}
	}
	
	private void Update(){
		timePassed += Time.deltaTime;

		// currentIndex starts at -1, which forces the first page to load on the first frame. For a
		// 6 s clip, the fade-in runs from 0 to 2 s, the fade-out starts at 4 s and the next page
		// loads at 6 s.
		if(currentIndex == -1 || timePassed >= duration){
			isFadeOut = false;
			if(currentIndex>=0){
				pages[currentIndex].SetActiveRecursively(false);
			}
			timePassed = 0f;
			currentIndex++;

			if(currentIndex >= pages.Length){
				onFinish();
				// Disabling the component stops Update from running again.
				enabled = false;
				return;
			}

			duration = pages[currentIndex].animation.clip.length;
			pages[currentIndex].SetActiveRecursively(true);
						
			foreach(Transform t in pages[currentIndex].transform){
				tk2dSprite s = t.GetComponent<tk2dSprite>();
				if(s!=null){
					s.color = new Color(1f, 1f, 1f, 0f);
						SpriteColorAnimationPlayer.create(s, fadingDuration, new Color(1f, 1f, 1f, 1f));
					}
			}
			pages[currentIndex].animation.Play();
		}else if(!isFadeOut && timePassed >= duration - fadingDuration){
			isFadeOut = true;
			foreach(Transform t in pages[currentIndex].transform){
				tk2dSprite s = t.GetComponent<tk2dSprite>();
				if(s!=null){
					SpriteColorAnimationPlayer.create(s, fadingDuration, new Color(1f, 1f, 1f, 0f));
				}
			}	
		}
		
		// The caption timer is never reset, so textTimes count from the start of the story rather
		// than from each page.
		textTimePassed += Time.deltaTime;
		
		// A caption hides textDuration seconds after its start time. With textTimes[0] = 1, it
		// shows after 1 s and hides at 6 s.
		if(displayingTextIndex>=0 && textTimePassed >= textTimes[displayingTextIndex]+textDuration){
			storyDialog.gameObject.SetActiveRecursively(false);
			displayingTextIndex = -1;
		}	
		
		// The next caption replaces the one on screen, wrapped at 30. textTimes needs at least as
		// many entries as texts.
		if(currentTextIndex < texts.Length && textTimePassed > textTimes[currentTextIndex]){
			storyDialog.gameObject.SetActiveRecursively(true);
			tm.text = TextUtils.WordWrap(texts[currentTextIndex],30);
			tm.Commit();
			displayingTextIndex = currentTextIndex;
			currentTextIndex++;
		}
	}
}
