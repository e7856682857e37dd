/*
 * Loads a particle prefab from Resources by type and returns a new instance of it, or null when
 * the prefab cannot be loaded as a GameObject, so callers must check the result.
 */
using UnityEngine;

public class ParticleSystemCreator
{
	public ParticleSystemCreator()
	{
	}
			
	public static GameObject Create( ParticleSystemType particleSystemType )
	{
		GameObject particleSystem = null;
		
		switch( particleSystemType )
		{
		case ParticleSystemType.ShipBackBooster:
			particleSystem = Resources.Load( "Particles/NewBackBooster" ) as GameObject;
			break;
		case ParticleSystemType.ShipFrontBooster:
			particleSystem = Resources.Load( "Particles/NewFrontBooster" ) as GameObject;
			break;
		case ParticleSystemType.ShipSideBoosterLeft:
			particleSystem = Resources.Load( "Particles/NewLeftBooster" ) as GameObject;
			break;
		case ParticleSystemType.ShipSideBoosterRight:
			particleSystem = Resources.Load( "Particles/NewRightBooster" ) as GameObject;
			break;
		case ParticleSystemType.HabitablePlanet:
		case ParticleSystemType.Sun:
		// HabitablePlanet, Sun and any unlisted value all fall through to the same prefab.
		default:
			particleSystem = Resources.Load( "Particles/HabitablePlanets" ) as GameObject;
			break;
		}
		
		// The as-cast yields null for a missing resource or one that is not a GameObject, and
		// nothing is instantiated then.
		if ( particleSystem != null )
		{
			return( GameObject.Instantiate( particleSystem ) as GameObject );
		}
		
		return( null );
	}
}
