/*
 * Shared helpers for smoothing values toward a target each frame, angle arithmetic, picking a
 * bounded random index, a per-type MonoBehaviour singleton, and building clock strings, numbered
 * names and station labels. Only the singleton keeps state, in statics of each closed generic
 * type.
 */
using UnityEngine;
using System.Collections.Generic;

public static class MathUtil
{
	public static float DeltExpGainF( float _x, float _target, float _gain, float _time_step )
	{
		// Gain should be negative: gain -10 and step 0.1 give 1 - e^-1 ≈ 0.63 of the gap closed; a
		// positive gain makes the fraction negative, which Lerp clamps to 0, so _x comes back
		// unchanged.
		float exp_part = 1.0f - Mathf.Exp( _gain * _time_step );
		float result = Mathf.Lerp( _x, _target, exp_part );
		return result;
	}

	public static Vector3 DeltExpGainV3( Vector3 _x, Vector3 _target, float _gain, float _time_step )
	{
		float exp_part = 1.0f - Mathf.Exp( _gain * _time_step );
		Vector3 result = Vector3.Lerp( _x, _target, exp_part );
		return result;
	}

	public static float DeltLinearF( float _x, float _target, float _speed, float _time_step )
	{
		// get scaled delta
		float scaled_delta = _speed * _time_step;

		// linear :D
		float delta = _target - _x;
		float sign = Mathf.Sign( delta );
		float dist = delta * sign;
		// Capping the step at the remaining distance stops overshoot: x 0, target 5, speed 2, step
		// 1 gives 2; from x 4 it gives 5, not 6.
		float limit = Mathf.Min( scaled_delta, dist );
		float result = _x + ( sign * limit );

		return result;
	}

	public static float BiasCosine( float _t )
	{
		// calculate the cos part
		float cos_value = Mathf.Cos( _t * Mathf.PI );

		// remap it to 0 .. 1 and invert it
		float result = 1.0f - ( ( cos_value * 0.5f ) + 0.5f );

		// Eases in and out: t 0, 0.5 and 1 give 0, 0.5 and 1.
		return result;
	}

	public static float WrapAngle( float _angle )
	{
		// Maps any angle to its equivalent in [-180, 180], so 270 becomes -90.
		return Mathf.DeltaAngle( 0.0f, _angle );
	}

	public static float SubAngle( float _angle, float _delta )
	{
		float result = WrapAngle( _angle - _delta );
		return result;
	}

	public static float AddAngle( float _angle, float _delta )
	{
		float result = WrapAngle( _angle + _delta );
		return result;
	}


}

public static class RandomUtil
{
	public static int RandomInt( int _count )
	{
		float random = Random.value; 			  // [ 0 .. 1 ]
		float scaled = random * _count; // [ 0 .. Count ]
		int rounded = ( int ) scaled;			  // [ 0 .. Count )

		// protect against edge case where random == 1.0f
		rounded = Mathf.Min( rounded, _count - 1 );

		return rounded;
	}
}

public class Singleton< T > : MonoBehaviour where T : MonoBehaviour {

	private static object _lock = new object();
	private static T _instance;
	private static bool applicationIsQuitting = false;

	public static T GetInstance() 
	{
		if( !Application.isPlaying )
		{
			Debug.Log( "Attempt to access Singleton outside of play mode" );
			return null;
		}

		if ( applicationIsQuitting ) 
		{
          return null;
        }
        
         // Lookup order is an existing T in the scene, then an object tagged Singleton, then a new
         // tagged object kept across scene loads, with T added to it.
         lock(_lock) {
				if (_instance == null) {
					_instance = (T) FindObjectOfType(typeof(T));
					if (_instance == null) {
						GameObject newSingleton = GameObject.FindGameObjectWithTag("Singleton");
						if (newSingleton == null) {
							newSingleton = new GameObject();
							newSingleton.tag = "Singleton";
							newSingleton.name = "Singleton";
							DontDestroyOnLoad(newSingleton);
						}
							
						_instance = newSingleton.AddComponent<T>();
					}
				}
							
				return _instance;
			}
     }
     
     public void OnDestroy() {
         // After any T is destroyed, GetInstance for that T returns null from then on instead of
         // creating a new object.
         applicationIsQuitting = true;
     }
}

public static class StringUtil
{
	public static string GetTimeString( float _seconds )
	{
		// Rounds up, so 3661.2 becomes 3662 and formats as 01:01:02; hours appear only when
		// nonzero, so 59 gives 00:59.
		int total_seconds = Mathf.CeilToInt( _seconds );
		int seconds = total_seconds % 60;

		int total_minutes = total_seconds / 60;
		
		int total_hours = total_minutes / 60;
		int minutes = total_minutes % 60;

		string result = string.Empty;
		if( total_hours > 0 )
		{
			result += total_hours.ToString( "D2" ) + ":";
		}

		result += minutes.ToString( "D2" ) + ":";
		result += seconds.ToString( "D2" );

		return result;
	}

	public static string IncrementStringSuffix( string _input )
	{
		//excracts trailing digits
		List< int > digits = new List< int >();

		int length = _input.Length;
		for( int i = length - 1; i >= 0; i-- )
		{
			char c = _input[ i ];
			if( char.IsDigit( c ) )
			{
				int digit = c - '0';
				digits.Add( digit );
			}
			else
			{
				break;
			}
		}

		//reconstructs number
		int total = 0;
		int count = digits.Count;
		for( int i = count - 1; i >= 0; i-- )
		{
			total *= 10;
			total += digits[ i ];
		}
		++total;

		//builds the new string with suffix
		string incremented_string = _input.Substring( 0, length - count) + total.ToString();
		return incremented_string;
	}

	//UI functions
	public static string GetStationName( Station _station, int _index )
	{
		if( string.IsNullOrEmpty( _station.m_Name ) )
		{
			// Unnamed stations get a 1-based label, so index 0 gives Station 1.
			return "Station " + ( _index + 1 );
		}

		return _station.m_Name;
	}
}
