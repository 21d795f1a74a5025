/*
 * Expands each configured witch set into alternating fake and real waves. A fake wave spawns
 * fakeEnemyCount enemies from one random pointer, and the following real wave spawns one enemy
 * from a pointer that differs when more than one exists. generateAnEnemy copies the current wave's
 * isFake flag onto each witch. After a real witch appears, generation pauses until an enemy is
 * dismissed, and isPausedByWitchEnemySet ensures only that pause is resumed here.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class WitchBossEnemyGenerator : SimpleEnemyGenerator {
	public class WBESet: SimpleEnemyGenerator.EnemySet{
		public List<PropertyComponentPointer> pointers;
		public bool isFake ;		
		/// <summary>
		/// By default a fake wave holds 8 enemies.
		/// </summary>
		public int fakeEnemyCount = 8;
	}
	
	public class WitchBossEnemyGeneratorProperty : SimpleEnemyGeneratorProperty{
		public List<WBESet> wbeSets;
		
		/// <summary>
		/// The list is built on the first call and then reused while it is non-empty, so the random
		/// pointer picks are made only once.
		/// </summary>
		public override List<SimpleEnemyGenerator.EnemySet> getEnemySets(){
			if(enemySets == null || enemySets.Count == 0){
				enemySets = new List<SimpleEnemyGenerator.EnemySet>();
				foreach(WBESet set in wbeSets){
					// Each repeat adds one fake wave and then one real wave. For example,
					// repeatCount 2 gives fake, real, fake, real.
					for(int i = 0 ;i<set.repeatCount; i++){
					
						int fakePointerIndex = UnityEngine.Random.Range(0, set.pointers.Count);
						enemySets.Add(new WBESet{
						              	isFake = true,
						              	repeatCount = 1,
						              	enemyCount= set.fakeEnemyCount,
						             	spawns = new List<SimpleEnemyGenerator.EnemySpawn>{
						            		new SimpleEnemyGenerator.EnemySpawn{propability=1, pointer= set.pointers[fakePointerIndex]},
						            	}
						});
						
						int realPointerIndex = -1;
						do{
							realPointerIndex = UnityEngine.Random.Range(0, set.pointers.Count);
						}while(realPointerIndex==fakePointerIndex && set.pointers.Count > 1);
						
						enemySets.Add(new WBESet{
							repeatCount = 1,
							enemyCount= 1,
							spawns = new List<SimpleEnemyGenerator.EnemySpawn>{
								new SimpleEnemyGenerator.EnemySpawn{propability=1, pointer= set.pointers[realPointerIndex]},
							}
						});
						
					}
					// The pause goes on the last wave added, which is the real wave of the final
					// repeat.
					if(set.autoPauseAfterSet){
						enemySets[enemySets.Count-1].autoPauseAfterSet =true;
					}
				}
			}
			return enemySets;
		}
	}
	
	WitchBossEnemyGeneratorProperty property{
		get{ return (WitchBossEnemyGeneratorProperty)_property; }
	}
	
	public override Type getPropertyType(){
		return typeof(WitchBossEnemyGeneratorProperty);
	}
	
	public override void onInit(){
		base.onInit();
		// fakeWitches is static and shared, so entries collected before this init are dropped.
		WitchEnemy.fakeWitches.Clear();
	}
	
	protected bool isPausedByWitchEnemySet = false;
	
	protected override Enemy generateAnEnemy(){
		Enemy enemy = base.generateAnEnemy();
		
		// Only witches get the flag. The cast to WBESet relies on currentSet coming from the
		// expanded list above.
		if(typeof(WitchEnemy).IsAssignableFrom(enemy.GetType())){
			WitchEnemy witchEnemy = (WitchEnemy)enemy;
			WBESet set = (WBESet)currentSet;
			witchEnemy.isFake = set.isFake;
			
		}
		
		return enemy;
	}
	
	protected override void didGenerateEnemy(Enemy enemy){
		base.didGenerateEnemy(enemy);
		isPausedByWitchEnemySet = false;
		
		if(isGenerating){
			// A real witch halts generation, and the flag records that this generator caused the
			// pause.
			WitchEnemy witchEnemy = (WitchEnemy)enemy;
			if(!witchEnemy.isFake){
				setIsGenerating(false);
				isPausedByWitchEnemySet = true;
			}
		}
	}
	
	protected override void didEnemyDismissed(int index, Enemy enemy){
		base.didEnemyDismissed(index, enemy);
		
		// Any dismissal resumes generation, but only when the pause came from a real witch.
		if(isPausedByWitchEnemySet){
			isPausedByWitchEnemySet = false;
			setIsGenerating(true);
		}
	}
	
}
