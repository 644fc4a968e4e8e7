/*
 * Logging facade for battle and skill flow that currently records nothing. Scope and
 * BeginSkillResult return null unless enable is set, and ScopeTag does nothing when it is built or
 * disposed. This lets callers write using(BattleLogger.Scope(...)), since C# skips Dispose on a
 * null using resource. SkillCastable and SkillFail can sit inside return statements because they
 * hand back the flag unchanged.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public static class BattleLogger
{
	public class ScopeTag : IDisposable
	{
		public ScopeTag(string category, System.Object desc = null)
		{
		}

		public ScopeTag(Object context, string category, System.Object desc = null)
		{
		}

		public void Dispose()
		{
		}
	}

	/// <summary>
	/// Indentation level used by _ComposeMessage: a depth of 2 prefixes 8 dashes.
	/// </summary>
	internal static int depth = 0;

	//--------------------------------------------------
	// 외부에 노출되는 함수들은 배포용 버전을 위해 static을 해제하지 않습니다.
	//   최적화는 컴파일러가 알아서 해줍니다.
	//--------------------------------------------------

	public static bool enable = false;

	public static ScopeTag Scope(string category, System.Object desc = null)
	{
		if (!enable)
			return null;
		else
			return new ScopeTag(category, desc);
	}

	public static ScopeTag Scope(Object context, string category, System.Object desc = null)
	{
		if (!enable)
			return null;
		else
			return new ScopeTag(context, category, desc);
	}

	//--------------------------------------------------

	public static ScopeTag BeginSkillResult(Skill skill, Object trigger)
	{
		if (!enable)
			return null;
		else
			return new ScopeTag(trigger, "Skill Result", skill.skill_type.ToString());
	}

	public static bool SkillCastable(bool castable, string desc = null)
	{
		// Returns the castable flag unchanged, so wrapping a check in this call does not alter
		// control flow.
		return castable;
	}

	public static bool SkillCastable(Object context, bool castable, string desc = null)
	{
		return castable;
	}

	public static bool SkillFail()
	{
		// Always returns false.
		return BattleLogger.SkillCastable(false);
	}

	public static void SkillResult(Object trigger, SkillCastResult result)
	{
	}

	//--------------------------------------------------

	public static void Message(Object context, string category, System.Object desc = null)
	{
	}

	public static void Message(string category, System.Object desc = null)
	{
	}

	private static string _ComposeMessage(string category, System.Object desc = null)
	{
		// Example: depth 1, category "Skill" and desc "Heal" give four dashes, then the category
		// in bold tags inside brackets, then "Heal".
		return string.Format("{0} [<b>{1}</b>] {2}", new string('-', BattleLogger.depth * 4), category, desc);
	}

	//--------------------------------------------------

	public static void Error(string category, string desc = null)
	{
	}
}
