/*
 * Hands out reusable objects and calls the supplied factory delegate when the pool runs empty.
 * getObject takes the first entry, addObject returns an object to the pool, and getAllObjects
 * moves every pooled object into a new list.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPool<T> {
	
	public delegate T ObjectRequiredByPool(ObjectPool<T> pool);
	public ObjectRequiredByPool objectRequiredByPool;
	
	public List<T> pool=new List<T>();
	
	private float enlargeCount=0;
	
	public ObjectPool(ObjectRequiredByPool objectRequiredByPool,int initCount){
		this.objectRequiredByPool=objectRequiredByPool;
		// Fills the pool with initCount objects; a count of zero or less creates none.
		for(int i=0;i<initCount;i++){
			requireObject();
		}
	}
	
	private void requireObject(){
		T o=objectRequiredByPool(this);
		pool.Add(o);
	}
	
	public T getObject(){
		if(pool.Count==0){
			requireObject();
			// Counts how many times getObject had to create a new object.
			enlargeCount++;
		}
		T o=pool[0];
		pool.Remove(o);
		return o;
	}
	public void addObject(T tarObject){
		pool.Add(tarObject);
	}
	
	public List<T> getAllObjects(){
		List<T> returnList=new List<T>(pool);
		pool.Clear();
		return returnList;
	}
	
}
