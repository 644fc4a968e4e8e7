/*
 * Converts between server and client times by adding, or subtracting, the local UTC offset plus
 * the server offset, both in minutes. Until ServerTimezoneOffset is set, both methods return their
 * input unchanged.
 */
using System;
using UnityEngine;

public class TimeTool 
{
	static int 		serverTimezoneOffset;
	static bool 	loadedServerTimezone;
	
	public static int ServerTimezoneOffset { set{ loadedServerTimezone = true;
		    									  serverTimezoneOffset = value;} }

	public static DateTime ToClientTime( DateTime serverTime )
	{
		if( loadedServerTimezone == false ) return serverTime;
		double localTimezone = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalMinutes;
		// For example, a local offset of 540 and a server offset of -540 add 0 minutes;
		// ToServerTime subtracts the same sum, so the two calls reverse each other.
		return serverTime.AddMinutes( localTimezone + serverTimezoneOffset );
	}

	public static DateTime ToServerTime( DateTime clientTime )
	{
		if( loadedServerTimezone == false ) return clientTime;
		double localTimezone = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalMinutes;
		return clientTime.AddMinutes( - (localTimezone + serverTimezoneOffset) );
	}
}
