/*
 * Removes the obstacles of the chosen difficulty at scene start. Globals.selectedRaceDifficulty 0,
 * 1 or 2 picks the array; any other value removes nothing. The component then destroys itself.
 */
using UnityEngine;

public class ObstaclesRemover : MonoBehaviour
{
	public GameObject[] easyObstacles;
	public GameObject[] mediumObstacles;
	public GameObject[] hardObstacles;
	
	void Start ()
	{		
		switch( Globals.selectedRaceDifficulty )
		{
			case 0: // easy
				RemoveObstacles( easyObstacles );
				break;
			
			case 1: // medium
				RemoveObstacles( mediumObstacles );
				break;
			
			case 2: // hard
				RemoveObstacles( hardObstacles );
				break;
		}
		
		Destroy(this);
	}
	
	void RemoveObstacles( GameObject[] obstacles )
	{
		for( int i=0; i<obstacles.Length; i++ )
			Destroy( obstacles[i] );
	}
}
