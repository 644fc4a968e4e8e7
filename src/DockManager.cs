/*
 * Keeps named screen rectangles for dock areas and reports whether a point lies in any of them.
 * Adding an existing name replaces its rectangle. Removing an unknown name logs and returns false.
 */
using UnityEngine;
using System.Collections.Generic;

public class DockManager : Singleton<DockManager> 
{
	private Dictionary<string,Rect> mDockAreaDic = new Dictionary<string, Rect>();

	public bool AddDockArea( string dockName, Rect rect )
	{
		if( mDockAreaDic.ContainsKey( dockName ) )
		{	
			CommonTools.Log( dockName + " is already exists.");
			mDockAreaDic.Remove(dockName);
		}

		mDockAreaDic.Add( dockName, rect );

		return true;
	}

	public bool RemoveDockArea( string dockName )
	{
		if( false == mDockAreaDic.ContainsKey( dockName ) )
		{	
			CommonTools.Log( dockName + " is not exists.");
			return false;
		}
		
		mDockAreaDic.Remove( dockName );

		return true;
	}

	public void ClearDockArea()
	{
		mDockAreaDic.Clear();
	}

	public bool Contains( Vector2 position )
	{
		// Tests a copy of the values and returns true on the first hit.
		List<Rect> dockAreaList = new List<Rect> ( mDockAreaDic.Values );

		foreach( Rect rect in dockAreaList )
		{
			if( rect.Contains( position ) )
			{
				return true;
			}
		}
		return false;
	}
}
