/*
 * Static facade that forwards both call forms unchanged to NetInterface.CallAPI, one routing the
 * result by method name and the other by delegate.
 */
using UnityEngine;

public class NetAPI
{
	public static void Call( string url, WWWForm form, GameObject callback, string methodName = "OnNetResult" )
	{
		NetInterface.CallAPI( url, form, callback, methodName );
	}
	
	public static void Call( string url, WWWForm form, GameObject client, NetInterface.Dispatcher dispatcher )
	{
		NetInterface.CallAPI( url, form, client, dispatcher );
	}
}
