/*
 * Spawns mirror copies of the owner, one row for each direction set in the string parameter, and
 * launches them along the rotated drag direction. Copies appear one at a time and slide out over
 * ten frames with colliders off. Then all get their colliders back and are thrown together with
 * the drag power, so none collide while spawning.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleUltimateSkillMirrorImage : BattleUltimateSkill
{
	/// <summary>
	/// Created on the first cast from the owner's texture and reused on later casts.
	/// </summary>
	Material	mirrorMat;

	protected override void CreateControlGuide()
	{
		ControlGuideDirection guide = new ControlGuideDirection();
		controlGuide = guide;
		guide.Init("Prefabs/Etc/GuideArrow2", skillInfo.stringParam[0], owner.GetComponent<SphereCollider>().radius);
	}

	protected override IEnumerator DoSkill(Vector3 goDir, float throwPower)
	{
		if(mirrorMat == null)
		{
			mirrorMat = new Material(Resources.Load("BlendVertexColorX2") as Shader);
			mirrorMat.mainTexture = owner.renderer.material.mainTexture;
		}
	
		int					powerPercent	= skillInfo.targetParam[0];
		int					speedPercent	= skillInfo.targetParam[1];
		int					mirrorCount		= skillInfo.targetParam[2];

		Dictionary<MirrorCharacter, Vector3> mirrorList = new Dictionary<MirrorCharacter, Vector3>();
		
		Vector3		pos				= owner.transform.position;
		float		radius			= owner.GetComponent<SphereCollider>().radius;
		int			direction = ConvertDirection(skillInfo.stringParam[0]);

		for(int dir = 0; dir < (int)Direction.Count; ++dir)
		{
			if((direction & (1 << dir)) == 0) continue;

			bool	isEven	= mirrorCount % 2 == 0;
			int		middle	= mirrorCount / 2;
			Vector3 newDirVector = RotateDirection(goDir, (Direction)dir);

			for(int i = 0; i < mirrorCount; ++i)
			{
				// Offsets centre the row: 3 copies get -1, 0, 1; 4 copies get -1.5, -0.5, 0.5,
				// 1.5.
				float	posOffset	= i - middle + (isEven ? 0.5f : 0.0f);
				
				MirrorCharacter mirror = MirrorCharacter.CreateMirrorCharacter(owner.AsCharacter, mirrorMat, pos, powerPercent, speedPercent);
				mirror.gameObject.name += "_Mirror";
				mirrorList[mirror] = newDirVector;

				SphereCollider	collider = mirror.GetComponent<SphereCollider>();
				collider.enabled = false;

				int	times = 10;

				Vector3 offsetVector = RotateDirection(newDirVector, Direction.Left);

				for(int j = 0; j < times; ++j)
				{
					// Over ten steps each copy moves two radii forward and its offset times two
					// radii sideways.
					mirror.transform.position	+= newDirVector * radius * 2.0f / times;
					mirror.transform.position	+= offsetVector * posOffset * radius * 2.0f / times;

					yield return null;
				}

				yield return new WaitForSeconds(0.1f);
			}
		}

		foreach(KeyValuePair<MirrorCharacter, Vector3> temp in mirrorList)
		{
			SphereCollider	collider = temp.Key.GetComponent<SphereCollider>();
			collider.enabled = true;

			temp.Key.MoveByForce(temp.Value, throwPower, Character.CharacterGoState.Go);
		}
	}
}
