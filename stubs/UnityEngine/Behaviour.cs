// Stand-in for the Unity engine: Behaviour, a component that can be enabled and disabled.
namespace UnityEngine
{
	/// <summary>A component with an enabled switch (OnEnable/OnDisable for scripts).</summary>
	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (value == m_Enabled)
					return;
				m_Enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && mb.m_Awoken && !m_Destroyed && m_GameObject.isLive)
					mb.Message(value ? "OnEnable" : "OnDisable");
			}
		}
	}
}
