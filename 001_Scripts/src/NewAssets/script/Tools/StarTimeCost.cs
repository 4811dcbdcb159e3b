/*
 * Logs a label, the real time since startup, and the seconds since the previous Sample call,
 * counted from zero on the first call.
 */
using UnityEngine;

public class StarTimeCost 
{	
    static float mLastSampleTime = 0;

    public static void Sample(string mark)
	{
		Debug.Log("name : (" + mark +")   T : " +Time.realtimeSinceStartup +  "  S : " + (Time.realtimeSinceStartup - mLastSampleTime));
	    mLastSampleTime = Time.realtimeSinceStartup;
	}
}
