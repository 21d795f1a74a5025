using UnityEngine;
using System.Collections.Generic;

// This script is attached on the object in charge of gesture input, which is usually the background object
// (itself if no background wanted)
// This class does NOT support hiding element outside its frame
public class ScrollBar : MonoBehaviour {
	public delegate void OnScrollStart();
	public delegate void DidScrollBarMove(ScrollBar sender);
	public delegate void DidScrollBarStopMoving(ScrollBar sender);
	public delegate void OnScrollBarSnappingTo(ScrollBar sender, int index);
	
	public OnScrollStart onScrollStart;
	public DidScrollBarMove didScrollBarMove;
	public DidScrollBarStopMoving didScrollBarStopMoving;
	public OnScrollBarSnappingTo onScrollBarSnappingTo;
	
	#region Constants
	/// <summary>
	/// Only the Animate, Slide and Snap states move content in Update; None leaves it where it is.
	/// </summary>
	public const int ScrollState_None=0;
	public const int ScrollState_Animate=1;
	public const int ScrollState_Slide=2;
	public const int ScrollState_Snap=3;
	
	// for dampping
	private const float smoothTime=0.5f;
	public const float animationSpeedMin=0.4f;
	#endregion Constants
	
	#region Inspector Variable
	// use this to create Frame in Unity engine
	[SerializeField] Rect _frame;
	// manually add this otherwise the content would be NOTHING
	[SerializeField] Vector2 _contentSize;
	
	// =================================
	// every content is on the SAME PLANE
	// =================================
	
	// The gameObject containing UI items. It must ONLY have the depth scaling scale
	// (Set in Awake(), this acts like a button at 0,0 honestly, except its parent is the ScrollBar gameObject)
	// this would be on the same plane
	[SerializeField] Transform _content;
	
	// The following condition is added for the problem of frame and an xFlip
	// Since the frame do not know which side it would be (0,0 is mainly at bottom-right/top-right/top-left/bottomleft
	// if scale is not even Vector3(1,1,1) or negative(flipped), it should be fixed)
	[SerializeField] bool isXFlip;
	[SerializeField] bool isYFlip;
	
	[SerializeField] float sensitivity=1f;
	#endregion Inspector Variable
	
	Rect contentPositionBound;
	
	bool hasInited=false;
	
	protected int scrollState=ScrollState_None;
	
	/// <summary>
	/// Skipped when init was already called, so values passed to init are not overwritten by the
	/// inspector ones.
	/// </summary>
	protected virtual void Awake(){
		if(!hasInited){
			init(_frame,_contentSize,this.sensitivity);
		}
	}
	
	protected virtual void Update () {
		updateScrollBarPos();
	}
	
	#region Getter Setter
	
	// frame
	public Rect frame{
		get{return _frame;}
	}
	
	// contentSize
	public Vector2 contentSize{
		get{return _contentSize;}
		set{
			// The stored size may end up larger than value, since the bounds raise it to the frame
			// size.
			if(_contentSize==value){return;}
			_contentSize=value;
			updateContentPositionBound();
			if(isPaging){
				updatePagingSnapPoints();
			}
		}
	}
	
	/// <summary>
	/// Applied on both read and write, so the rest of the class works as if unflipped.
	/// </summary>
	protected Vector3 fixFlip(Vector3 v){
		if(isXFlip)v.x=-v.x;
		if(isYFlip)v.y=-v.y;
		return v;
	}
	
	// content
	public Transform content{
		get{return _content;}
	}
	
	protected Vector3 contentLocalPosition{
		get{
			return fixFlip(content.localPosition);
		}
		set{
			content.localPosition=fixFlip(value);
		}
	}
	#endregion Getter Setter
	
	public void init(Rect frame,Vector2 contentSize,float sensitivity){
		hasInited=true;
		_frame=frame;
		//content size cannot be smaller than frame size
		_contentSize=contentSize;
		this.sensitivity=sensitivity;
		updateContentPositionBound();
		
		if(_content==null){
			_content=new GameObject("content").transform;
			_content.parent=transform;
		}
		
		// Content starts at the frame corner, the unscrolled position and the upper end of the
		// bounds.
		contentLocalPosition=new Vector3(frame.x,frame.y,0);
		targetScrollBarPos=contentLocalPosition;
		if(isPaging){
			updatePagingSnapPoints();
		}
	}
	
	void updateContentPositionBound(){
		// Raising content to the frame size keeps the range non-negative: frame x 0, width 100 and
		// content 300 give content x from -200 to 0.
		_contentSize.x=Mathf.Max(contentSize.x,_frame.width);
		_contentSize.y=Mathf.Max(contentSize.y,_frame.height);
		Vector2 maxScrollings=new Vector2(_contentSize.x-_frame.width,_contentSize.y-_frame.height);
		contentPositionBound=new Rect(_frame.x-maxScrollings.x,_frame.y-maxScrollings.y,maxScrollings.x,maxScrollings.y);
	}
	
	void updatePagingSnapPoints(){
		// We assume the snapping point is always at the start point of a page, which allows for seamless scrolling
		snapPoints=new List<Vector3>();
		// Pages are whole frames that fit: content 350 over frame 100 gives 3, snapping at x 0,
		// -100 and -200.
		int xPages=(int)Mathf.Floor(contentSize.x/frame.width);
		int yPages=(int)Mathf.Floor(contentSize.y/frame.height);
		// increase number to decrease snapping point
		for(int i=0;i<xPages;i++){
			for(int j=0;j<yPages;j++){
				snapPoints.Add(new Vector3(-i*frame.width,-j*frame.height,0));
			}
		}
		// Both thresholds become the larger frame side, replacing any set before.
		float maxThreshold=Mathf.Max(frame.width,frame.height);
		snapDistantThreshold=maxThreshold;
		snapSpeedThreshold=maxThreshold;
	}
	
	#region Content Movement
	public Vector3 boundScrollBarPos(Vector3 pos){
		pos.x=Mathf.Clamp(pos.x,contentPositionBound.xMin,contentPositionBound.xMax);
		pos.y=Mathf.Clamp(pos.y,contentPositionBound.yMin,contentPositionBound.yMax);
		return pos;
	}
	
	public int getScrollState(){
		return scrollState;
	}
	
	Vector3 smoothSpeed;
	Vector3 targetScrollBarPos;
	float previousSpeed;
	bool reachMinSpeed;
	void updateScrollBarPos(){
		Vector3 previousContentPosition=contentLocalPosition;
		switch(scrollState){
		case ScrollState_Animate:
			updateAnimation();
			break;
		case ScrollState_Slide:
			updateSlide();
			break;
		case ScrollState_Snap:
			updateSnap();
			break;
		default:
			break;
		}
		if(didScrollBarMove!=null&&contentLocalPosition!=previousContentPosition){
			didScrollBarMove(this);
		}
	}
	
	void stopMoving(){
		scrollState=ScrollState_None;
		if(didScrollBarStopMoving!=null){
			didScrollBarStopMoving(this);
		}
	}
	
#region Pos Transformation
	// external spec: the position related to the board, which is on (0,0) often
	// internal spec: the position related about "where the content will be placed", which is at (frame.x,frame.y) usually(content.x=-content.y=_frame.x)
	// if content moves to (100,200), then internal pos is (100,200), external pos is (100+frame.x,200+frame.y)
	// the internal fuctions need to use this method once the positions passing out to external is (ex: outputs of functions, delegate methods)
	public Vector3 toLocalPos(Vector3 pos){
		return pos-new Vector3(_frame.x,_frame.y,0);
	}
	public Vector3 toTransformPos(Vector3 pos){
		return pos+new Vector3(_frame.x,_frame.y,0);
	}
	
	public Vector3 localContentPos(){
		return (contentLocalPosition-new Vector3(_frame.x,_frame.y,0));
	}
#endregion Pos Transformation

	/// <summary>
	/// pos is relative to the frame corner and clamped. Unanimated, it jumps without
	/// didScrollBarStopMoving; animated to the current spot, it stops and fires it at once.
	/// </summary>
	public void setTargetScrollPosAnimated(Vector3 pos,bool animated){
		scrollState=ScrollState_Animate;
		pos=toTransformPos(pos);
		pos.z=0;
		targetScrollBarPos=boundScrollBarPos(pos);
		smoothSpeed=Vector3.zero;
		bool animating=animated && targetScrollBarPos!=contentLocalPosition;
		if(animating){
			previousSpeed=smoothSpeed.magnitude;
			reachMinSpeed=false;
		}else{
			if(animated){
				stopMoving();
			}else{
				scrollState=ScrollState_None;
			}
			contentLocalPosition=targetScrollBarPos;
		}
	}
	private void updateAnimation(){
		Vector3 newPos=contentLocalPosition;
		// Within one frame's minimum step the content lands on the target: at 0.02 s per frame
		// that is 0.4 × 0.02 = 0.008 units.
		if(Vector3.Distance(newPos,targetScrollBarPos)<animationSpeedMin*Time.deltaTime){
			contentLocalPosition=targetScrollBarPos;
			smoothSpeed=Vector3.zero;
			stopMoving();
		}else{
			if(!reachMinSpeed){
				newPos.x=Mathf.SmoothDamp(newPos.x,targetScrollBarPos.x,ref smoothSpeed.x,smoothTime);
				newPos.y=Mathf.SmoothDamp(newPos.y,targetScrollBarPos.y,ref smoothSpeed.y,smoothTime);
				float newSpeed=smoothSpeed.magnitude;
				// Needs falling speed too, so the slow start of SmoothDamp does not count;
				// afterwards it moves at animationSpeedMin along the last damp direction.
				reachMinSpeed=(newSpeed<previousSpeed && smoothSpeed.magnitude<animationSpeedMin);
				previousSpeed=newSpeed;
			}
			if(reachMinSpeed){
				newPos=contentLocalPosition+smoothSpeed.normalized*animationSpeedMin*Time.deltaTime;
			}
			contentLocalPosition=newPos;
		}
	}
	#endregion Content Movement
	
	
	
	
	#region sliding
	public void scroll(Vector3 movement){
		movement.z=0;
		movement=fixFlip(movement);
		if(!enabled)return;
		// Dragging cancels any animation or snap in progress; onScrollStart fires once per drag,
		// until endScrolling.
		scrollState=ScrollState_Slide;
		if(!isScrolling){
			isScrolling=true;
			if(onScrollStart!=null){
				onScrollStart();
			}
		}
		
		contentLocalPosition=boundScrollBarPos(contentLocalPosition+movement*sensitivity);
	}
	
	bool isScrolling;
	float endScrollTime;
	Vector3 scrollInitSpeed;
	public void endScrolling(Vector3 speed){
		if(!enabled)return;
		speed.z=0;
		speed=fixFlip(speed);
		// Ignored unless a drag is in progress, so a stray release cannot start a glide.
		if(scrollState!=ScrollState_Slide)return;
		isScrolling=false;
		smoothSpeed=scrollInitSpeed=speed;
		endScrollTime=Time.time;
	}
	
	void updateSlide(){
		// Nothing glides while the finger is down; a zero deltaTime would divide by zero below.
		if(isScrolling || Time.deltaTime == 0)return;
		// Release speed falls linearly to 0 over smoothTime: 0.25 s after release it is half.
		float t=(Time.time-endScrollTime)/smoothTime;
		if(t<1){
			smoothSpeed.x=Mathf.Lerp(scrollInitSpeed.x,0,t);
			smoothSpeed.y=Mathf.Lerp(scrollInitSpeed.y,0,t);
			Vector3 oldPos=contentLocalPosition;
			contentLocalPosition+=smoothSpeed*Time.deltaTime;
			contentLocalPosition=boundScrollBarPos(contentLocalPosition);
			// Speed is taken from the clamped move, so hitting a bound drops it to 0 on that axis.
			smoothSpeed=(contentLocalPosition-oldPos)/Time.deltaTime;
			if(!checkSnapping() && smoothSpeed.magnitude==0){
				stopMoving();
			}
		}else{
			stopMoving();
		}
	}
	#endregion sliding
	
	
	#region Snapping
	public float snapDistantThreshold;
	public float snapSpeedThreshold;
	// Paging will be based on page with, use it for page scrollings
	public bool isPaging;
	public List<Vector3> snapPoints=new List<Vector3>();
	
	bool isSnapDamping;
	private Vector3 snappingPoint;
	
	// returns whether the content starts snapping to the nearest snapping point
	bool checkSnapping(){
		if(snapPoints==null || snapPoints.Count==0)return false;
		// Snaps only once slower than snapSpeedThreshold and within snapDistantThreshold of the
		// nearest point.
		if(smoothSpeed.magnitude>snapSpeedThreshold)return false;
		
		Vector3 nearestSPLocalPos=findNearestSnapPoint(contentLocalPosition);
		
		// output passes to animateScrollBarTo must be in transformPos
		snappingPoint=toTransformPos(nearestSPLocalPos);
		
		Vector3 distance=snappingPoint-contentLocalPosition;
		if(distance.magnitude>snapDistantThreshold){
			return false;
		}
		// Fast and heading away on either axis animates back; otherwise it moves straight at the
		// point, at twice snapSpeedThreshold when slow, once it when faster.
		bool isFaster=smoothSpeed.magnitude>snapSpeedThreshold/2f;
		// detect if it is turning around
		isSnapDamping=isFaster && (distance.x*smoothSpeed.x<0 || distance.y*smoothSpeed.y<0);
		if(isSnapDamping){
			setTargetScrollPosAnimated(nearestSPLocalPos,true);
		}else{
			// Here is SLIDING, for the precious value of speed must be saved for continuous movement
			if(!isFaster){
				smoothSpeed=distance.normalized*snapSpeedThreshold*2f;
			}else{
				smoothSpeed=distance.normalized*snapSpeedThreshold;
			}
		}
		
		scrollState=ScrollState_Snap;
		
		if(onScrollBarSnappingTo != null){
			onScrollBarSnappingTo(this,snapPoints.IndexOf(nearestSPLocalPos));
		}
		
		return true;
	}
	
	/// <summary>
	/// tarPoint is a content position, the result relative to the frame corner; empty lists give
	/// Vector3.zero, ties the earlier point.
	/// </summary>
	public Vector3 findNearestSnapPoint(Vector3 tarPoint){
		Vector3 nearestSP=Vector3.zero;
		float nearestSPDistance=-1;
		foreach(Vector3 p in snapPoints){
			float dist=Vector3.Distance(toTransformPos(p),tarPoint);
			if(nearestSPDistance<0 || dist<nearestSPDistance){
				nearestSP=p;
				nearestSPDistance=dist;
			}
		}
		return nearestSP;
	}
	
	public int findNearestSnapPointIndex(){
		Vector3 nearestSPLocalPos=findNearestSnapPoint(contentLocalPosition);
		// only check if content is near a snaping point, or less confusing to users
		if(Vector3.Distance(toTransformPos(nearestSPLocalPos),contentLocalPosition)>snapDistantThreshold){
			return -1;
		}
		return snapPoints.IndexOf(nearestSPLocalPos);
	}
	
	void updateSnap(){
		if(isSnapDamping){
			updateAnimation();
		}else{
			// while contentLocalPos is closed enough to the  snappingPointthreshold
			Vector3 distance=snappingPoint-contentLocalPosition;
			// Lands on the point once within one frame's travel at snapSpeedThreshold.
			if(distance.magnitude<snapSpeedThreshold*Time.deltaTime){
				contentLocalPosition=snappingPoint;
				smoothSpeed=Vector3.zero;
				stopMoving();
			}else{
				contentLocalPosition+=smoothSpeed*Time.deltaTime;
			}
		}
	}
	
	#endregion Snapping
	
	#region Utilities
	public Rect getGlobalFrame(){
		return new Rect(transform.position.x+_frame.x,transform.position.y+_frame.y,_frame.width,_frame.height);
	}
	
	// show something
	protected void OnDrawGizmosSelected(){
		Rect f=getGlobalFrame();
		Vector3 center=new Vector3(f.x+f.width/2,f.y+f.height/2,transform.position.z);
		Vector3 size=new Vector3(f.width,f.height,0.01f);
		Gizmos.DrawWireCube(center,size);
	}
	#endregion Utilities
}
