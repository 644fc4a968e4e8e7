/*
 * Delegate and metadata types used by LitJson importers, wrapper factories and member reflection.
 */
using System;
using System.Reflection;
using LitJson;

internal delegate object ImporterFunc(object input);

public delegate TValue ImporterFunc<TJson, TValue>(TJson input);

public delegate IJsonWrapper WrapperFactory();

internal struct PropertyMetadata
{
	public MemberInfo Info;
	public bool IsField;
	public Type Type;
}
