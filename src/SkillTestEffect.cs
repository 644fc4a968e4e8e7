/*
 * Shows a skill name or text on a text mesh and fades it out. Play lets Update lower alpha by one
 * per second and also destroys the object after one second. Awake caches the mesh that the setters
 * need.
 */
using UnityEngine;

public class SkillTestEffect : MonoBehaviour {

	tk2dTextMesh skillName;
	bool isPlaying = false;
	float alpha = 1f;
	
	void Awake()
	{
		skillName = GetComponent<tk2dTextMesh>();
		
	}
	
	void Update()
	{
		if(isPlaying == true)
		{
			alpha -= Time.deltaTime;
			skillName.color = new Color(skillName.color.r, skillName.color.g, skillName.color.b,  alpha);
			skillName.Commit();
			if(alpha < 0)
			{
				GameObject.Destroy(gameObject);
			}
		}
	}
	
	public void SetSkillType(SkillType type)
	{
		skillName.text = type.ToString();
		skillName.Commit();
	}
	
	public void Play()
	{
		isPlaying = true;
		GameObject.Destroy(gameObject, 1);
	}

	public void PlayText(string text)
	{
		skillName.text = text;
		skillName.Commit();
		Play();
	}
}
