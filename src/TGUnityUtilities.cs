/*
 * Random integer helper; RandomNumber returns a value from min to max, with both ends included.
 */
using UnityEngine;
using System;

public class TGUnityUtilities : MonoBehaviour {

	public static int RandomNumber(int min, int max)
	{
		int number = min;
		while(true) 
		{
            number = UnityEngine.Random.Range(min, max + 1);

			if (number <= max)
				break;
		}
		
		return number;
	}
}
