/*
 * Queues HTTP requests and runs them one at a time on a single hidden component. StaticInit
 * creates that component, and CallAPI wraps a URL, an optional form and a receiver into a
 * NetInterfaceRequest and enqueues it. NetInterfaceComponent.Run works through the queue in one
 * coroutine and retries failed requests. Each WWW result goes either to a delegate or, through
 * SendMessage, to a named method on the callback object, and is then disposed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public struct NetInterfaceRequest
{
	public string url;
	public WWWForm form;
	public GameObject callback;
	public string methodName;
	public NetInterface.Dispatcher dispatcher;
	
	/// <summary>
	/// Returned when the queue is empty, so Dequeue's out parameter is always assigned.
	/// </summary>
	public static NetInterfaceRequest empty
	{
		get
		{
			return new NetInterfaceRequest
			{
				url = string.Empty,
				form = null,
				callback = null,
				methodName = string.Empty,
				dispatcher = null,
			};
		}
	}
}

public class NetInterfaceComponent : MonoBehaviour
{
	/// <summary>
	/// True while Run is active, which keeps Enqueue from starting a second coroutine, so requests
	/// are processed strictly in queue order.
	/// </summary>
	bool busy;
	public Queue<NetInterfaceRequest> queue = new Queue<NetInterfaceRequest>();

	// 일시 실패시 재시도 하는 최대 횟수
	public static int maxRetries = 5;
	
	public void Enqueue(NetInterfaceRequest request)
	{
		queue.Enqueue(request);
		
		if (!busy)
		{
			StartCoroutine(Run());
		}
	}
	
	public bool Dequeue(out NetInterfaceRequest request)
	{
		if (queue.Count == 0)
		{
			request = NetInterfaceRequest.empty;
			return false;
		}
		
		request = queue.Dequeue();
		return true;
	}
	
	System.Collections.IEnumerator Run()
	{
		busy = true;
		while (true)
		{
			NetInterfaceRequest request = NetInterfaceRequest.empty;
			if (!Dequeue(out request))
			{
				busy = false;
				break;
			}
			
			WWW www = null;
			bool succeeded = false;
			// With maxRetries at 5, up to five attempts are made. Failed WWWs from the first four
			// attempts are disposed, and the fifth is kept for the receiver.
			for (int i = 0; i < maxRetries; ++i)
			{
				if (request.form != null)
				{
                    www = new WWW(request.url, request.form);
				}
				else
				{
					www = new WWW(request.url);
				}
				
				yield return www;
				
				if (www.error != null)
				{
					if (i < maxRetries - 1)
					{
						www.Dispose();
						www = null;
					}
				}
				else
				{
					succeeded = true;
					break;
				}
			}
			
			if (www != null)
			{
				if (!succeeded)
				{
					// After every attempt fails the last www is kept, logged and still handed on.
					Debug.LogError( string.Format( "{1}  is failed! ({0})", www.url, www.error ) );
				}
				
				// A delegate takes priority over a method name, but it is invoked only when the
				// callback object is also non-null. The method route needs both an object and a
				// non-empty name, and a missing receiver method is ignored.
				if (request.dispatcher != null)
				{
					if ( request.callback != null )
					{
						request.dispatcher( www );
					}
				}
				else if ( request.callback != null && request.methodName != string.Empty )
				{
					request.callback.SendMessage(request.methodName, www, SendMessageOptions.DontRequireReceiver);
				}
			}
			
			// The WWW is disposed as soon as the callback returns, so receivers must read its data
			// synchronously.
			if (www != null)
			{
				www.Dispose();
			}
		}
	}
}

public class NetInterface
{
	public delegate void Dispatcher( WWW www );
	
	/// <summary>
	/// Both fields are set by StaticInit. CallAPI uses the component directly, so StaticInit must
	/// run before any call.
	/// </summary>
	static GameObject			netInterface;
	static NetInterfaceComponent	netInterfaceComponent;
	
	/// <summary>
	/// call from client app.
	/// WARNING! : WWWForm type must be POST or OPTION.
	/// </summary>
	/// <param name="url">URL.</param>
	/// <param name="form"> If type is POST or OPTION. It is WWWForm. elsewise it is null.</param>
	/// <param name="callback">Object that receives the result.</param>
	/// <param name="methodName">Method name.</param>
	public static void CallAPI( string url, WWWForm form, GameObject callback, string methodName = "OnNetResult" )
	{
		NetInterfaceRequest request = new NetInterfaceRequest();
		
		request.url			= url;
		request.form		= form;
		request.callback	= callback;
		request.methodName	= methodName;
		request.dispatcher	= null;
		
		netInterfaceComponent.Enqueue( request );
	}
	
	public static void CallAPI( string url, WWWForm form, GameObject client, NetInterface.Dispatcher dispatcher )
	{
		NetInterfaceRequest request = new NetInterfaceRequest();
		
		request.url			= url;
		request.form		= form;
		request.callback	= client;
		request.methodName	= string.Empty;
		request.dispatcher	= dispatcher; 
		
		netInterfaceComponent.Enqueue( request );
	}
	
	public static void StaticInit()
	{
		if ( netInterface == null )
		{
			GameObject newGameObject = new GameObject();
			
			newGameObject.transform.name = "NetInterface";
			// Expects a GameObject named DontDestroyOnLoad to exist already; the new object
			// becomes its child.
			newGameObject.transform.parent = GameObject.Find( "DontDestroyOnLoad" ).transform; 
			
			netInterfaceComponent = newGameObject.AddComponent< NetInterfaceComponent >();
			netInterface = newGameObject;
		}
	}
	
	/// <summary>
	/// Clears only the GameObject reference, so the next StaticInit builds a new object and
	/// component.
	/// </summary>
	public static void Reset()
	{
		if ( netInterface != null )
		{
			netInterface = null;
		}
	}
}
