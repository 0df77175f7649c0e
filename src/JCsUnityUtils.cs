/*
 * Turns a count of seconds into clock-style text, reads the current UTC time in milliseconds, and
 * reversibly converts a string to hex text by adding a repeating sequence of offsets from
 * privateKey to each character. Encrypt and Decrypt must step through privateKey in the same
 * order, so any change to the offsets or the index reset has to be made in both.
 */
using System;
using UnityEngine;

public class JCsUnityUtils
{
    public static System.Char[] privateKey = {'\u0001', '\u0002', '\u0003', '\u0004', '\u0005', '\u0006', '\u0007', '\u0008', '\u0009', '\u000A', '\u000B', '\u000C', '\u000D'};

	/// <summary>
	/// Uses the default overload's setting of always showing minutes, so 45 seconds gives "0:45"
	/// and not "45s".
	/// </summary>
	public static string FormatFloatTime(float time)
	{
		return FormatFloatTime( time, false, true );
	}

	public static string FormatFloatTime(float time, bool alwaysFull, bool alwaysMinutes)
	{
		// Splits off whole hours, then whole minutes, and truncates the fractional seconds; for
		// example, 3725.7 gives 1 hour, 2 minutes and 5 seconds, which formats as "1:02:05".
		int hours = (int) ( time / 3600.0f );
		time -= hours * 3600.0f;
		int minutes = (int) ( time / 60.0f );
		time -= minutes * 60.0f;
		int seconds = (int) time;

		if( alwaysFull || hours > 0 )
			return string.Format( "{0}:{1}:{2}", hours.ToString( "0" ), minutes.ToString( "00" ), seconds.ToString( "00" ) );
		else if( alwaysMinutes || ( hours == 0 && minutes > 0 ) )
			return string.Format( "{0}:{1}", minutes.ToString( "0" ), seconds.ToString( "00" ) );
		else
			return string.Format( "{0}s", seconds.ToString( "0" ) );
	}

	public static double GetCurrentMS()
	{
		// Counts milliseconds from DateTime's zero point, so only differences between two calls
		// are meaningful.
		return new System.TimeSpan( System.DateTime.UtcNow.Ticks ).TotalMilliseconds;
	}


	public static string Encrypt(string data)
	{
		string retVal;
		string result = "";

        int a = 0;

		while(data.Length > 0)
		{
			char get;
			get = data[0];

            get = (char) (get + privateKey[a++]);
            if (a >= privateKey.Length-1)
                a = 0;

            // Each shifted character is written as at least two uppercase hex digits, which
            // Decrypt reads back two at a time.
            retVal=  Convert.ToUInt32(get).ToString("X2");
			data = data.Substring(1 , data.Length - 1);
			result += retVal;
		}

		return result;
	}


	public static string Decrypt(string data)
	{
		string retVal="";
		string result="";

        int a = 0;
		 
		while(data.Length > 0)
		{
			char get;
			// Parses the next two hex digits and subtracts the same key offset that Encrypt added
			// at this position.
			get = Convert.ToChar(Convert.ToUInt32(data.Substring(0, 2), 16));

            get = (char) (get - privateKey[a++]);
            if (a >= privateKey.Length - 1)
                a = 0;

            retVal = get.ToString();
			data= data.Substring(2 , data.Length - 2);
			result+=retVal;
		}
		return result;
	}
}
