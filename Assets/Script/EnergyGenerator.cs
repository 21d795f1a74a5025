/*
 * Tracks a refilling energy pool of up to 100 points that gains one point per 100 seconds of
 * wall-clock time. update converts elapsed ticks into whole points and keeps the leftover part of
 * a period. useEnergy spends points and restarts the timer when spending from full. The energy
 * setter fires onChange only on a real change.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public class EnergyGenerator {
	/// <summary>
	/// Measured in DateTime ticks of 100 ns, so 1,000,000,000 ticks is 100 seconds per point.
	/// </summary>
	public const long energyGeneratingRate = 1000000000l;
	public const int energyMax = 100;

	public delegate void OnEnergyChange();
	[XmlIgnore]
	public OnEnergyChange onChange = null;

	public static EnergyGenerator createEnergyGenerator() {
		EnergyGenerator generator = new EnergyGenerator();

		generator.refill();

		return generator;
	}
	
	public int _energy = 0;
	public long _lastGeneratingTime;


	protected int energy {
		get { return _energy; }
		set {
			if( _energy == value ) {
				return;
			}
				
			_energy = value;
			if( onChange != null ) onChange();
		}
	}
	protected long lastGeneratingTime {
		get { return _lastGeneratingTime; }
		set { _lastGeneratingTime = value; }
	}

	public int getEnergy() {
		return energy;
	}
	public int timeSecondLeft() {
		if( energy == energyMax ) {
			return 0;
		}
		long now = DateTime.Now.Ticks;

		// Seconds until the next point. For example, 30 s after lastGeneratingTime this gives (1e9
		// - 3e8) / 1e7 = 70.
		return (int)Mathf.Clamp( (float)((energyGeneratingRate - now + lastGeneratingTime)/TimeSpan.TicksPerSecond ), 0f, 1000000000f );
	}

	public void update() {
		if( energy == energyMax ) {
			return;
		}
		long now = DateTime.Now.Ticks;
		long delta = now - lastGeneratingTime;
		// The clock went backwards. The timer restarts at now, and onChange is called directly
		// because energy itself does not change.
		if( delta < 0 ) {
			FlurryController.LogEvent( "Backward time checked" );
			delta = 0;
			lastGeneratingTime = now;
			if( onChange != null ) onChange();
		}

		int intDelta = (int)(delta / energyGeneratingRate);

		if( intDelta > 0 ) {
			int newEnergy = (int)(energy + delta / energyGeneratingRate);
			newEnergy = Mathf.Clamp( newEnergy, 0, energyMax );
			
			// Keeps the unused part of the period. For example, delta = 250 s adds 2 points and
			// sets the time to now minus 50 s, so the next point arrives 50 s later.
			lastGeneratingTime = now - delta % energyGeneratingRate;
			
			energy = newEnergy;
		}
	}
	public bool useEnergy(int amount) {
		if( energy < amount ) {
			return false;
		}
		
		// update does nothing while full, so the timer is stale; the first spend from full starts
		// the period now.
		if( energy == energyMax ) {
			lastGeneratingTime = DateTime.Now.Ticks;
		}
		energy -= amount;

		return true;
	}
	public void refill() {
		energy = energyMax;
	}

}
