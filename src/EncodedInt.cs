/*
 * Stores an int as its value XOR a key drawn from a shared Random each time one is constructed;
 * reading XORs again, so 5 with key 3 is stored as 6.
 */
using System;
using UnityEngine;

/// 값 변조로 부터 해킹 방지
public struct EncodedInt
{
	private int value;
	private int key;
	
	public EncodedInt( int aValue )
	{
		value = 0;
		key = 0;
		_set( aValue );
	}
	
	private static System.Random _random = new System.Random();
	public int get(){ return _get(); }
	private void _set( int aValue )
	{
		key = _random.Next();
		value = aValue ^ key;
	}
	
	private int _get()
	{
		return value ^ key;
	}
	
	public static implicit operator int( EncodedInt encodedInt )
	{
		return encodedInt.get();
	}
	public static implicit operator EncodedInt( int aValue )
	{
		return new EncodedInt( aValue );
	}
}
