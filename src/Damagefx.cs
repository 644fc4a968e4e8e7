/*
 * Flashes one material after a hit. SetStart arms it, and each Update with frame time alternates
 * colorWeight between 0 and 0.7 every 0.1 s. Once 0.6 s has passed, it resets colorWeight to 0 and
 * disarms.
 */
using UnityEngine;

public class Damagefx
{
	static readonly float fxupdatetime = 0.6f;
	static readonly float flashtime = 0.1f;
	Material 	mat;
	float 		updateTime;
	bool		enableUpdate;

	public void Init(Material _mat)
	{
		mat = _mat;
		enableUpdate = false;
		updateTime = 0.0f;
	}

	public void Update(float dt)
	{
		if (enableUpdate)
		{
			if (updateTime < fxupdatetime)
			{
				float a = updateTime % (flashtime * 2.0f);
				//빛남
				if (a <= flashtime)
				{
					mat.SetFloat ("colorWeight", 0.0f);
				}
				else 
				{
					mat.SetFloat ("colorWeight", 0.7f);
				}
			}
			else 
			{
				Reset();
				updateTime = 0.0f;
				enableUpdate = false;
			}
			updateTime += dt;
		}
	}

    private void Reset()
    {
        mat.SetFloat("colorWeight", 0.0f);
    }

	public void SetStart()
	{
		enableUpdate = true;

	}
}
