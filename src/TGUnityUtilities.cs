using System;
using UnityEngine;


public class TGUnityUtilities : MonoBehaviour
{
	public TGUnityUtilities ()
	{
	}
	
	/// <summary>
	/// Returns a random number in the range between min and max inclusive.
	/// </summary>
	/// <returns>The number.</returns>
	/// <param name="min">The minimum</param>
	/// <param name="max">The max.</param>
	public static int RandomNumber(int min, int max)
	{
		int randomiserVal = min;
		while(true)
		{
			// The int overload of Range excludes its upper bound, so max+1 makes max a possible
			// result.
			randomiserVal = UnityEngine.Random.Range(min, max+1);
			if(randomiserVal<=max)
			{
				break;
			}
		}
		
		return randomiserVal;
	}
}
