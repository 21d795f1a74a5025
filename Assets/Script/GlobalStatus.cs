/*
 * Lazily loads the one account-wide record holding premium cash, audio switches and per-career
 * locks, and applies the audio switches when it loads. Loading tries the primary save first, then
 * an encrypted backup, which is copied back into the primary save when found. If neither exists,
 * it builds defaults. Changes are written only when save or Save is called.
 */
using System.Collections.Generic;
using UnityEngine;


public class GlobalStatus {
	static GlobalStatus _sharedInstance;

	public int latestSaveIndex = -1;

	public int cash;
	public bool isMusicEnabled = false;
	public bool isSFXEnabled = false;
	
	public List<bool> careerLocks;

	public static GlobalStatus sharedInstance { get {
		if( _sharedInstance == null ) {
			_sharedInstance = SaveVersionController.LoadObject<GlobalStatus>( "GlobalStatus" );
			// It should be there

			
			if( _sharedInstance == null ) {
				// Backup: shared encrypted data
				_sharedInstance = EncryptedData.LoadObject<GlobalStatus>( "GlobalStatus" );
				
				if( _sharedInstance != null ) {
					SaveVersionController.SaveObject( "GlobalStatus", _sharedInstance );
				}
			}
			
			if( _sharedInstance == null ) {
				// no record found
				_sharedInstance = new GlobalStatus();
				_sharedInstance.cash = 0;
				_sharedInstance.isMusicEnabled = true;
				_sharedInstance.isSFXEnabled = true;
				_sharedInstance.careerLocks = new List<bool>();
				// One lock per entry of Player.careerIndexes, in the same order. Only the first
				// career starts unlocked.
				for( int i = 0 ; i < Player.careerIndexes.Count ; i++ ) {
					if( i == 0 ) {
						_sharedInstance.careerLocks.Add(false);
					} else {
						_sharedInstance.careerLocks.Add(true);
					}
				}
			}

			// Runs on every first load, whichever source supplied the record, so stored audio
			// choices take effect right away.
			Utility.setMusicEnabled( _sharedInstance.isMusicEnabled );
			Utility.setSFXEnabled( _sharedInstance.isSFXEnabled );
		}
		
		return _sharedInstance;
	} }
	
	public void save() {
		SaveVersionController.SaveObject( "GlobalStatus", this );
	}
	public static void Save() {
		sharedInstance.save();
	}

	/// <summary>
	/// Applies the choice immediately but does not persist it; save must be called for it to
	/// survive a restart.
	/// </summary>
	public void setMusicEnabled(bool isEnable) {
		isMusicEnabled = isEnable;
		Utility.setMusicEnabled( isEnable );
	}

	public void setSFXEnabled(bool isEnable) {
		isSFXEnabled = isEnable;
		Utility.setSFXEnabled( isEnable );
	}

	/// <summary>
	/// A career missing from careerIndexes gives index -1, and the list indexer then throws.
	/// </summary>
	public static bool isCareerLocked(CareerIndex career) {
		return sharedInstance.careerLocks[Player.careerIndexes.IndexOf(career)];
	}

}
