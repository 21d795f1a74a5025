/*
 * Animates a character's stacked sprites on a stage. Entry i of sprites plays entry i of
 * animationDefsList, and each entry holds one definition per state. The character waits for its
 * own stage to start and then listens for that stage's attacker. Each attack switches to the
 * attack state, and Update returns it to idle once durations[State_Attack] seconds have passed.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageCharacter:MonoBehaviour {
    public Stage stage;
	
	public List<tk2dSprite> sprites;
	
	public static int SpriteIndex_Char = 0;
	public static int SpriteIndex_Weapon = 1;
	public static int SpriteIndex_Armor = 3;
	
	public static int State_Idle = 0;
	public static int State_Attack = 1;
	
	/// <summary>
	/// Indexed by state; idle's 0 is never used because idle sets no timer.
	/// </summary>
	public static List<float> durations = new List<float>{0, 0.5f};
	public static float fps = 4;
	/// <summary>
	/// The outer index matches the sprites index, and the inner index is the state. Idle loops
	/// three frames at 0, 0.25 and 0.5 seconds (fps 4), where the last repeats the second sprite;
	/// only the first frame names a sprite collection.
	/// </summary>
	public List<List<SpriteAnimationDef>> animationDefsList = new List<List<SpriteAnimationDef>>{
		new List<SpriteAnimationDef>{
			new SpriteAnimationDef{isLoop=true, frames=new List<SpriteAnimationFrame>{
				new SpriteAnimationFrame{spriteCollectionName="KaedenSpriteCollection", spriteName="GCA_Char1_a1"},
				new SpriteAnimationFrame{time=1f/fps, spriteName="GCA_Char1_a2"},
				new SpriteAnimationFrame{time=2f/fps, spriteName="GCA_Char1_a2"}
			}},
			new SpriteAnimationDef{frames=new List<SpriteAnimationFrame>{
				new SpriteAnimationFrame{spriteName="GCA_Char1_a3"}
			}}
		},
		new List<SpriteAnimationDef>{
			new SpriteAnimationDef{isLoop=true, frames=new List<SpriteAnimationFrame>{
				new SpriteAnimationFrame{spriteCollectionName="GameUnitSpriteCollection", spriteName="GCA_item_a1_1"},
				new SpriteAnimationFrame{time=1f/fps, spriteName="GCA_item_a1_2"},
				new SpriteAnimationFrame{time=2f/fps, spriteName="GCA_item_a1_2"}
			}},
			new SpriteAnimationDef{frames=new List<SpriteAnimationFrame>{
				new SpriteAnimationFrame{spriteName="GCA_item_a1_3"}
			}}
		},
		new List<SpriteAnimationDef>{
			new SpriteAnimationDef{isLoop=true, frames=new List<SpriteAnimationFrame>{
				new SpriteAnimationFrame{spriteCollectionName="GameUnitSpriteCollection", spriteName="GCA_item_b1_1"},
				new SpriteAnimationFrame{time=1f/fps, spriteName="GCA_item_b1_2"},
				new SpriteAnimationFrame{time=2f/fps, spriteName="GCA_item_b1_2"}
			}},
			new SpriteAnimationDef{frames=new List<SpriteAnimationFrame>{
				new SpriteAnimationFrame{spriteName="GCA_item_b1_3"}
			}}
		}
	};
	
	float animationDurationLeft;
	
	/// <summary>
	/// Starting at -1 keeps the first setState(State_Idle) from being skipped by the equal-state
	/// check.
	/// </summary>
	int state = -1;
	
	protected void Start(){
		Stage.onStageStart += onStageStart;
	}
	
	protected void onStageStart(Stage sender){
		// onStageStart is static and fires for every stage, so the others are ignored.
		if(sender != stage){return;}
		
		stage.attacker.onAttackerAttack += onAttackerAttack;
		
		setState(State_Idle);
	}
	
	protected void Update(){
		if(animationDurationLeft > 0f){
			animationDurationLeft -= Time.deltaTime;
			if(animationDurationLeft <= 0f){
				animationDurationLeft = 0f;
				setState(State_Idle);
			}
		}
	}
	
	protected void OnDestroy(){
		Stage.onStageStart -= onStageStart;
		if(stage.attacker != null){stage.attacker.onAttackerAttack -= onAttackerAttack;}
	}
	
	public void setState(int tarState){
		// An attack during an attack returns here, so the timer is not restarted.
		if(state == tarState){return;}
		state = tarState;
		
		// sprites must not have more entries than animationDefsList's three.
		for(int i = 0; i < sprites.Count; i++){
			SpriteAnimationPlayer.create(sprites[i], animationDefsList[i][state]);
		}
		
		if(state != State_Idle){
			animationDurationLeft = durations[state];
		}
	}
	
	protected void onAttackerAttack(Attacker attacker){
		setState(State_Attack);
	}
}
