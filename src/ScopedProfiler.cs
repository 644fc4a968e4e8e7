/*
 * Disposable named scope for using blocks; its constructor and Dispose do nothing.
 */
using System;
using UnityEngine;

public class ScopedProfiler : System.IDisposable
{
	public ScopedProfiler(string name) {}
	public void Dispose() {}
}
