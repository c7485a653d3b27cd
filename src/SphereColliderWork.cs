using UnityEngine;


public class SphereColliderWork : MonoBehaviour 
{
	public GameObject m_ring;
	public bool m_ringEnabled = true;

	private int m_triggerEnters;
	
	public AudioClip m_hornSound1AudioClip;
	public AudioClip m_hornSound2AudioClip;
	
	void OnTriggerEnter( Collider other )
	{
		if (other.tag == "SphereCollider") 
		{
			// The ring shows on the first of the overlapping entries while m_ringEnabled is set, and
			// every entry is counted. The horn plays on every entry when sound is on.
			if (m_triggerEnters == 0 && m_ringEnabled) 
			{
				m_ring.SetActive (true);
			}
			m_triggerEnters++;

			if(SoundManager.IsSoundEnabled())
			{
				// 1 picks horn 1 and 0 picks horn 2. The clip plays at the camera's z.
				AudioSource.PlayClipAtPoint(
				(TGUnityUtilities.RandomNumber(0, 1) != 1) ? m_hornSound2AudioClip : m_hornSound1AudioClip, 
				new Vector3(0,0,Camera.main.transform.position.z));
			}
		}
	}

	void OnTriggerExit( Collider other )
	{	
		if (other.tag == "SphereCollider") 
		{
			m_triggerEnters--;
			if (m_triggerEnters == 0) {
				m_ring.SetActive (false);
			}
		}
	}
}
